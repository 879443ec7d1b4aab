/*
 * Marks link-label tokens as problem indicators by their type alone. Instances come only from
 * CreateLinkLabelString and are always drawn as link labels.
 */
using _3S.ElreVia.Controls.Controls;

namespace ELREVIA.IecSymbolPublishing.UI.Model
{
    internal class ProblemIndicatingAttributedString : AttributedString
    {
        #region Construction and Destruction

        /// <summary>
        /// Being private, the constructor forces callers to use the factory, which always sets the
        /// link-label flag.
        /// </summary>
        private ProblemIndicatingAttributedString(string stString, bool bDrawAsLinkLabel, bool bEnabled) : base(stString, bDrawAsLinkLabel, bEnabled)
        {
        }

        #endregion
        #region Methods

        internal static AttributedString CreateLinkLabelString(string stString, bool bEnabled)
        {
            return new ProblemIndicatingAttributedString(stString, true, bEnabled);
        }

        #endregion
    }
}
