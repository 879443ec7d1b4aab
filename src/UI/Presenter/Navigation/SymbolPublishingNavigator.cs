namespace ELREVIA.IecSymbolPublishing.UI.Presenter.Navigation
{
    using Domain.IecDataTypeEditing;
    using Domain.IecSymbolConfiguration;
    using Infrastructure;
    using Infrastructure.Messages;
    using _3S.ElreVia.Utilities;

    /// <summary>
    /// Manages the navigation in the IEC symbol publishing editors
    /// </summary>
    internal class SymbolPublishingNavigator : INavigationViewListener
    {
        /// <summary>
        /// The value -1 means nothing is current. Back is enabled only above 0, and Forward only
        /// below the last index.
        /// </summary>
        private int _iCurrNavigationPosition;

        private bool _bDuringBackOrForward;
        private readonly INavigationModelListener _navigationModelListener;
        private readonly IecSymbolPublishingEditor _iecSymbolPublishingEditor;

        private readonly LList<NavigationItem> _navigationHistory = new LList<NavigationItem>();

        /// <summary>
        /// Constructor for the SymbolPublishingNavigator class
        /// </summary>
        /// <param name="navigationModelListener">The navigation model listener</param>
        /// <param name="iecSymbolPublishingEditor">The symbol publishing editor</param>
        internal SymbolPublishingNavigator(INavigationModelListener navigationModelListener, IecSymbolPublishingEditor iecSymbolPublishingEditor)
        {
            this._navigationModelListener = navigationModelListener;
            this._iecSymbolPublishingEditor = iecSymbolPublishingEditor;
            this._iCurrNavigationPosition = -1;

            this.EnableNavigationControls();
        }

        /// <summary>
        /// Enables the navigation buttons for back and forward navigation
        /// </summary>
        private void EnableNavigationControls()
        {
            this._navigationModelListener.SetEnabled(EEditorPosition.NavigateBack, 0 < this._iCurrNavigationPosition);
            this._navigationModelListener.SetEnabled(EEditorPosition.NavigateForward, this._iCurrNavigationPosition < this._navigationHistory.Count - 1);
        }

        /// <summary>
        /// Adds the given navigation item to the navigation history
        /// </summary>
        /// <param name="navigationItem">The navigation item</param>
        internal void AddToNavigationHistory(NavigationItem navigationItem)
        {
            // A NavigateTo triggered by back or forward calls back into this method. This flag
            // skips that one call, so the history and position are left unchanged.
            if (this._bDuringBackOrForward)
            {
                this._bDuringBackOrForward = false;
                return;
            }

            bool bAddToHistory = true;
            var iHistoryCount = this._navigationHistory.Count;
            if (0 < iHistoryCount)
            {
                // A repeat of the last entry is not stored, so navigating to the same place twice
                // adds no entry.
                bAddToHistory = !navigationItem.Equals(this._navigationHistory[iHistoryCount - 1]);
            }

            if (bAddToHistory)
            {
                while (this._iCurrNavigationPosition < this._navigationHistory.Count - 1)
                {
                    this._navigationHistory.RemoveAt(this._navigationHistory.Count - 1);
                }

                this._navigationHistory.Add(navigationItem);
            }

            // The position always moves to the end. Forward entries are discarded when a new item
            // is added, so after going back the new item follows the current position.
            this._iCurrNavigationPosition = this._navigationHistory.Count - 1;
            this.EnableNavigationControls();
        }

        /// <summary>
        /// Navigates back in the navigation history to the previous item
        /// </summary>
        public void NavigateBack()
        {
            // The flag is set before NavigateTo so the resulting history callback is ignored. This
            // relies on NavigateTo adding exactly one item.
            this._bDuringBackOrForward = true;
            this._iCurrNavigationPosition -= 1;
            this._iecSymbolPublishingEditor.NavigateTo(this._navigationHistory[this._iCurrNavigationPosition]);
            this.EnableNavigationControls();
        }

        /// <summary>
        /// Navigates forwards in the navigation history to the next item
        /// </summary>
        public void NavigateForward()
        {
            this._bDuringBackOrForward = true;
            this._iCurrNavigationPosition += 1;
            this._iecSymbolPublishingEditor.NavigateTo(this._navigationHistory[this._iCurrNavigationPosition]);
            this.EnableNavigationControls();
        }
    }
}
