/*
 * Wizard page that exposes a read-only name box as its name control and whose validation always
 * succeeds.
 */
using System.Windows.Forms;

using _3S.ElreVia.Core.Application;
using _3S.ElreVia.Core.Views;

namespace ELREVIA.IecSymbolPublishing.Protocols.OpcUaPlcOpen.UI.View
{
	public partial class OpcUaCommunicationObjectWizardPage : UserControl, IValidateableControl
	{
		public OpcUaCommunicationObjectWizardPage()
		{
			InitializeComponent();
		}

		#region IValidateableControl
		public Control NameControl
		{
			get
			{
				return _tbName;
			}
		}

		public bool Validate(ref string stMessage, ref Control failedControl)
		{
			// Leaves stMessage and failedControl unchanged.
			return true;
		}
		#endregion
	}
}
