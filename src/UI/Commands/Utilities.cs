/*
 * Helpers for commands that work on the project tree. IsChildOf walks a stub's parent chain upward
 * through the object manager. GetCurrentlySelectedApplication finds the current object from the
 * active view and then returns the application object that owns it.
 */
using _3S.ElreVia.ApplicationObject;
using _3S.ElreVia.Core.Objects;
using _3S.ElreVia.Core.Views;
using _3S.ElreVia.NavigatorControl;
using _3S.ElreVia.ObjectManagerUtilities;
using System;

namespace ELREVIA.IecSymbolPublishing.UI.Commands
{
    public static class Utilities
    {
        public static bool IsChildOf(IMetaObjectStub child, IMetaObjectStub parent)
        {
            // Objects in different projects are never reported as related.
            if (child.ProjectHandle != parent.ProjectHandle)
            {
                return false;
            }
            // Each pass loads the next parent stub. The walk ends true on reaching parent and
            // false at the root, where the parent guid is empty.
            while (true)
            {
                // Example: with C under B under A and parent A, C's parent B is not A, so B is
                // loaded; B's parent is A, so the result is true.
                if (child.ParentObjectGuid == parent.ObjectGuid)
                {
                    return true;
                }
                if (child.ParentObjectGuid == Guid.Empty)
                {
                    return false;
                }
                child = APEnvironment.ObjectMgr.GetMetaObjectStub(parent.ProjectHandle, child.ParentObjectGuid);
            }
        }

        /// <summary>
        /// Order of preference: first the first selected node in the navigator, then the object of
        /// the active editor, then the primary project's active application.
        /// </summary>
        private static Tuple<int, Guid> SelectedObject()
        {
            INavigatorControl navigator = APEnvironment.Engine.Frame?.ActiveView as INavigatorControl;
            if (navigator != null && navigator.SelectedSVNodes.Length != 0)
            {
                ISVNode node = navigator.SelectedSVNodes[0];
                return Tuple.Create(node.ProjectHandle, node.ObjectGuid);
            }
            IEditorView editorView = APEnvironment.Engine.Frame?.ActiveView as IEditorView;
            if (editorView != null)
            {
                return Tuple.Create(editorView.Editor.ProjectHandle, editorView.Editor.ObjectGuid);
            }
            // Fallback when the active view is neither a navigator with a selection nor an editor.
            return Tuple.Create(APEnvironment.Engine.Projects.PrimaryProject.Handle, APEnvironment.Engine.Projects.PrimaryProject.ActiveApplication);
        }

        public static IMetaObjectStub GetCurrentlySelectedApplication()
        {
            Tuple<int, Guid> selected = SelectedObject();
            // Looks upward from the selected object for the owning object of application type.
            return APEnvironment.ObjectMgrUtilities.FindOwningObject(selected.Item1, selected.Item2, typeof(IApplicationObject));
        }
    }
}
