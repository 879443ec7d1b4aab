/*
 * Attributed string that also carries a settable X position and Width in integers; the base is
 * constructed with both flags true.
 */
using _3S.ElreVia.Controls.Controls;

namespace ELREVIA.IecSymbolPublishing.UI.Model
{
    class AttributedStringWithPosition : AttributedString
    {
        internal AttributedStringWithPosition(string stString)
            : base(stString, true, true)
        {
        }

        internal int X
        {
            get; set;
        }

        internal int Width
        {
            get; set;
        }
    }
}
