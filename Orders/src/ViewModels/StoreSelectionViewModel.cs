/*
 * Backs a popup listing stores; choosing one closes the popup and completes the caller's
 * TaskCompletionSource, so code awaiting its Task resumes with that store.
 */
namespace Orders.ViewModels
{
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using Rg.Plugins.Popup.Services;
    using Shared;
    using UXDivers.Grial;

    public class StoreSelectionViewModel : ViewModelBase
    {
        #region Constructors

        public StoreSelectionViewModel(TaskCompletionSource<StoreSelectionResult> tsc, List<StoreItemData> stores)
        {
            _tsc = tsc;
            Stores = stores;

            SelectStoreCommand = new XCommand(OnSelectStore);
        }

        #endregion

        #region Properties

        public ICommand SelectStoreCommand { get; }

        public List<StoreItemData> Stores
        {
            get => _stores;
            set => SetProperty(ref _stores, value);
        }

        /// <summary>
        /// False for both a null list and an empty one.
        /// </summary>
        public bool HasStores => Stores != null && Stores.Count > 0;

        #endregion

        #region Methods

        private void OnSelectStore(object param)
        {
            // Any other parameter is ignored and the task stays pending.
            if (param is StoreItemData store)
            {
                PopupNavigation.Instance.PopAsync().Forget();
                // TrySetResult keeps repeated taps from throwing, and only the first store is
                // delivered; the pop is not awaited.
                _tsc.TrySetResult(new StoreSelectionResult(true, store));
            }
        }

        #endregion

        #region Fields

        private readonly TaskCompletionSource<StoreSelectionResult> _tsc;

        private List<StoreItemData> _stores;

        #endregion
    }
}
