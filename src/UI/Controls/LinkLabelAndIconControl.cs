/*
 * Pairs a link label with an icon label; when no image is given, the icon is hidden and the link
 * label is moved left and widened by the icon's width to take over its space.
 */
using _3S.ElreVia.Controls.Controls;
using System.Windows.Forms;

namespace ELREVIA.IecSymbolPublishing.UI.Controls
{
  public class LinkLabelAndIconControl : UserControl
  {
    public LinkLabelAndIconControl()
    {
      InitializeComponent();
    }

    internal LinkLabelControl LinkLabelControl
    {
      get { return _linkLabelControl; }
    }

    internal void SetIcon(System.Drawing.Image image)
    {
      // Example: with an icon 16 pixels wide and the label at X 20, the label moves to X 4 and
      // grows 16 pixels wider.
      if (null == image)
      {
        _iconLabel.Visible = false;

        var point = _linkLabelControl.Location;
        point.X -= _iconLabel.Width;
        _linkLabelControl.Location = point;

        var size = _linkLabelControl.Size;
        size.Width += _iconLabel.Width;
        _linkLabelControl.Size = size;
      }
      _iconLabel.Image = image;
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
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LinkLabelAndIconControl));
      this._linkLabelControl = new LinkLabelControl();
      this._iconLabel = new System.Windows.Forms.Label();
      this.SuspendLayout();
      // 
      // _linkLabelControl
      // 
      resources.ApplyResources(this._linkLabelControl, "_linkLabelControl");
      this._linkLabelControl.Name = "_linkLabelControl";
      this._linkLabelControl.TextAlign = System.Drawing.ContentAlignment.TopLeft;
      // 
      // _iconLabel
      // 
      resources.ApplyResources(this._iconLabel, "_iconLabel");
      this._iconLabel.Name = "_iconLabel";
      // 
      // LinkLabelAndIconControl
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.BackColor = System.Drawing.SystemColors.Control;
      this.Controls.Add(this._iconLabel);
      this.Controls.Add(this._linkLabelControl);
      this.Name = "LinkLabelAndIconControl";
      this.ResumeLayout(false);
    }

    private LinkLabelControl _linkLabelControl;
    private Label _iconLabel;
    private System.ComponentModel.IContainer components;
    #endregion Component Designer generated code
  }
}
