/*
 * Represents one choosable tip mode in the custom tip popup, pairing a label with a tip type. Only
 * IsSelected raises change notifications, so later changes to Name, Type or IsDisabled are not
 * announced to a bound view.
 */
namespace Orders.ViewModels
{
    public class TipFilter : ViewModelBase
    {
        private bool _isSelected;

        public TipFilter(string name, TipType type)
        {
            Name = name;
            Type = type;
        }

        public string Name { get; set; }
        public TipType Type { get; set; }
        public bool IsDisabled { get; set; }

        public bool IsSelected 
        {
            get => _isSelected;
            set => SetProperty(ref _isSelected, value);
        }
    }
}
