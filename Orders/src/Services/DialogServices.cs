/*
 * Adapts Prism's IPageDialogService and a static LoadingIndicator to IDialogServices, so callers
 * show alerts and the loader through one injected object. The two alert overloads differ in
 * whether a cancel button exists. The two-button form returns true when the accept button is
 * pressed.
 */
using System.Threading.Tasks;
using Prism.Services;

namespace Orders.Services
{
    public class DialogServices : IDialogServices
    {
        private readonly IPageDialogService _pageDialogService;

        public DialogServices(IPageDialogService pageDialogService)
        {
            _pageDialogService = pageDialogService;
        }

        public Task<bool> DisplayAlertAsync(string title, string message, string acceptButton, string cancelButton)
            => _pageDialogService.DisplayAlertAsync(title, message, acceptButton, cancelButton);

        public Task DisplayAlertAsync(string title, string message, string acceptButton)
            => _pageDialogService.DisplayAlertAsync(title, message, acceptButton);

        public void ShowLoader(bool now = false)
        {
            LoadingIndicator.Show(now);
        }

        public async Task HideLoader()
        {
            await LoadingIndicator.Hide();
        }
    }
}
