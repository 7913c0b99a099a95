/*
 * Shows the cart up-sell items passed in under "CartUpSells" and closes in one of three ways: a
 * plain close, going to checkout, or picking an item. Each exit goes back through the navigation
 * service and hands any choice to the previous page as navigation parameters.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Prism.Navigation;
using Shared;

namespace Orders.ViewModels
{
    public class CartUpSellViewModel : ViewModelBase
    {
        private List<ItemWrapper> _cartUpSells;

        public CartUpSellViewModel(INavigationService navigationService)
            : base(navigationService)
        {
            CloseCommand = new XCommand(OnClose);
            GoToCheckoutCommand = new XCommand(OnGoToCheckout);
            SelectCartUpSellCommand = new XCommand(OnSelectCartUpSell);
        }

        public ICommand CloseCommand { get; }
        public ICommand GoToCheckoutCommand { get; }
        public ICommand SelectCartUpSellCommand { get; }

        public List<ItemWrapper> CartUpSells
        {
            get => _cartUpSells;
            set => SetProperty(ref _cartUpSells, value);
        }

        protected override void OnInitialize(INavigationParameters parameters)
        {
            CartUpSells = parameters.GetValue<List<ItemWrapper>>("CartUpSells");
        }

        /// <summary>
        /// A parameter that is not an ItemWrapper is ignored, and the page stays open.
        /// </summary>
        private Task OnSelectCartUpSell(object param)
        {
            if (param is ItemWrapper itemWrapper)
            {
                var p = new NavigationParameters
                {
                    { "SelectedCartUpSell", itemWrapper }
                };

                return Close(p);
            }

            return Task.CompletedTask;
        }

        private Task OnGoToCheckout()
        {
            var p = new NavigationParameters
                {
                    { "GoToCheckout", true }
                };

            return Close(p);
        }

        private Task OnClose()
        {
            return Close();
        }

        /// <summary>
        /// A null argument closes with no parameters, so the previous page receives neither
        /// "SelectedCartUpSell" nor "GoToCheckout".
        /// </summary>
        private Task Close(INavigationParameters parameters = null)
        {
            return parameters == null
                ? NavigationService.GoBackAsync(null, true)
                : NavigationService.GoBackAsync(parameters, true);
        }
    }
}
