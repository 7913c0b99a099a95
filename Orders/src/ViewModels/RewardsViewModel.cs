/*
 * Loads the current user's rewards from the account service, once when the page initialises and
 * again on each pull-to-refresh, and exposes them for binding.
 */
using Orders.Api.Data;
using Orders.Views;
using Prism.Navigation;
using Prism.Services;
using Shared;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Orders.ViewModels
{
    public class RewardsViewModel : ViewModelBase
    {
        private List<RewardData> _rewards;
        public RewardsViewModel(INavigationService navigationService)
        : base(navigationService, null, false, false, PageMessage.None)
        {

            RefreshCommand = new XCommand(OnRefresh);
        }

        public ICommand RefreshCommand { get; }

        protected override Task OnInitializeAsync(INavigationParameters parameters)
        {
            return Refresh();
        }

        /// <summary>
        /// Looks up rewards by the user guid saved in storage, replacing the whole list.
        /// </summary>
        private async Task Refresh()
        {
            Rewards = await AccountServices.GetRewards(StorageServices.UserGuid);
        }

        /// <summary>
        /// Runs the load through ExecuteBackground with the general error alert turned off, then
        /// clears IsRefreshing so the refresh indicator stops whether or not the load succeeded.
        /// </summary>
        private async Task OnRefresh()
        {
            await ExecuteBackground(Refresh, showGeneralError: false);
            IsRefreshing = false;
        }

        public List<RewardData> Rewards
        {
            get => _rewards;
            set => SetProperty(ref _rewards, value);
        }
    }
}
