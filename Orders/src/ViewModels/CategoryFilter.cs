/*
 * Wraps a CategoryData record so it can be bound, passing its values through as read-only
 * properties and adding a selection flag, which is the only state it owns and changes.
 */
using Prism.Mvvm;
using Shared;

namespace Orders.ViewModels
{
    public class CategoryFilter : BindableBase
    {
        private CategoryData _data;
        private bool _isSelected;

        public CategoryFilter(CategoryData data)
        {
            _data = data;
        }

        public int Id => _data.Id;

        public string Name => _data.Name;

        public bool IsFavoriteCategory => _data.IsFavoriteCategory;

        public string ImageUrl => _data.ImageUrl;

        public bool IsBusy => _data.IsBusy;

        public bool ShowCategoryShadows => _data.ShowCategoryShadows;

        public string Message => _data.Message;

        public string BannerMedium => _data.BannerMedium;

        public string BannerVertical => _data.BannerVertical;

        /// <summary>
        /// Only this property raises change notifications; the pass-through properties read _data
        /// live and never announce updates.
        /// </summary>
        public bool IsSelected { get => _isSelected; set => SetProperty(ref _isSelected, value); }
    }
}
