/*
 * Supplies the text tokens for a link-label cell and turns a click on it into a navigation
 * request. Each public constructor precomputes the token list from either a symbol set item or a
 * user-defined data type entry. It chooses, per source editor and column, which tokens are
 * position-aware AttributedStringWithPosition links and which are plain. A click builds a
 * NavigationItem from the stored target and hands it to the controller's NavigateTo.
 * FindTokenAtPosition maps a horizontal coordinate to a link token, and ToString joins all token
 * texts.
 */
using _3S.ElreVia.Controls.Controls;
using ELREVIA.IecSymbolPublishing.Domain.IecDataTypeEditing;
using ELREVIA.IecSymbolPublishing.Domain.IecSymbolConfiguration;
using ELREVIA.IecSymbolPublishing.Infrastructure.Messages;
using ELREVIA.IecSymbolPublishing.UI.Presenter;
using ELREVIA.IecSymbolPublishing.UI.Presenter.Navigation;
using System.Collections.Generic;
using System.Text;

namespace ELREVIA.IecSymbolPublishing.UI.Model
{


    internal class LinkLabelNavigationContentProvider : ILinkLabelControlContentProvider
    {
        /// <summary>
        /// Shared field setup; each public constructor calls it and then computes its own tokens.
        /// </summary>
        private LinkLabelNavigationContentProvider(IViewListenerSupportsNavigation controller, EEditorPosition eNavigationSource, int iColumnIndex, EEditorPosition eNavigationTarget)
        {
            _controller = controller;
            _eNavigationTarget = eNavigationTarget;
            _eNavigationSource = eNavigationSource;
            _iColumnIndex = iColumnIndex;
        }


        /// <summary>
        /// Tokens are built only when the source is the symbol set and the column is the IEC type,
        /// symbol type or full path. In every other case _tokens stays null, so GetStringTokens
        /// returns null and ToString returns empty.
        /// </summary>
        internal LinkLabelNavigationContentProvider(IViewListenerSupportsNavigation controller, EEditorPosition eNavigationSource,
            int iColumnIndex, EEditorPosition eNavigationTarget, IecSymbolSetItem navigationTarget, bool bValid = true) :
            this(controller, eNavigationSource, iColumnIndex, eNavigationTarget)
        {
            _navigationTargetSymbolSet = navigationTarget;

            if (eNavigationSource == EEditorPosition.SymbolSet)
            {
                switch (iColumnIndex)
                {
                    case IecSymbolSetTreeTableModel.COLUMNIDX_IECTYPE:
                        _tokens = CreateTokensOfSymbolSetColumnIecType(navigationTarget, bValid);
                        break;

                    case IecSymbolSetTreeTableModel.COLUMNIDX_SYMBOLTYPE:
                        _tokens = CreateTokensOfSymbolSetColumnSymbolType(navigationTarget, bValid);
                        break;

                    case IecSymbolSetTreeTableModel.COLUMNIDX_FULLPATH:
                        _tokens = CreateTokensOfSymbolSetColumnFullPath(navigationTarget, bValid);
                        break;
                }
            }
        }


        /// <summary>
        /// Always produces exactly one token. From the result editor into the data type set, the
        /// text is the entry's symbol type; for every other pair it is the readable IEC type.
        /// bCreateLinkLabel decides whether the token is position-aware and can therefore be hit by
        /// FindTokenAtPosition.
        /// </summary>
        internal LinkLabelNavigationContentProvider(IViewListenerSupportsNavigation controller,
            EEditorPosition eNavigationSource, int iColumnIndex, EEditorPosition eNavigationTarget, UserDefDataTypeEntry navigationTarget, bool bCreateLinkLabel) :
            this(controller, eNavigationSource, iColumnIndex, eNavigationTarget)
        {
            _navigationTargetDataType = navigationTarget;

            string stDisplayText;
            if (EEditorPosition.Result == eNavigationSource && EEditorPosition.DataTypeSet == eNavigationTarget)
            {
                // result must consume symboltype of source
                stDisplayText = navigationTarget.SymbolType;
            }
            else
            {
                stDisplayText = navigationTarget.IecType.UserReadableName;
            }
            AttributedString attributedStringDisplayText = bCreateLinkLabel ?
                new AttributedStringWithPosition(stDisplayText) : AttributedString.CreateNormalString(stDisplayText);

            _tokens = new AttributedString[] { attributedStringDisplayText };
        }


        /// <summary>
        /// Plain-text provider: both navigation targets stay null, so LinkLabelClicked builds no
        /// item and navigates nowhere.
        /// </summary>
        private LinkLabelNavigationContentProvider(string stText)
        {
            _tokens = new AttributedString[] { AttributedString.CreateNormalString(stText) };
        }

        internal static LinkLabelNavigationContentProvider CreatePlainTextContentProvider(string stText)
        {
            return new LinkLabelNavigationContentProvider(stText);
        }

