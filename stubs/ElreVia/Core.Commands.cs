// Stand-in for the host API namespace `_3S.ElreVia.Core.Commands`, declared from the plug-in's calls.
using System;
using System.Drawing;

namespace _3S.ElreVia.Core.Commands
{
    public interface ICommand
    {
        Guid Category { get; }

        string Name { get; }

        string Description { get; }

        string ToolTipText { get; }

        Icon SmallIcon { get; }

        Icon LargeIcon { get; }

        string[] BatchCommand { get; }

        string[] CreateBatchArguments();

        void ExecuteBatch(params string[] arguments);

        void AddedToUI();

        void RemovedFromUI();
    }

    public interface ICommandCategory
    {
        string Text { get; }

        string Description { get; }
    }

    public interface IStandardCommand : ICommand
    {
        bool Enabled { get; }

        bool IsVisible(bool bContextMenu);
    }
}
