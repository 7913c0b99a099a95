// Stand-in for Prism.Forms' Prism.Common contracts: no build of Prism is served here.
using Xamarin.Forms;

namespace Prism.Common
{
    public interface IPageAware
    {
        Page Page { get; set; }
    }

    public interface IApplicationProvider
    {
        Page MainPage { get; set; }
    }

    /// <summary>
    /// Reads and replaces Application.Current.MainPage.
    /// </summary>
    public class ApplicationProvider : IApplicationProvider
    {
        public Page MainPage
        {
            get => Application.Current.MainPage;
            set => Application.Current.MainPage = value;
        }
    }
}
