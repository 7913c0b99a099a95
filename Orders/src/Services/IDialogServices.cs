/*
 * Platform dialog hooks: a loading indicator that is shown synchronously and hidden
 * asynchronously, and alerts with one or two buttons.
 */
using System.Threading.Tasks;

namespace Orders.Services
{
    public interface IDialogServices
    {
        /// <summary>
        /// Calls made through this interface take the default false from this declaration, whatever
        /// default the implementation declares.
        /// </summary>
        void ShowLoader(bool now = false);


        Task HideLoader();


        Task<bool> DisplayAlertAsync(string title, string message, string acceptButton, string cancelButton);


        Task DisplayAlertAsync(string title, string message, string acceptButton);
    }
}
