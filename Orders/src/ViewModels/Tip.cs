/*
 * One tip choice with a type, an amount, a display name and a selected state, all of which raise
 * change notifications. IsDisabled and IsCustom are plain auto-properties, so changing them after
 * binding does not notify the view.
 */
using Prism.Events;
using Shared;

namespace Orders.ViewModels
{
    public class Tip : ViewModelBase
    {
        private decimal _value;
        private string _name;
        private bool _isSelected;
        private TipType _type;

        public bool IsDisabled { get; set; }

        public bool IsCustom { get; set; }

        public TipType Type
        {
            get => _type;
            set => SetProperty(ref _type, value);
        }

        public decimal Value
        {
            get => _value;
            set => SetProperty(ref _value, value);
        }

        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value);
        }

        public bool IsSelected
        {
            get => _isSelected;
            set => SetProperty(ref _isSelected, value);
        }

    }
}
