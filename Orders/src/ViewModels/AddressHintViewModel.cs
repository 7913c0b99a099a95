/*
 * Backs a popup whose only action, DismissCommand, pops the topmost popup off the popup navigation
 * stack.
 */
using System.Windows.Input;
using Rg.Plugins.Popup.Services;
using Shared;
using UXDivers.Grial;

namespace Orders.ViewModels
{
    public class AddressHintViewModel : ViewModelBase
    {
        public AddressHintViewModel()
            : base()
        {
            DismissCommand = new XCommand(() => PopupNavigation.Instance.PopAsync());
        }

        public ICommand DismissCommand { get; }
    }
}
