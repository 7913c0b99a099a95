/*
 * Wraps an ItemData record for display, reading most values straight from it while keeping its own
 * badge, busy and shadow state, which raise change notifications. The badge drives availability:
 * the constructor, EnableItem and DisableItem all set Badge, and its setter re-announces
 * IsUnavailable and Transformations so a bound image turns grayscale or back.
 */
using System;
using System.Collections.Generic;
using FFImageLoading.Transformations;
using FFImageLoading.Work;
using Prism.Mvvm;
using Shared;

namespace Orders.ViewModels
{
    public class ItemWrapper : ViewModelBase
    {
        const string _unavailableKey = "Unavailable";

        private readonly ItemData _data;
        string _badge;
        bool _isBusy;
        bool _showItemShadows;

        public ItemWrapper(ItemData data)
        {
            _data = data;
            // An unconfigurable item starts out marked unavailable whatever badge its data
            // carries.
            Badge = data.UnConfigurable ? _unavailableKey : data.Badge;
            IsBusy = data.IsBusy;
            ShowItemShadows = data.ShowItemShadows;
        }

        public int Id => _data.Id;

        public string Name => _data.Name;

        public string Description => _data.Description;

        public decimal DefaultPrice => _data.DefaultPrice;

        public string ImageUrl => _data.ImageUrl;

        public string PriceText => _data.PriceText;

        public bool IsTemplate => _data.IsTemplate;

        public IEnumerable<SizeDetailData> Sizes => _data.Sizes;

        public string CalorieText => _data.CalorieText;

        public int OrderItemId => _data.OrderItemId;

        public int ViewOrder => _data.ViewOrder;

        public bool UnConfigurable => _data.UnConfigurable;

        /// <summary>
        /// The comparison ignores case, so a data badge of "UNAVAILABLE" also counts as
        /// unavailable.
        /// </summary>
        public bool IsUnavailable => String.Compare(Badge, _unavailableKey, StringComparison.InvariantCultureIgnoreCase) == 0;

        /// <summary>
        /// When unavailable, this returns a new list holding one grayscale transformation on each
        /// read; otherwise it returns null, so no transformation is applied.
        /// </summary>
        public List<ITransformation> Transformations => IsUnavailable ? new List<ITransformation>() { new GrayscaleTransformation() } : null;

        public string Badge {
            get => _badge;
            set {
                SetProperty(ref _badge, value);
                // The derived properties are raised on every set, even when SetProperty found the
                // value unchanged.
                RaisePropertyChanged(nameof(IsUnavailable));
                RaisePropertyChanged(nameof(Transformations));
            }
        }

        public bool ShowItemShadows {
            get => _showItemShadows;
            set => SetProperty(ref _showItemShadows, value);
        }

        public bool IsBusy {
            get => _isBusy;
            set => SetProperty(ref _isBusy, value);
        }


        public static ItemWrapper DummyItem()
        {
            return new ItemWrapper(new ItemData
            {
                ImageUrl = "xxx",
                Name = "xxx",
                Description = "xxxxxx",
                IsBusy = true
            });
        }

        /// <summary>
        /// Restores the badge from the data, even for an unconfigurable item.
        /// </summary>
        public void EnableItem() => Badge = _data.Badge;

        public void DisableItem() => Badge = _unavailableKey;
    }
}
