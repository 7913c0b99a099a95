// Stand-in for Prism.Forms' view-model locator (Prism.Mvvm.ViewModelLocator): no build of Prism is
// served here.
using System;
using System.Collections.Generic;
using Prism.Common;
using Prism.Navigation;
using Xamarin.Forms;

namespace Prism.Mvvm
{
    /// <summary>
    /// AutowireViewModel=true gives the view its view model as BindingContext: the type registered
    /// with RegisterForNavigation, else by name (Ns.Views.XPage -> Ns.ViewModels.XPageViewModel,
    /// Ns.Views.XView -> Ns.ViewModels.XViewModel); none found, the view keeps its BindingContext.
    /// The view model comes from the container with a navigation service bound to the view's page.
    /// </summary>
    public static class ViewModelLocator
    {
        static readonly Dictionary<Type, Type> ViewModels = new Dictionary<Type, Type>();

        public static readonly BindableProperty AutowireViewModelProperty =
            BindableProperty.CreateAttached("AutowireViewModel", typeof(bool?), typeof(ViewModelLocator), null, propertyChanged: OnAutowireViewModelChanged);

        public static bool? GetAutowireViewModel(BindableObject bindable) => (bool?)bindable.GetValue(AutowireViewModelProperty);

        public static void SetAutowireViewModel(BindableObject bindable, bool? value) => bindable.SetValue(AutowireViewModelProperty, value);

        internal static void Register(Type view, Type viewModel) => ViewModels[view] = viewModel;

        static void OnAutowireViewModelChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var container = PrismApplicationBase.CurrentContainer;
            var viewModelType = ViewModelTypeFor(bindable.GetType());
            if ((bool?)newValue != true || container == null || viewModelType == null)
            {
                return;
            }

            var navigationService = PrismApplicationBase.CreateNavigationService(bindable as Element);
            bindable.BindingContext = container.Resolve(viewModelType, (typeof(INavigationService), navigationService));
        }

        static Type ViewModelTypeFor(Type view)
        {
            if (ViewModels.TryGetValue(view, out var viewModel))
            {
                return viewModel;
            }

            var name = view.FullName.Replace(".Views.", ".ViewModels.");
            name += name.EndsWith("View") ? "Model" : "ViewModel";
            return view.Assembly.GetType(name);
        }
    }

    /// <summary>
    /// Names the view model of a view whose type the naming convention does not lead to.
    /// </summary>
    public static class ViewModelLocationProvider
    {
        public static void Register<TView, TViewModel>() => ViewModelLocator.Register(typeof(TView), typeof(TViewModel));
    }
}
