using _3S.ElreVia.Controls.Controls;
using _3S.ElreVia.Core.LanguageModel;
using _3S.ElreVia.Core.Objects;
using _3S.ElreVia.ObjectManagerUtilities;
using ELREVIA.IecSymbolPublishing;
using ELREVIA.IecSymbolPublishing.UI.Model;
using ELREVIA.IecSymbolPublishing.UI.Renderer;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace ELREVIA.IecSymbolPublishing
{
    public static class Utilities
    {
        #region Object Type Helper
        /// <summary>
        /// Bugfix: The ["TYPE" | "STRUCT" | "ALIAS" | "UNION"] part of the selected alarm group.variable name was wrong.
        /// For the pou_TypeConstant Operator enumeration only pou_Alias is set. Until this functionality is fixed the behavior of the
        /// CDSVariableName control will be simulated in a propper way.
        /// </summary>
        /// <param name="sign">Signature which name shall be return for viewing purpose</param>
        /// <remarks>
        /// The bug has been fixed with build 3.5.19.1.
        /// </remarks>
        public static string GetStringRepresentation(ISignature sign)
        {
            switch (sign.POUType)
            {
                case Operator.pou_WStringLiteral:
                    // The flags are tested in order union, struct, alias, so a signature carrying
                    // several of them takes the first match.
                    if (sign.GetFlag(SignatureFlag.pou_Union))
                    {
                        return "UNION";
                    }
                    else if(sign.GetFlag(SignatureFlag.pou_Struct))
                    {
                        return "STRUCT";
                    }
                    else if (sign.GetFlag(SignatureFlag.pou_Alias))
                    {
                        return "ALIAS";
                    }
                    else
                    {
                        return "TYPE";
                    }

                case Operator.pou_BitNegation:
                    return "FB";

                case Operator.pou_CalendarDates:
                    return "STRUCT";

                case Operator.pou_Program:
                    return "PROGRAM";

                // An enum declared in this form is reported as ENUM; everything else of this type
                // counts as a GVL.
                case Operator.pou_Mod: //MODule (pou_Mod flag SGF_NameSpace), used for variable declaration
                    if (sign.GetFlag(SignatureFlag.pou_Enum))
                    {
                        return "ENUM";
                    }
                    else
                    {
                        return "GVL";
                    }

                default:
                    // Unrecognized POU types give an empty string rather than throwing.
                    return string.Empty;
            }
        }
        #endregion

        #region Identifier Checker

        /// <summary>
        /// Verify that Name is legal identifier in the scripting language.
        /// The function addresses Homework C01265.
        /// </summary>
        /// <param name="name">Internal publishing identifier candidate.</param>
        /// <param name="errorMsg">Placeholder for an error message in case the Name verification failed.</param>
        /// <returns>The validated Name or null.</returns>
        public static string CheckIdentifier(string name, HashSet<string> usedIdentifiers, out string errorMsg)
        {
            //we have to use an scanner that understands also the extra UTF-8 identifier rules
            IScanner3 scanner = APEnvironment.LMServiceProvider.CreatorService.CreateScanner(string.Empty, false, false, false, false) as IScanner3;
            // Follows the project's compile option so the scanner accepts exactly the identifiers
            // the compiler would.
            scanner.SupportUnicodeIdentifiers = APEnvironment.LMServiceProvider.ConfigurationService.CompileOptions.UnicodeIdentifiers;

            // The ASCII character check applies only when Unicode identifiers are off; otherwise
            // the scanner alone decides.
            bool IsInValidChar = !scanner.SupportUnicodeIdentifiers && _invalidCharPattern.IsMatch(name);

            // Consecutive underscores are rejected in every mode.
            if (string.IsNullOrEmpty(name) || IsInValidChar || _multipleUnderlinePattern.IsMatch(name))
            {
                errorMsg = string.Format(Strings.Information_NameIsNotAValidIdentifier, name);
                return null;
            }

            scanner.Initialize(name);
            IToken tok = new Token();
            // The whole name must scan as a single identifier token; a valid prefix followed by
            // more text is rejected.
            if(scanner.GetNext(ref tok) != TokenType.pou_Identifier || tok.Right != name.Length)
            {
                errorMsg = string.Format(Strings.Information_NameIsNotAValidIdentifier, name);
                return null;
            }

            // Let's name this identifier now uniquely:
            if (usedIdentifiers.Contains(name))
            {
                // Appends _1, _2 and so on until the name is unused; for example "Motor" with
                // "Motor" and "Motor_1" taken becomes "Motor_2". The set is only read, never
                // updated here.
                int unsecureCounter = 1;
                string nameProposal;
                do
                {
                    nameProposal = name + @"_" + unsecureCounter++;
                } while (usedIdentifiers.Contains(nameProposal));
                name = nameProposal;
            }

            errorMsg = string.Empty;
            return name;
        }

        private static string RemoveDoubleUnderlines(string value)
        {
          // Collapses each run of two or more underscores into one, for example "a___b" becomes
          // "a_b".
          return _multipleUnderlinePattern.Replace(value, @"_");
        }

        /// <summary>
        /// Verifies that name is usable as identifier. If not remove invalid characters.
        /// </summary>
        /// <param name="name">Publishing identifier candidate.</param>
        /// <returns>Aligned publishing identifier.</returns>
        public static string EscapedIdentifier(string name)
        {
            // With the UTF-8 option on, the name is returned unchanged and no cleanup is done.
            if (IsUTF8CompileOptionSet())
            {
                return name;
            }
            // Remove invalid characters first:
            name = _invalidCharPattern.Replace(name, @"_");

            // Identifiers must not be a digit first:
            if (char.IsDigit(name.FirstOrDefault()))
            {
                // For example "1abc" becomes "_1abc".
                name = @"_" + name;
            }

            // Runs after the replacements and the prefix, because both can create adjacent
            // underscores, which CheckIdentifier rejects.
            name = RemoveDoubleUnderlines(name);

            // An empty set is passed so that only syntax is checked and the name is never renamed
            // for uniqueness.
            if (CheckIdentifier(name, EMPTY_HASH_SET, out _) == null)
            {
                // something is still wrong, so we create a default:
                name = RemoveDoubleUnderlines(name + @"_cds");
            }
            return name;
        }

        /// <summary>
        /// Construct namespace URN. This attribute denotes the URN to be used in the exported XML CDS file.
        /// Please observe the section in the ELREVIA OPC UA Users Guide:
        /// ... chapters/Symbol_Configuration_Integration.md#namespace
        /// ... It contains the URN: urn:symbolset:<device_name>:<application_name>:<symbol set name>
        /// </summary>
        /// <returns>Namespace URN</returns>
        public static string BuildURNforNamespace(IMetaObject symbolPubMos)
        {
            int    nProjectHandle = symbolPubMos.ProjectHandle;
            System.Guid guid = symbolPubMos.ObjectGuid;

            IMetaObjectStub   metaObjStubDevice      = APEnvironment.ObjectMgrUtilities.FindOwningObject(nProjectHandle, guid,
                                                                                                         typeof(_3S.ElreVia.DeviceObject.IDeviceObject));
            IMetaObjectStub   metaObjStubApplication = APEnvironment.ObjectMgrUtilities.FindOwningObject(nProjectHandle, guid,
                                                                                                         typeof(_3S.ElreVia.ApplicationObject.IApplicationObject));
            // Format is urn:symbolset:device:application:set name, using the owning device and
            // application of the object.
            return "urn:symbolset:" + metaObjStubDevice.Name + ":" + metaObjStubApplication.Name + ":" + symbolPubMos.Name;
        }
        #endregion Identifier Checker

        internal static bool IsUTF8CompileOptionSet()
        {
            const string UTF8_ENCODING_PROPERTY = "UTF8Encoding";
            ILMCompileOptions lmCompileOptions  = APEnvironment.LMServiceProvider.ConfigurationService.CompileOptions;
            System.Reflection.BindingFlags bindingFlags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.GetProperty | System.Reflection.BindingFlags.Public;
            // Make sure that the compile option for the UTF-8 rule set is available.
            if (!lmCompileOptions.GetType().GetProperties(bindingFlags).Any(prop => UTF8_ENCODING_PROPERTY == prop.Name))
                return false; // Compile option is not available, so fall back to a default setting.

            // Retrieve the value of the compile option via the reflection API.
            return (bool)lmCompileOptions.GetType().InvokeMember(UTF8_ENCODING_PROPERTY, bindingFlags, null, lmCompileOptions, null);
        }

        internal static bool IsStaticPOUType(ISignature sign)
        {
            if (sign.POUType == Operator.pou_Program)
            {
                // It's an instance of a PROGRAM.
                return true;
            }
            // x: Is it a type declared with GVL?
            return (sign.POUType == Operator.pou_Mod &&         
                    !sign.GetFlag(SignatureFlag.pou_Enum));
        }
        #region Draw Cell Functionality

        /// <summary>
        /// Two or more underscores in a row.
        /// </summary>
        private static Regex _multipleUnderlinePattern = new Regex(@"[_]{2,}");
        /// <summary>
        /// Any character outside ASCII letters, digits and underscore.
        /// </summary>
        private static Regex _invalidCharPattern = new Regex(@"[^a-zA-Z0-9_]"); // Valid chacters: a-z, A-Z, 0-9, underline
        /// <summary>
        /// Shared read-only empty set for syntax-only identifier checks; it must never be modified.
        /// </summary>
        private static readonly HashSet<string> EMPTY_HASH_SET = new HashSet<string>();

        /// <summary>
        /// Sorts the table model of a table tree treeview.
        /// The glue code will check
        /// if alarm group symbol set table model is a sortable one.
        /// </summary>
        /// <param name="ttv">Affected tree table tree view.</param>
        /// <param name="iColumnToSort">Column to sort.</param>
        internal static void SortSortableTableModel(TreeTableView ttv, int iColumnToSort)
        {
            try
            {
                if (APEnvironment.FrameForm != null)
                {
                    // The cursor is restored in the finally block even if sorting throws.
                    APEnvironment.FrameForm.Cursor = Cursors.WaitCursor; // Show wait cursor
                }
                // A view without a model or with a non-sortable model is skipped without an error.
                SortSortableTableModel(ttv?.Model as SortableTreeTableModel, iColumnToSort);
            }
            finally
            {
                if (APEnvironment.FrameForm != null)
                {
                    APEnvironment.FrameForm.Cursor = Cursors.Default; // Restore default cursor
                }
            }
        }

        /// <summary>
        /// Sorts the table model of a table tree treeview.
        /// The glue code will check
        /// if alarm group symbol set table model is a sortable one.
        /// </summary>
        /// <param name="tableModel">Affectedt table model.</param>
        /// <param name="iColumnToSort">Column to sort.</param>
        internal static void SortSortableTableModel(SortableTreeTableModel tableModel, int iColumnToSort)
        {
            if (tableModel != null)
            {
                bool fToggleAscending;
                // A new column always starts ascending; clicking the same column again flips the
                // direction.
                if (tableModel.LastSortedColumn != iColumnToSort)
                {
                    fToggleAscending = true;
                }
                else
                {
                    fToggleAscending = !tableModel.LastSortedAscending;
                }
                tableModel.SortByColumn(iColumnToSort, fToggleAscending);
            }
        }

        /// <summary>
        /// Draws a highlight region in a cell to highlight the substring that matches the filter.
        /// This method is separated from <see cref="DrawLinkLabelOrHighlightedCell"/> in order to be able
        /// to create a unit test.
        /// </summary>
        /// <param name="g">Graphics context to draw into.</param>
        /// <param name="font">Font to work with.</param>
        /// <param name="node">Node for which to draw the text.</param>
        /// <param name="nModelColumnIndex">Zero-based column index for which to draw the text.</param>
        /// <param name="stText">Text to be drwan.</param>
        /// <param name="renderer">Associated renderer with the <paramref name="node"/>.</param>
        /// <returns>True, if the text matched the filter and a highlight region was drawn, false otherwise.</returns>
        internal static bool DrawHighlightCellBackground(Graphics g, Font font, TreeTableViewNode node, int nModelColumnIndex, string stText, ITreeTableViewRendererSupportsFilter renderer)
        {
            if(null == node)
            {
                throw new System.ArgumentNullException(nameof(node));
            }

            if(null == g)
            {
                throw new System.ArgumentNullException(nameof(g));
            }

            TreeTableView view = node.View;
            if(view == null)
            {
                throw new System.ArgumentException("The node is not associated with a view.");
            }

            // Check if the text contains the filter. If it doesn't, there is nothing to do.
            int iIndex;
            bool fHighlight = TextCanBeHighlighted(node, nModelColumnIndex, stText, renderer, view, out iIndex);

            if(fHighlight)
            {
                Rectangle rectCell       = node.GetBounds(nModelColumnIndex, CellBoundsPortion.Value); // Rectangle of the cell
                // Skips a 2 pixel left margin so the highlight lines up with where the text
                // starts.
                Rectangle rectCellInner  = new Rectangle(rectCell.X + 2, rectCell.Y, rectCell.Width - 2, rectCell.Height); // This is the real text region; it lies within the cell bounds, but is an area smaller,
                                                                                                                           // because it does not include the left margin.
                string          stPartBeforeMatch = stText.Substring(0, iIndex); // The part of the text to be shown that is in fron of the match.
                string          stMatch           = stText.Substring(iIndex, renderer.Filter.Length); // That's the part that we search for (i.e. the filter).
                int             iOffsetWith       = 0;
                ITreeTableNodeProvidesIcon modelNode = view.GetModelNode(node) as ITreeTableNodeProvidesIcon;
                iOffsetWith += renderer.GetXOffsetIcon(modelNode, nModelColumnIndex);
                // Widths come from measuring the text inside angle brackets, which accounts for
                // kerning against neighbouring characters.
                int iXOffset      = GetTextWidth(stPartBeforeMatch, font); // The x-offset, from where on to highlight: The width of the text in front of the match.
                int iWidthMatch   = GetTextWidth(stMatch, font); // The width of the match.
                Rectangle rectMatch  = new Rectangle(rectCellInner.X + iXOffset + iOffsetWith, rectCellInner.Y, iWidthMatch, rectCellInner.Height); // This is the rectangle of the match (i.e. the part to be highlighted),
                                                                                                                                                   // i.e. it has the width of the match.
                rectMatch = Rectangle.Intersect(new Rectangle(rectCellInner.X, rectCellInner.Y, rectCell.Width - 2, rectCellInner.Height), rectMatch); // Make sure that the match rectangle does not exceed the cell bounds.
                g.FillRectangle(Brushes.Yellow, rectMatch); // Fill the regions with yellow color.
            }
            return fHighlight;
        }

        /// <summary>
        /// Determines whether the specified cell's text can be highlighted.
        /// </summary>
        /// <param name="viewNode">Node containing the cell</param>
        /// <param name="nModelColumnIndex">Model column index of the cell.</param>
        /// <param name="stText">Cell's text</param>
        /// <param name="renderer">Renderer for the node.</param>
        /// <param name="view">View containing the node.</param>
        /// <param name="iIndex">Placeholder for the filter match index in the text.(-1 if filter didn't match)</param>
        private static bool TextCanBeHighlighted(TreeTableViewNode viewNode, int nModelColumnIndex, string stText, ITreeTableViewRendererSupportsFilter renderer, TreeTableView view, out int iIndex)
        {
            iIndex = -1;
            // Check column filter, i.e. determine if we are to highligh the column that matches our filter (as specified by the column filter).
            ITreeTableNodeSupportsFilter modelNode = view.GetModelNode(viewNode) as ITreeTableNodeSupportsFilter;
            if (null == modelNode)
            {
                return false;
            }

            uint nTextualFilter = modelNode.GetTextualFilter(nModelColumnIndex);
            // The column is highlighted only if its filter bits overlap the columns the renderer
            // marks as relevant.
            if(0 == (nTextualFilter & renderer.RelevantColumns))
            {
                return false;
            }

            // Check if the text contains the filter. If it doesn't, there is nothing to do.
            if (string.IsNullOrEmpty(renderer.Filter))
            {
                return false;
            }

            // Highlights only the first occurrence, ignoring case; the match length equals the
            // filter length because the comparison is ordinal.
            iIndex = stText.IndexOf(renderer.Filter, System.StringComparison.OrdinalIgnoreCase);
            return (0 <= iIndex);
        }

        /// <summary>
        /// Draws cell decoration including link labels.
        /// 
        /// This method is intended to be set as value of <see cref="_3S.ElreVia.Controls.Controls.TreeTableView.RenderHook"/>
        /// in a standardized way. The renderer has to implement <see cref="ITreeTableViewRendererSupportsFilter"/>.
        /// </summary>
        /// <param name="renderer">Renderer that is responsible for rendering the node. The renderer has to implement <see cref="ITreeTableViewRendererSupportsFilter"/>.</param>
        /// <param name="node">Node in question</param>
        /// <param name="nModelColumnIndex">Table model column index for which to draw the decoration.</param>
        /// <param name="g">Graphics surface for drawing.</param>
        internal static void DrawLinkLabelOrHighlightedCell(ITreeTableViewRendererSupportsLinkLabels renderer, TreeTableViewNode node, int nModelColumnIndex, Graphics g)
        {
            if (null == node)
            {
                throw new System.ArgumentNullException(nameof(node));
            }

            if (null == g)
            {
                throw new System.ArgumentNullException(nameof(g));
            }

            TreeTableView view = node.View;
            if (view == null)
            {
                throw new System.ArgumentException("The node is not associated with a view.");
            }

            Rectangle rctCellBounds = node.GetBounds(nModelColumnIndex, CellBoundsPortion.Value); // Get bounds of cell
            string stValue = renderer.ConvertToString(node, nModelColumnIndex);
            using (Brush brushCellBackground = renderer.GetBackColorBrush(node, nModelColumnIndex))
            {
                g.FillRectangle(brushCellBackground, rctCellBounds);
            }

            rctCellBounds.X += renderer.XOffset;
            rctCellBounds.Y += renderer.YOffset;

            TextFormatFlags fmtTextFlags = TextFormatFlags.EndEllipsis | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding;
            using (Brush brushText = renderer.GetForeColorBrush(node, nModelColumnIndex))
            {
                Font fontDraw = null;
                try
                {
                    fontDraw = renderer.CreateFont(node, nModelColumnIndex);
                    AttributedString attrStr = (view.GetModelNode(node) as ILinkLabelControlContentProvider)?.GetStringTokens().FirstOrDefault();
                    bool fDrawText = false; // Default value.
                    if (attrStr != null)
                    {
                        stValue = attrStr.Text;
                        fDrawText = !attrStr.DrawAsLinkLabel;
                    }
                    // A non-short-circuit OR, so the highlight is always drawn even when fDrawText
                    // is already true.
                    if (DrawHighlightCellBackground(g, fontDraw, node, nModelColumnIndex, stValue, renderer as ITreeTableViewRendererSupportsFilter) | fDrawText )
                    {
                        // Plain text is drawn after the icon, inside the bounds DrawIcon returns.
                        rctCellBounds = renderer.DrawIcon(node, nModelColumnIndex, rctCellBounds, g);

                        // Black is used when the text brush is not a solid brush whose colour can
                        // be read.
                        Color colorText = Color.Black;
                        if (brushText is SolidBrush solidBrushText)
                        {
                            colorText = solidBrushText.Color;
                        }

                        TextRenderer.DrawText(g, stValue, fontDraw, rctCellBounds, colorText, fmtTextFlags);
                    }
                    else
                    {
                        renderer.DrawLinkLabelCell(node, nModelColumnIndex, g);
                    }
                }
                finally
                {
                    fontDraw?.Dispose();
                }
            }
        }

        /// <summary>
        /// Computes the width of the <paramref name="stText"/> in the specified <paramref name="font"/>, when
        /// the text would be displayed in the variable name control without any other characters.
        /// 
        /// The variable name control displays the text within &lt;&gt;. Further more any identifer could be used in ST mode.
        /// </summary>
        /// <param name="stText">Text to be measured.</param>
        /// <param name="font">Font.</param>
        internal static int GetTextWidth(string stText, Font font)
        {
            // Measures inside angle brackets and subtracts the brackets' width; for example if
            // "<ab>" is 30 px wide and "<>" is 12 px, the result is 18 px.
            return TextRenderer.MeasureText("<" + stText + ">", font).Width - TextRenderer.MeasureText("<>", font).Width;
        }

        /// <summary>
        /// Returns the text width of the specified text <paramref name="stText"/> concatenated with pre and suffix '&lt;' and  '&gt;'.
        /// Void prefix and suffix length.
        /// </summary>
        internal static int GetTextWidth(string stText, System.Drawing.Graphics g, Font font, int iWidth, System.Drawing.StringFormat format) =>
            (int)(g.MeasureString("<" + stText + ">", font, iWidth, format).Width - g.MeasureString("<>", font, iWidth, format).Width);

        #endregion

    }
}
