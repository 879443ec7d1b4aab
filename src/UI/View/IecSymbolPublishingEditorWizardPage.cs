using System.Windows.Forms;
using ELREVIA.IecSymbolPublishing.Infrastructure;
using _3S.ElreVia.Core.Views;
using _3S.ElreVia.Core.Application;

namespace ELREVIA.IecSymbolPublishing.UI.View
{
    public partial class IecSymbolPublishingEditorWizardPage : UserControl, IValidateableControl
    {
        public IecSymbolPublishingEditorWizardPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Gets the control containing the name of the new object
        /// </summary>
        public Control NameControl
        {
            get { return this._tbName; }
        }

        /// <summary>
        /// Validates the name of the object
        /// </summary>
        /// <param name="stMessage">error message</param>
        /// <param name="failedControl">the control causing the error</param>
        /// <returns>true, if the name of the object is valid</returns>
        public bool Validate(ref string stMessage, ref Control failedControl)
        {
            // Only set when the name check fails; on success the caller's message and control are
            // left untouched.
            string message;
            
            // check whether name of object conforms to standards
            if (!IecSymbolPublishingObject.IsValidObjectName(_tbName.Text, out message))
            {
                // Both ref values are filled only on failure, so the caller can focus the
                // offending text box and show the reason.
                stMessage = message;
                failedControl = _tbName;
                return false;
            }

            // A name that passes IsValidObjectName is accepted with no further checks on this
            // page.
            return true;
        }
    }
}
