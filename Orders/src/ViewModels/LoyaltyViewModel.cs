/*
 * Holds one command that opens the loyalty code dialog and waits until that dialog's ShowCode call
 * finishes, leaving the rest to the base view model.
 */
using Orders.Api.Data;
using Orders.Views;
using Prism.Navigation;
using Prism.Services;
using Shared;
using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Orders.ViewModels
{
    public class LoyaltyViewModel : ViewModelBase
    {
        public LoyaltyViewModel(INavigationService navigationService)
        : base(navigationService, null, false, false, PageMessage.None)
        {
            LoyaltyCodeCommand = new XCommand(OnLoyaltyCode);
        }

        public ICommand LoyaltyCodeCommand { get; }

        /// <summary>
        /// A new dialog is created on each tap, so no dialog state carries over between openings.
        /// </summary>
        private async Task OnLoyaltyCode()
        {
            var codeDialog = new LoyaltyCodeDialog();
            await codeDialog.ShowCode();
        }
    }
}
