/*
 * Wraps a SizeDetailData record as a bindable size choice, with selected and disabled flags that
 * raise change notifications; other values pass through from the record.
 */
using Prism.Mvvm;

namespace Shared
{
    public class Size : BindableBase
    {
        private readonly SizeDetailData _data;

        private bool _isSelected;

        private bool _isDisabled;

        public Size(SizeDetailData data, bool isDisabled)
        {
            _data = data;
            // A disabled size never starts selected, even when it is the default.
            IsSelected = data.IsDefault && !isDisabled;
            IsDisabled = isDisabled;
        }

        public int Id => _data.Id;

        /// <summary>
        /// Shows the price only when it is above zero, so name "Large" with price 3.5 gives "Large
        /// - $3.50". A zero or negative price shows the bare name.
        /// </summary>
        public string Name => _data.Price > 0 ? $"{_data.Name} - ${_data.Price:F2}" : _data.Name;

        public decimal Price => _data.Price;

        public int PricingRuleId => _data.PricingRuleId;

        public bool IsDefault => _data.IsDefault;

        public string ShortName => _data.Name;

        public int UnitOfMeasureId => _data.UnitOfMeasureId;

        public int LineId => _data.LineId;

        public bool IsSelected
        {
            get => _isSelected;
            set => SetProperty(ref _isSelected, value);
        }

        public bool IsDisabled
        {
            get => _isDisabled;
            set => SetProperty(ref _isDisabled, value);
        }
    }
}
