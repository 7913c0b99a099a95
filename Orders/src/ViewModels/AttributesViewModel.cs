/*
 * Backs the attributes popup for one menu option. The constructor copies the option's attribute
 * groups, light level and half-and-half flag into bindable state, then restores earlier choices.
 * Saving collects the chosen attributes, pops the popup and completes the task source the caller
 * awaits. AttributeWrapper pairs each attribute group's data with the item currently selected in
 * it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Orders.Views;
using Rg.Plugins.Popup.Services;
using Shared;
using UXDivers.Grial;

namespace Orders.ViewModels
{
    public class AttributesViewModel : ViewModelBase
    {
        /// <summary>
        /// Completed only by OnSave; the caller awaits its task to learn what was configured.
        /// </summary>
        private readonly TaskCompletionSource<AttributesConfigureResult> _tsc;

        private List<AttributeWrapper> _attributes;
        private List<LightOption> _lightOptions;
        private LightOption _selectedLightOption;
        private bool _isAdvanceHalfAndHalfEnabled;

        public AttributesViewModel(TaskCompletionSource<AttributesConfigureResult> tsc, OptionBase option)
        {
            _tsc = tsc;
            if (option is SplitQuantityOption splitOption)
            {
                ShowAdvanceHalfAndHalf = true;
                IsAdvanceHalfAndHalfEnabled = splitOption.IsAdvanceHalfAndHalfEnabled;
            }

            // Light choices appear only for options whose LightOption is not Normal. The list
            // always offers Normal and Light, and offers ExtraLight only when the option itself is
            // ExtraLight.
            ShowLightOptions = option.LightOption != LightOption.Normal;
            if (ShowLightOptions)
            {
                LightOptions = new List<LightOption> { LightOption.Normal, LightOption.Light };

                if (option.LightOption == LightOption.ExtraLight)
                {
                    LightOptions.Add(LightOption.ExtraLight);
                }

                // Only quantity options carry a previous light selection; for other options
                // SelectedLightOption stays at its default.
                if (option is QuantityOption quantityOption)
                {
                    SelectedLightOption = quantityOption.SelectedLightOption;
                }
            }

            Attributes = option.AttributeGroups.Select(x => new AttributeWrapper(x)).ToList();

            // Earlier choices are restored by id. A group or item id that no longer matches leaves
            // that group with nothing selected.
            if (option.AttributesConfigured != null)
            {
                foreach (var attr in option.AttributesConfigured)
                {
                    var attribute = Attributes.FirstOrDefault(x => x.Id == attr.Id);
                    if (attribute != null && attr.SelectedAttribute != null)
                    {
                        attribute.SelectedAttribute = attribute.Attributes.FirstOrDefault(x => x.Id == attr.SelectedAttribute.Id);
                    }
                }
            }

            SaveCommand = new XCommand(OnSave);
        }

        public ICommand SaveCommand { get; }

        public bool ShowLightOptions { get; set; }
        public bool ShowAdvanceHalfAndHalf { get; set; }

        public List<AttributeWrapper> Attributes
        {
            get => _attributes;
            set => SetProperty(ref _attributes, value);
        }

        public List<LightOption> LightOptions
        {
            get => _lightOptions;
            set => SetProperty(ref _lightOptions, value);
        }

        public LightOption SelectedLightOption
        {
            get => _selectedLightOption;
            set => SetProperty(ref _selectedLightOption, value);
        }

        public bool IsAdvanceHalfAndHalfEnabled
        {
            get => _isAdvanceHalfAndHalfEnabled;
            set => SetProperty(ref _isAdvanceHalfAndHalfEnabled, value);
        }

        private void OnSave()
        {
            // Groups with no selection are dropped, so three groups with one choice made yield a
            // single SavedAttribute.
            var savedAttributes = Attributes.Where(x => x.SelectedAttribute != null)
                                            .Select(x => new SavedAttribute(x.Id, x.SelectedAttribute))
                                            .ToList();

            PopupNavigation.Instance.PopAsync().Forget();
            // TrySetResult is used so that a second save after the task has completed does not
            // throw.
            _tsc.TrySetResult(new AttributesConfigureResult(true, IsAdvanceHalfAndHalfEnabled, SelectedLightOption, savedAttributes));
        }
    }

    public class AttributeWrapper : ViewModelBase
    {
        /// <summary>
        /// Id, Name and Attributes are read straight from this data; only the selection is held on
        /// the wrapper.
        /// </summary>
        private readonly AttributeData _data;
        private AttributeItem _selectedAttribute;

        public AttributeWrapper(AttributeData data)
        {
            _data = data;
        }

        public int Id => _data.Id;
        public string Name => _data.Name;
        public List<AttributeItem> Attributes => _data.Attributes;
        public AttributeItem SelectedAttribute
        {
            get => _selectedAttribute;
            set => SetProperty(ref _selectedAttribute, value);
        }
    }
}
