/*
 * Shows a link label beside a button; clicking the button hides both and reveals a drop-down list
 * of symbol types for an IEC symbol set node. The internal constructor fills that list and
 * preselects the node's current type, and GetCurrentItem reports a choice only after the list has
 * been revealed. SetSize places the label beside the button and lets the combo box fill the whole
 * control.
 */
using _3S.ElreVia.Controls.Controls;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

namespace ELREVIA.IecSymbolPublishing.UI.Controls
{
  public class LinkLabelAndButtonControl : UserControl
  {
    public LinkLabelAndButtonControl()
    {
      InitializeComponent();
    }

    internal LinkLabelAndButtonControl(bool bButtonIsVisible, bool bRegisterEventHandler, Model.IecSymbolSetNode symbolSetNode)
      : this()
    {
      _button.Visible = bButtonIsVisible;
      if (bRegisterEventHandler)
      {
        _button.Click += OnButton_Click;
        var items = symbolSetNode.SelectableSymbolTypeItems;
        // If the node's current type is not among the selectable items, it is prepended as an
        // extra item created with false, so the list can still show it as selected.
        var curItem = items.FirstOrDefault(item => item.Name == symbolSetNode.SymbolSetItem.SymbolType);
        if (curItem == null)
        {
          curItem = new Model.IecTypeComboBoxItem(false, symbolSetNode.SymbolSetItem.SymbolType);
          items = new Model.IecTypeComboBoxItem[] { curItem }.Concat(items).ToArray();
        }
        _comboBox.Items.AddRange(items.ToArray());
        _comboBox.SelectedItem = curItem;
      }
      // The list stays hidden until the button is clicked, even when it has been filled.
      _comboBox.Visible = false;
    }

    internal Model.IecTypeComboBoxItem GetCurrentItem()
    {
      // A hidden list means the user never opened the choice, so null is returned rather than the
      // preselected item.
      if (false == _comboBox.Visible)
        return null;

      return _comboBox.SelectedItem as Model.IecTypeComboBoxItem;
    }

    private void OnButton_Click(object sender, EventArgs e)
    {
      _comboBox.Visible = true;
      _linkLabelControl.Visible = false;
      _button.Visible = false;
      // Focus is requested through the engine's primary-thread invocation, with an empty argument
      // array because the delegate takes no parameters.
      APEnvironment.Engine.InvokeInPrimaryThread(new SetFocusInPrimaryDelegate(this.SetFocusInPrimary), new object[0], true);
    }

    private void SetFocusInPrimary()
    {
      _comboBox.Focus();
    }

    internal LinkLabelControl LinkLabelControl
    {
      get { return _linkLabelControl; }
    }

    internal void SetSize(int iWidth, int iHeight)
    {
      // The label gets the width left after the button and a 10-pixel gap, e.g. a total width of
      // 200 with a 23-pixel button gives 167.
      var linkLabelWidth = (iWidth - _button.Width) - 10;
      _linkLabelControl.Size
        = new System.Drawing.Size((int)linkLabelWidth, iHeight);
      Size = new System.Drawing.Size(iWidth, iHeight);
      _comboBox.Size = Size;
    }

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
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LinkLabelAndButtonControl));
      this._linkLabelControl = new _3S.ElreVia.Controls.Controls.LinkLabelControl();
      this._button = new System.Windows.Forms.Button();
      this._comboBox = new System.Windows.Forms.ComboBox();
      this.SuspendLayout();
      // 
      // _linkLabelControl
      // 
      resources.ApplyResources(this._linkLabelControl, "_linkLabelControl");
      this._linkLabelControl.Name = "_linkLabelControl";
      this._linkLabelControl.TextAlign = System.Drawing.ContentAlignment.TopLeft;
      // 
      // _button
      // 
      resources.ApplyResources(this._button, "_button");
      this._button.FlatAppearance.BorderSize = 0;
      this._button.Name = "_button";
      this._button.TabStop = false;
      this._button.UseVisualStyleBackColor = true;
      // 
      // _comboBox
      // 
      resources.ApplyResources(this._comboBox, "_comboBox");
      this._comboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this._comboBox.FormattingEnabled = true;
      this._comboBox.Name = "_comboBox";
      // 
      // LinkLabelAndButtonControl
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.BackColor = System.Drawing.SystemColors.Control;
      this.Controls.Add(this._button);
      this.Controls.Add(this._linkLabelControl);
      this.Controls.Add(this._comboBox);
      this.Name = "LinkLabelAndButtonControl";
      this.ResumeLayout(false);
    }

    private LinkLabelControl _linkLabelControl;
    private Button _button;
    private ComboBox _comboBox;
    private IContainer components;
    #endregion Component Designer generated code

    private delegate void SetFocusInPrimaryDelegate();
  }
}
