// Stand-in for Prism.Forms' page dialog service (Prism.Services): no build of Prism is served here.
using System.Threading.Tasks;
using Prism.Common;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Prism.Services
{
    public interface IPageDialogService
    {
        Task<bool> DisplayAlertAsync(string title, string message, string acceptButton, string cancelButton);
        Task DisplayAlertAsync(string title, string message, string cancelButton);
    }

    /// <summary>
    /// Shows the alert over the page on top (the last modal page, else MainPage) by sending
    /// Xamarin.Forms' alert message (Page.AlertSignalName with AlertArguments), which the platform
    /// answers; the task ends with the answer (true: accept).
    /// </summary>
    public class PageDialogService : IPageDialogService
    {
        readonly IApplicationProvider _applicationProvider;

        public PageDialogService(IApplicationProvider applicationProvider)
        {
            _applicationProvider = applicationProvider;
        }

        public Task<bool> DisplayAlertAsync(string title, string message, string acceptButton, string cancelButton)
        {
            var arguments = new AlertArguments(title, message, acceptButton, cancelButton);
            MessagingCenter.Send(TopPage(), Page.AlertSignalName, arguments);
            return arguments.Result.Task;
        }

        public Task DisplayAlertAsync(string title, string message, string cancelButton)
            => DisplayAlertAsync(title, message, null, cancelButton);

        Page TopPage()
        {
            var main = _applicationProvider.MainPage;
            var modals = main.Navigation.ModalStack;
            return modals.Count > 0 ? modals[modals.Count - 1] : main;
        }
    }
}
