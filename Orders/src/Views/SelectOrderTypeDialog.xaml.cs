using Orders.ViewModels;

namespace Orders.Views
{
    using System.Threading.Tasks;
    using global::Shared;
    using Rg.Plugins.Popup.Pages;
    using Rg.Plugins.Popup.Services;

    /// <summary>
    /// This dialog is for show select order type.
    /// </summary>
    public partial class SelectOrderTypeDialog : PopupPage
    {
        /// <summary>
        /// Completes only once, so each instance serves one choice.
        /// </summary>
        private readonly TaskCompletionSource<OrderType> _tsc;

        /// <summary>
        /// Initializes a new instance of the <see cref="SelectOrderTypeDialog"/> class.
        /// Constructor method.
        /// </summary>
        public SelectOrderTypeDialog()
        {
            this._tsc = new TaskCompletionSource<OrderType>();
            this.InitializeComponent();
        }

        /// <summary>
        /// Choose a order type as delivery, pickup or dinein.
        /// </summary>
        /// <returns>The chosen order type.</returns>
        public Task<OrderType> ChooseOrderType()
        {
            this.BindingContext = new SelectOrderTypeViewModel(this._tsc);
            // Not awaited: the returned task completes on a choice or when the popup disappears,
            // not when the push finishes.
            PopupNavigation.Instance.PushAsync(this);
            return this._tsc.Task;
        }

        /// <summary>
        /// Method for disappearing popup.
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Try, because a command may already have set the chosen type; closing without a
            // choice completes the task as DineIn.
            this._tsc.TrySetResult(OrderType.DineIn);
        }

        private void OnClose(object sender, System.EventArgs e)
        {
            PopupNavigation.Instance.PopAsync();
        }
    }
}
