/*
 * Hosts a list of page messages and a command that opens a vertical banner popup. The message list
 * is a two-way bindable property, and the command is built once in the constructor.
 */
using Orders.Api.Data;
using Orders.ViewModels;
using Rg.Plugins.Popup.Extensions;
using Shared;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Orders
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InlinePageMessage : ContentView
    {
        /// <summary>
        /// Two-way is the default binding mode, so a value set on this view is pushed back to the
        /// bound source.
        /// </summary>
        public static readonly BindableProperty PageMessagesProperty =
          BindableProperty.Create("PageMessages", typeof(List<MessageData>), typeof(InlinePageMessage), defaultBindingMode: BindingMode.TwoWay);

        public List<MessageData> PageMessages
        {
            get => (List<MessageData>)GetValue(PageMessagesProperty);
            set => SetValue(PageMessagesProperty, value);
        }

        public InlinePageMessage()
        {
            InitializeComponent();

            // Created once here, which lets the property stay getter-only.
            ShowVerticalBannerCommand = new XCommand(OnShowVerticalBanner, null);
        }

        public ICommand ShowVerticalBannerCommand { get; }

        private async Task OnShowVerticalBanner(object param)
        {
            // Non-string or blank parameters do nothing; for example "  " trims to empty, so no
            // popup opens.
            if (param is string bannerPath && !string.IsNullOrEmpty(bannerPath?.Trim()))
            {
                // The popup is pushed with animation enabled.
                await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(new VerticalBannerPopup(bannerPath), true);
            }
        }
    }
}
