// Stand-in for the host API namespace `_3S.ElreVia.Core.Views`, declared from the plug-in's calls.
using System;
using System.Drawing;
using System.Windows.Forms;
using _3S.ElreVia.Core.Objects;

namespace _3S.ElreVia.Core.Views
{
    public enum DockingPosition
    {
        Float,
        Document,
    }

    public interface IEditorView
    {
        IEditor Editor { get; }

        Control Control { get; }

        Control[] Panes { get; }

        string Caption { get; }

        string Description { get; }

        Icon SmallIcon { get; }

        Icon LargeIcon { get; }

        DockingPosition DefaultDockingPosition { get; }

        DockingPosition PossibleDockingPositions { get; }

        bool CanExecuteStandardCommand(Guid commandGuid);

        void ExecuteStandardCommand(Guid commandGuid);

        int ComparePositions(long nPosition1, long nPosition2);

        void GetSelection(out long nPosition, out int nLength);

        void Mark(long nPosition, int nLength, object tag);

        void Select(long nPosition, int nLength);

        void UnmarkAll(object tag);
    }

    public interface IModelessEditorViewFactory
    {
        string Name { get; }

        string Description { get; }

        Icon SmallIcon { get; }

        Icon LargeIcon { get; }

        bool AcceptsObjectType(Type objectType, Type[] embeddedObjectTypes);

        IEditorView Create();
    }

    public interface IValidateableControl
    {
        Control NameControl { get; }

        bool Validate(ref string stMessage, ref Control failedControl);
    }

    // A control inside an editor view that handles some standard commands itself instead of the view.
    public interface ISuppressStandardControlHandling
    {
        bool HandleStandardCommandByView(Guid gdStandardCommand);
    }
}
