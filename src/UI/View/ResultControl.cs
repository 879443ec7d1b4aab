/*
 * Shows the result tree table with a count of exported symbols, a flat-list check box and a
 * generate-code link, and forwards the check box and link to its IResultViewListener. Until
 * SetViewListener runs, both do nothing because of the null-conditional calls. The result view is
 * registered with the link label navigation service unless DesignMode is set.
 */
using ELREVIA.IecSymbolPublishing.Infrastructure.Messages;
using ELREVIA.IecSymbolPublishing.UI.Controls;
using ELREVIA.IecSymbolPublishing.UI.Model;
using ELREVIA.IecSymbolPublishing.UI.Presenter;
using ELREVIA.IecSymbolPublishing.UI.Presenter.Navigation;
using System;
using System.Windows.Forms;

namespace ELREVIA.IecSymbolPublishing.UI.View
{
    public partial class ResultControl : UserControl, IResultModelListener
    {
        public ResultControl()
        {
            InitializeComponent();

            if (!DesignMode)
            {
                LinkLabelNavigationService.Instance.RegisterTreeTableView(_ttvResult);
            }

            _lnkGenerateCode.Click += _lnkGenerateCode_Click;
        }

        private void _lnkGenerateCode_Click(object sender, EventArgs e)
            => ViewListener?.GenerateCode();

        internal IResultViewListener ViewListener { get; private set; }

        internal void SetViewListener(IResultViewListener viewListener)
        {
            ViewListener = viewListener;
        }

        /// <summary>
        /// Only the flat-list and generate-code positions change anything; other positions are
        /// ignored.
        /// </summary>
        public void SetVisible(EEditorPosition eEditorPosition, bool bVisible)
        {
            if (EEditorPosition.FlatList == eEditorPosition)
            {
                _cbFlatList.Visible = bVisible;
            }
            else if (EEditorPosition.NotUpdateToDateGenerateCode == eEditorPosition)
            {
                _lnkGenerateCode.Visible = bVisible;
            }
        }

        public void SetTableModel(ResultTreeTableModel tableModel)
        {
            _ttvResult.Model = tableModel;

            (tableModel as ITableModelSupportsAdjustColumnWidths)?.SetTreeTableView(_ttvResult);
        }

        public void ShowNumberOfExportedSymbols(int iCountExportedSymbols)
        {
            // "N0" gives group separators and no decimals in the current culture, e.g. 12345 shows
            // as "12,345" under en-US.
            _tbExportedSymbols.Text = iCountExportedSymbols.ToString("N0");

        }

        public void ShowCompileNotUpdate(bool isVisible)
        {
            // Replaces the count with a fixed message whatever the argument is.
            _tbExportedSymbols.Text = "Cannot display exported symbols, generate code to display the final result";
        }

        private void _cbFlatList_CheckedChanged(object sender, EventArgs e)
            => ViewListener?.PresentationStyleChanged(_cbFlatList.Checked);
    }
}
