// Stand-in for Prism.Forms' XAML navigation helpers (Prism.Navigation.Xaml, xmlns
// http://prismlibrary.com): no build of Prism is served here.
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Prism.Navigation.Xaml;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

[assembly: XmlnsDefinition("http://prismlibrary.com", "Prism.Navigation.Xaml")]

namespace Prism.Navigation.Xaml
{
    /// <summary>
    /// {prism:NavigateTo 'Name'}: a command that navigates to Name, relative to the page holding
    /// the element it is set on. Its parameter may be a NavigationParameters element, whose values
    /// are read (bindings against that element's BindingContext) when the command runs.
    /// </summary>
    [ContentProperty(nameof(Name))]
    public class NavigateToExtension : IMarkupExtension<ICommand>, ICommand
    {
        Element _target;
        bool _navigating;

        /// <summary>
        /// Only Name can be set in this stub, so every use navigates with the service's own
        /// defaults; Prism's extension also takes Animated and UseModalNavigation, which choose
        /// whether the move animates and whether it is modal.
        /// </summary>
        public string Name { get; set; }

        public event EventHandler CanExecuteChanged;

        public ICommand ProvideValue(IServiceProvider serviceProvider)
        {
            _target = (serviceProvider?.GetService(typeof(IProvideValueTarget)) as IProvideValueTarget)?.TargetObject as Element;
            return this;
        }

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => ProvideValue(serviceProvider);

        public bool CanExecute(object parameter) => !_navigating;

        public async void Execute(object parameter)
        {
            var navigationService = PrismApplicationBase.CreateNavigationService(_target);
            _navigating = true;
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
            try
            {
                await navigationService.NavigateAsync(Name, ToParameters(parameter));
            }
            finally
            {
                _navigating = false;
                CanExecuteChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        INavigationParameters ToParameters(object parameter)
        {
            if (parameter is NavigationParameters list)
            {
                var result = new Prism.Navigation.NavigationParameters();
                foreach (var item in list)
                {
                    item.BindingContext = _target?.BindingContext;
                    result.Add(item.Key, item.Value);
                }

                return result;
            }

            return parameter as INavigationParameters;
        }
    }

    public class NavigationParameters : List<NavigationParameter>
    {
    }

    public class NavigationParameter : BindableObject
    {
        public static readonly BindableProperty KeyProperty =
            BindableProperty.Create(nameof(Key), typeof(string), typeof(NavigationParameter));

        public static readonly BindableProperty ValueProperty =
            BindableProperty.Create(nameof(Value), typeof(object), typeof(NavigationParameter));

        public string Key
        {
            get => (string)GetValue(KeyProperty);
            set => SetValue(KeyProperty, value);
        }

        public object Value
        {
            get => GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }
    }
}
