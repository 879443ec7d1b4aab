// Stand-in for the host: the engine (projects, command line, commands, resources, primary thread) and the frame form.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using _3S.ElreVia.ApplicationObject;
using _3S.ElreVia.Core;
using _3S.ElreVia.Core.Commands;
using _3S.ElreVia.Core.ComponentModel;
using _3S.ElreVia.Core.Objects;
using IEngine = _3S.ElreVia.Controls.Controls.IEngine;

namespace _3S.ElreVia.StandIn
{
    internal class Engine : IEngine9, IEngine, IProjectManager, ICommandLineManager, ICommandManager, IResourceManager
    {
        private readonly Project _project = new Project();

        public IProjectManager Projects => this;

        public IFrame Frame { get; } = new Frame();

        public IResourceManager ResourceManager => this;

        public ICommandLineManager CommandLineManager => this;

        public ICommandManager CommandManager => this;

        public IProject PrimaryProject => _project;

        IEnumerable<IProject> IProjectManager.Projects => new IProject[] { _project };

        // Every build asks each language model provider anew: there is nothing to refresh ahead of it.
        public void UpdateLanguageModel(int nProjectHandle, Guid objectGuid)
        {
        }

        public void InvokeInPrimaryThread(Delegate method, object[] args, bool bAsync)
        {
            // The stand-in runs everything in one thread: the call happens now.
            method.DynamicInvoke(args);
        }

        public bool HasSwitch(string stSwitch)
        {
            return Host.Current.Switches.Contains(stSwitch);
        }

        public ICommand GetBatchCommand(string stCategory, string stCommand)
        {
            return FindBatchCommand(stCategory, stCommand);
        }

        // The command whose BatchCommand words are the given words (case ignored), or null: the host's own batch
        // commands (e.g. "project generatecodeactiveapp", the build) and the plug-in's.
        internal ICommand FindBatchCommand(params string[] words)
        {
            return Host.BatchCommands.Concat(Host.PlugInInstances<ICommand>())
                .FirstOrDefault(command => command.BatchCommand != null && command.BatchCommand.SequenceEqual(words, StringComparer.OrdinalIgnoreCase));
        }

        public Icon GetIcon(Type type, string stResourceName)
        {
            using (Stream stream = type.Assembly.GetManifestResourceStream(stResourceName))
            {
                if (stream == null)
                {
                    throw new ArgumentException("No resource " + stResourceName + " in " + type.Assembly.GetName().Name);
                }
                return new Icon(stream);
            }
        }

        // The one project the stand-in host holds; it gets dirty when its objects change.
        private class Project : IProject3
        {
            public Project()
            {
                var objectManager = Host.Current.Objects;
                objectManager.ObjectAdded += (sender, e) => Dirty = true;
                objectManager.ObjectModified += (sender, e) => Dirty = true;
                objectManager.ObjectRenamed += (sender, e) => Dirty = true;
                objectManager.ObjectRemoved += (sender, e) => Dirty = true;
            }

            public int Handle => Host.ProjectHandle;

            public string Id => Host.Current.Project.Name;

            public bool Dirty { get; private set; }

            // The first device's first application.
            public Guid ActiveApplication
            {
                get
                {
                    DeviceData device = Host.Current.Project.Devices.FirstOrDefault(d => d.Applications.Count > 0);
                    return device == null ? Guid.Empty : Host.GuidOf(device.Name + "/" + device.Applications[0].Name);
                }
            }

            public void SetDirty(bool bDirty)
            {
                Dirty = bDirty;
            }
        }
    }

    // The main window the plug-in sets the wait cursor on: the stand-in has none, it keeps the cursor.
    internal class FrameFormProxy : IWinFormWrapperProxy, IWinFormWrapper
    {
        public IWinFormWrapper FrameForm => this;

        public Cursor Cursor { get; set; }
    }
}
