/*
 * Backs a popup that lets the user pick one of the given options and reports the choice through a
 * task completion source. The first option is preselected. Save closes the popup and completes the
 * task with the selected option. Cancel closes it and completes the task with an empty string, so
 * an empty result stands for a cancel.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Shared;
using Prism.Common;
using Rg.Plugins.Popup.Services;
using UXDivers.Grial;

namespace Orders.ViewModels
{
    public class ContactlessNotifyViewModel : ViewModelBase
    {
        private readonly TaskCompletionSource<string> _tsc;
        private List<string> _options;
        private string _selectedOption;

        public ContactlessNotifyViewModel(TaskCompletionSource<string> tsc, List<string> options)
        {
            _tsc = tsc;
            Options = options;
            // The options list must hold at least one entry, because its first item is read at
            // once to preselect it.
            SelectedOption = Options[0];

            SaveCommand = new XCommand(OnSave);
            CancelCommand = new XCommand(OnCancel);
        }

        public ICommand SaveCommand { get; }
        public ICommand CancelCommand { get; }

        public List<string> Options
        {
            get => _options;
            set => SetProperty(ref _options, value);
        }

        public string SelectedOption
        {
            get => _selectedOption;
            set => SetProperty(ref _selectedOption, value);
        }

        private void OnSave()
        {
			PopupNavigation.Instance.PopAsync(true).Forget();
            _tsc.TrySetResult(SelectedOption);
        }

        private void OnCancel()
        {
			PopupNavigation.Instance.PopAsync(true).Forget();
            _tsc.TrySetResult(string.Empty);
        }
    }
}
