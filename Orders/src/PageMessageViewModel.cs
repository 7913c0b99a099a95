/*
 * Exposes a message's title and text, plus a notification type, to a popup view, with a command
 * that dismisses it. The constructor copies Title and Text out of the given MessageData, so later
 * changes to that object do not reach this model, and a null message throws
 * NullReferenceException.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using Orders.Api.Data;
using Orders.ViewModels;
using Rg.Plugins.Popup.Services;
using Shared;

namespace Orders
{
    public class PageMessageViewModel : ViewModelBase
    {
        private NotificationType _type;
        private string _text;
        private string _title;
        public PageMessageViewModel(MessageData message, NotificationType type)
        {
            Title = message.Title;
            Text = message.Text;
            Type = type;
            DismissCommand = new XCommand(OnDismiss, null);
        }

        public ICommand DismissCommand { get; }
        public string Text
        {
            get { return _text; }
            set { SetProperty(ref _text, value); }
        }

        public string Title
        {
            get { return _title; }
            set { SetProperty(ref _title, value); }
        }

        public NotificationType Type
        {
            get { return _type; }
            set { SetProperty(ref _type, value); }
        }

        /// <summary>
        /// Removes whichever popup is topmost on the Rg.Plugins.Popup stack, not necessarily the
        /// one bound here, and returns the pop task.
        /// </summary>
        private Task OnDismiss()
        {
            return PopupNavigation.Instance.PopAsync();
        }
    }
}
