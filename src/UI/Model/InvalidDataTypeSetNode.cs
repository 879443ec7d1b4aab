/*
 * Stands for a data-type set row whose entry failed the synchronization check; CreateNodeFrom
 * picks it when a removal synchronization exists. It shows the problem icon in every column.
 * Column 0 shows the raw symbol type and column 2 shows a link label that does not navigate. The
 * remaining columns defer to the base row.
 */
using System.Drawing;

using ELREVIA.IecSymbolPublishing.Infrastructure.Messages;
using ELREVIA.IecSymbolPublishing.Domain.IecDataTypeEditing;
using ELREVIA.IecSymbolPublishing.UI.Presenter;

namespace ELREVIA.IecSymbolPublishing.UI.Model
{
    internal class InvalidDataTypeSetNode : IecDataTypeSetNode
    {
        #region Construction and Destruction

        public InvalidDataTypeSetNode(IecDataTypeEntry dtEntry,
				                        IecDataTypeSet dataTypeSet,
				                        IAPEnvironmentFacade apEnvironmentFacade,
				                        IDataTypeUndoRedoPerformer undoRedoPerformer,
				                        IViewListenerSupportsNavigation viewListener)
			: base(dtEntry, dataTypeSet, apEnvironmentFacade, undoRedoPerformer, viewListener)
        {
        }

        public override object GetValue(int nColumnIndex)
        {
			switch (nColumnIndex)
			{
				case 0:
					return DataTypeEntry.SymbolType;
				case 2:
					// The provider gets no view listener, is placed at DataTypeSet column 2, and
					// names DataTypeBrowser as its target. The cast throws if the entry is not a
					// UserDefDataTypeEntry.
					return new LinkLabelNavigationContentProvider(null,
																  EEditorPosition.DataTypeSet,
																  2,
																  EEditorPosition.DataTypeBrowser,
																  (UserDefDataTypeEntry) DataTypeEntry,
                                                                  false /* will not navigate */);
				default:
					return base.GetValue(nColumnIndex);
			}
		}

        #endregion
        #region Properties

        /// <summary>
        /// A single problem bitmap is shared by all invalid rows.
        /// </summary>
        private static readonly Image IMAGE_PROBLEM = Bitmap.FromHicon(Icons.Problem.Handle);

        #endregion
        #region ITreeTableNodeProvidesIcon Members

        /// <summary>
        /// The column index is ignored; every cell gets the problem icon.
        /// </summary>
        public override Image GetImage(int nColumnIndex)
        {
            return IMAGE_PROBLEM;
        }

        #endregion
    }
}
