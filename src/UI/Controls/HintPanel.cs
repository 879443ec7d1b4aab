/*
 * Shows a hint icon and a hint label that both carry a tooltip explaining why a variable type is
 * not available. Besides the usual hover display, pressing the mouse on either label shows the
 * tooltip at the cursor, and leaving the label hides it.
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace ELREVIA.IecSymbolPublishing.UI.Controls
{
  public class HintPanel : UserControl
  {
    public HintPanel()
    {
      InitializeComponent();
      // Both labels get the same text, so hovering over either one shows the hint.
      toolTip1.SetToolTip(_hintIconLabel, Strings.NotAvailableVarTypeHint);
      toolTip1.SetToolTip(_hintLabel, Strings.NotAvailableVarTypeHint);
      _hintLabel.MouseDown += OnMouseDown;
      _hintLabel.MouseLeave += OnMouseLeave;
      _hintIconLabel.MouseDown += OnMouseDown;
      _hintIconLabel.MouseLeave += OnMouseLeave;
    }

    private void OnMouseLeave(object sender, System.EventArgs e)
    {
      var control = sender as Control;
      if (null != control)
      {
        this.toolTip1.Hide(control);
      }
    }


    private void OnMouseDown(object sender, MouseEventArgs e)
    {
      var control = sender as Control;
      if (null != control)
      {
        var point = Cursor.Position;
        point = control.PointToClient(point);
        // Moves the tooltip down by the cursor height so it appears below the pointer instead of
        // under it.
        point = new System.Drawing.Point(point.X, point.Y + Cursor.Size.Height);
        this.toolTip1.Show(Strings.NotAvailableVarTypeHint, control, point);
      }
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
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(HintPanel));
      this._hintIconLabel = new System.Windows.Forms.Label();
      this._hintLabel = new System.Windows.Forms.Label();
      this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
      this.SuspendLayout();
      // 
      // _hintIconLabel
      // 
      resources.ApplyResources(this._hintIconLabel, "_hintIconLabel");
      this._hintIconLabel.Name = "_hintIconLabel";
      // 
      // _hintLabel
      // 
      resources.ApplyResources(this._hintLabel, "_hintLabel");
      this._hintLabel.Name = "_hintLabel";
      // 
      // toolTip1
      // 
      this.toolTip1.AutoPopDelay = 25000;
      this.toolTip1.InitialDelay = 500;
      this.toolTip1.ReshowDelay = 100;
      // 
      // HintPanel
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this._hintIconLabel);
      this.Controls.Add(this._hintLabel);
      this.Name = "HintPanel";
      this.ResumeLayout(false);
    }

    private Label _hintIconLabel;
    private Label _hintLabel;
    private System.Windows.Forms.ToolTip toolTip1;
    private IContainer components;
    #endregion Component Designer generated code
  }
}
