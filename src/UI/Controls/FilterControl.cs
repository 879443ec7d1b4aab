/*
 * Pairs a filter text box with a filter button and forwards both to a view listener set through
 * SetViewListener, while wrapping filter work on an attached TreeTableView in BeginUpdate and
 * EndUpdate. Initialize must supply the tree view and SetViewListener the listener before the user
 * types or clicks, as the handlers use both directly. ApplyFilter, unlike the text handler, still
 * runs when no tree view was given.
 */
using _3S.ElreVia.Controls.Controls;
using _3S.ElreVia.ControlsContrib.Collections;
using _3S.ElreVia.ControlsContrib.Menus;
using ELREVIA.IecSymbolPublishing.UI.Model;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace ELREVIA.IecSymbolPublishing.UI.Controls
{
  /// <summary>
  /// Combines the to filter make-up elements (filter box and filter button)
  ///  in one place.
  /// This approachd speeds up the filtering performance in comparison to the
  /// the implementation in SDK sample ExItem. Most likely, the performance
  /// speed up is primarily affected by the SuspendUpdate() and ResumeUpdate()
  /// calls.
  /// </summary>
  public class FilterControl : UserControl, IModelListenerSupportsFilter
  {
    public FilterControl()
    {
      InitializeComponent();
    }


    private IViewListenerSupportsFilter ViewListener { get; set; }

    private TreeTableView TreeTableView { get; set; }

    #region Public methods

    internal void Initialize(TreeTableView treeTableView)
    {
      TreeTableView = treeTableView;
    }

    #endregion Public methods

    #region private methods

    #region events

    private void OnTbFilter_TextChanged(object sender, EventArgs e)
    {
      // Batching lets the tree repaint once after the listener refilters instead of once per
      // changed row; the finally keeps EndUpdate paired with BeginUpdate even if filtering throws.
      TreeTableView.BeginUpdate();
      try
      {
        ViewListener.FilterChanged(_tbFilter.Text);
      }
      finally
      {
        TreeTableView.EndUpdate();
      }
    }

    private void OnBtnFilter_Click(object sender, EventArgs e)
    {
      ViewListener.SelectFilterColumns();
    }

    #endregion events

    #endregion private methods


    #region IModelListenerSupportsFilter members

    public void SetViewListener(IViewListenerSupportsFilter viewListenerSupportsFilter)
    {
      ViewListener = viewListenerSupportsFilter;
    }

    /// <summary>
    /// Only the description is used, as cue text shown in the empty filter box; the filter values
    /// are ignored here.
    /// </summary>
    public void SetFilterColumnsDescription(string stDescription, IEnumerable<uint> uiFilterValues)
    {
      _tbFilter.CueText = stDescription;
    }

    public void DisplayFilterMenuCommands(IEnumerable<FilterMenuCommand> filterCommands)
    {
      PopupMenu popupMenu = new PopupMenu();
      MenuCommandCollection menuCommands = popupMenu.MenuCommands;

      menuCommands.AddRange(filterCommands.ToArray());

      // Anchors the popup just below the button's lower-left corner, 4 pixels right and 1 pixel
      // down, converted to screen coordinates.
      var location = new Point(_btnFilter.Left + 4, _btnFilter.Bottom + 1);
      popupMenu.TrackPopup(PointToScreen(location));
    }

    /// <summary>
    /// Runs the supplied action between BeginUpdate and EndUpdate; without a tree view the action
    /// still runs, only unbatched.
    /// </summary>
    public void ApplyFilter(ApplyFilterAction action)
    {
      TreeTableView?.BeginUpdate();
      try
      {
        action.Invoke();
      }
      finally
      {
        TreeTableView?.EndUpdate();
      }
    }

    public void ResetFilterText()
    {
      // Setting the text raises TextChanged, so clearing also passes the empty filter to the
      // listener.
      _tbFilter.Text = string.Empty;
    }

    #endregion IModelListenerSupportsFilter members

    #region IDisposable members

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }
    #endregion IDisposable members

    #region Component Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FilterControl));
      this._btnFilter = new System.Windows.Forms.Button();
      this._tbFilter = new ELREVIA.IecSymbolPublishing.UI.Controls.TextBoxCueUndoRedoByEditor();
      this.SuspendLayout();
      // 
      // _btnFilter
      // 
      resources.ApplyResources(this._btnFilter, "_btnFilter");
      this._btnFilter.Name = "_btnFilter";
      this._btnFilter.UseVisualStyleBackColor = true;
      this._btnFilter.Click += new System.EventHandler(this.OnBtnFilter_Click);
      // 
      // _tbFilter
      // 
      resources.ApplyResources(this._tbFilter, "_tbFilter");
      this._tbFilter.CueText = "";
      this._tbFilter.Name = "_tbFilter";
      this._tbFilter.ShowEvenIfFocused = true;
      this._tbFilter.TextChanged += new System.EventHandler(this.OnTbFilter_TextChanged);
      // 
      // FilterControl
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.BackColor = System.Drawing.SystemColors.Control;
      this.Controls.Add(this._btnFilter);
      this.Controls.Add(this._tbFilter);
      this.Name = "FilterControl";
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    private IContainer components;
    private Button _btnFilter;
    private Controls.TextBoxCueUndoRedoByEditor _tbFilter;
    #endregion Component Designer generated code
  }
}