        /// <summary>
        /// Only a static POU type with a non-empty class representation gets two tokens. The first
        /// is the IEC type, position-aware only when bValid; the second, holding the class in
        /// parentheses, is never a link. Everything else yields one plain token.
        /// </summary>
        private IEnumerable<AttributedString> CreateTokensOfSymbolSetColumnIecType(IecSymbolSetItem navigationTarget, bool bValid)
        {
            // special handling for user defined func (results in a special iec type consisting of two parts "BOOL (FB)"
            if (navigationTarget is UserDefTypeSymbolSetItem ssItem && ssItem.IsStaticPOUType() && !string.IsNullOrEmpty(ssItem.UserdefTypeClassStringRepresentation))
            {
                AttributedString attributedStringIecType = bValid ?
                    new AttributedStringWithPosition(navigationTarget.IecType.UserReadableName) : AttributedString.CreateNormalString(navigationTarget.IecType.UserReadableName);
                return new AttributedString[] { attributedStringIecType, AttributedString.CreateNormalString("  (" + ssItem.UserdefTypeClassStringRepresentation + ")") };
            }
            else
            {
                return new AttributedString[] { AttributedString.CreateNormalString(navigationTarget.IecType.UserReadableName) };
            }
        }

        private IEnumerable<AttributedString> CreateTokensOfSymbolSetColumnSymbolType(IecSymbolSetItem navigationTarget, bool bValid)
        {
            // Enums are excluded even when user-defined. The link token's text comes from
            // GetDisplayName, and bValid is passed to both calls.
            if (navigationTarget.IsUserDefType && !navigationTarget.IecType.IsEnum)  // navigation info only for structures or fbs - the rest has no handling here (covers enums)
            {
                string displayName = IecTypeComboBoxItem.GetDisplayName(navigationTarget.SymbolType, bValid);
                return new AttributedString[] { ProblemIndicatingAttributedString.CreateLinkLabelString(displayName, bValid) };
            }
            else
            {
                return new AttributedString[] { AttributedString.CreateNormalString(navigationTarget.SymbolType) };
            }
        }

        private IEnumerable<AttributedString> CreateTokensOfSymbolSetColumnFullPath(IecSymbolSetItem navigationTarget, bool bValid)
        {
            // The full path becomes a position-aware token only when bValid; otherwise it is plain
            // text.
            return new AttributedString[] { bValid ?
                       new AttributedStringWithPosition(navigationTarget.FullPath) : AttributedString.CreateNormalString(navigationTarget.FullPath) };
        }


        public IEnumerable<AttributedString> GetStringTokens()
        {
            return _tokens;
        }


        /// <summary>
        /// A disabled token ignores the click, while a null token still navigates. The symbol set
        /// target takes precedence over the data type target; with neither set, nothing happens.
        /// </summary>
        public void LinkLabelClicked(AttributedString attributedString)
        {
            if (null != attributedString && false == attributedString.Enabled)
            {
                return;
            }
            NavigationItem navigationItem = null;
            if (null != _navigationTargetSymbolSet)
            {
                navigationItem = new NavigationItem(_eNavigationSource, _iColumnIndex, _eNavigationTarget, _navigationTargetSymbolSet);
            }
            else if (null != _navigationTargetDataType)
            {
                navigationItem = new NavigationItem(_eNavigationSource, _iColumnIndex, _eNavigationTarget, _navigationTargetDataType);
            }

            if (null != navigationItem)
            {
                _controller.NavigateTo(navigationItem);
            }
        }


        public override string ToString()
        {
            if (null == _tokens)
            {
                return string.Empty;
            }
            StringBuilder sb = new StringBuilder();
            foreach (var token in _tokens)
            {
                sb.Append(token.Text);
            }
            return sb.ToString();
        }


        /// <summary>
        /// Returns the first position-aware token whose span from X to X+Width contains iX, with
        /// both ends inclusive. Example: X=10 and Width=40 match any iX from 10 to 50. Plain tokens
        /// are never returned.
        /// </summary>
        internal AttributedStringWithPosition FindTokenAtPosition(int iX)
        {
            foreach (var token in _tokens)
            {
                if (token is AttributedStringWithPosition tokenAtPosition &&
                    tokenAtPosition.X <= iX && iX <= tokenAtPosition.X + tokenAtPosition.Width)
                {
                    return tokenAtPosition;
                }
            }

            return null;
        }




        private readonly IViewListenerSupportsNavigation _controller;
        /// <summary>
        /// Null when the symbol-set constructor met a source or column it does not handle.
        /// </summary>
        private readonly IEnumerable<AttributedString> _tokens;
        private readonly EEditorPosition _eNavigationSource;
        private readonly EEditorPosition _eNavigationTarget;
        /// <summary>
        /// Each public constructor assigns one of these two targets; the plain-text constructor
        /// assigns neither.
        /// </summary>
        private readonly IecSymbolSetItem _navigationTargetSymbolSet;
        private readonly UserDefDataTypeEntry _navigationTargetDataType;
        private readonly int _iColumnIndex;

    }
}
