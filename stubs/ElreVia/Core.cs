// Stand-in for the host API namespace `_3S.ElreVia.Core`, declared from the plug-in's calls.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using _3S.ElreVia.Core.Commands;
using _3S.ElreVia.Core.Objects;
using _3S.ElreVia.Core.Views;

namespace _3S.ElreVia.Core
{
    public interface IArchivable3 : ICloneable
    {
        string[] SerializableValueNames { get; }

        object GetSerializableValue(string stValueName);

        object GetSerializableValue(string stValueName, IArchiveVersionInfo info, IArchiveReporter reporter);

        string[] GetSerializableValueNames(IArchiveVersionInfo info, IArchiveReporter reporter);

        void SetSerializableValue(string stValueName, object value);

        void SetSerializableValue(string stValueName, object value, IArchiveReporter reporter);

        void BeforeSerialize();

        void AfterDeserialize();
    }

    public interface IArchiveReader
    {
        void Initialize(Stream stream);

        GenericObject2 Load();
    }

    public interface IArchiveReporter
    {
    }

    public interface IArchiveVersionInfo
    {
    }

    public interface IArchiveWriter
    {
        void Initialize(Stream stream, Encoding encoding);

        void Save(GenericObject2 obj);
    }

    public interface IEngine9 : Controls.Controls.IEngine
    {
        IProjectManager Projects { get; }

        IFrame Frame { get; }

        IResourceManager ResourceManager { get; }

        ICommandLineManager CommandLineManager { get; }

        ICommandManager CommandManager { get; }

        void UpdateLanguageModel(int nProjectHandle, Guid objectGuid);
    }

    public interface IProjectManager
    {
        IProject PrimaryProject { get; }

        IEnumerable<IProject> Projects { get; }
    }

    public interface IFrame
    {
        // A view of the frame: an editor view, a navigator or another control.
        object ActiveView { get; }

        IEditorView OpenEditorView(IMetaObjectStub mos, Guid factoryGuid, string stParameters);
    }

    public interface IResourceManager
    {
        Icon GetIcon(Type type, string stResourceName);
    }

    public interface ICommandLineManager
    {
        bool HasSwitch(string stSwitch);
    }

    public interface ICommandManager
    {
        ICommand GetBatchCommand(string stCategory, string stCommand);
    }

    public interface IWinFormWrapper
    {
        Cursor Cursor { get; set; }
    }

    public enum WhatToFind
    {
        All,
    }
}
