// Stand-in for Prism.Forms' behaviors (Prism.Behaviors): no build of Prism is served here.
using System;
using System.Reflection;
using System.Windows.Input;
using Prism.AppModel;
using Prism.Navigation;
using Xamarin.Forms;

namespace Prism.Behaviors
{
    public interface IPageBehaviorFactory
    {
        void ApplyPageBehaviors(Page page);
    }

    /// <summary>
    /// Gives each page built by navigation: IPageLifecycleAware calls on Appearing/Disappearing, and,
    /// on a NavigationPage, the navigation calls for a pop that the system back button made.
    /// </summary>
    public class PageBehaviorFactory : IPageBehaviorFactory
    {
        /// <summary>
        /// Prism's own factory also adds behaviors that pass IActiveAware changes to the children
        /// of TabbedPage, CarouselPage and NavigationPage; this stub adds only the lifecycle calls
        /// and the back-button handling below.
        /// </summary>
        public virtual void ApplyPageBehaviors(Page page)
        {
            page.Appearing += (s, e) => PageUtilities.Invoke<IPageLifecycleAware>(page, a => a.OnAppearing());
            page.Disappearing += (s, e) => PageUtilities.Invoke<IPageLifecycleAware>(page, a => a.OnDisappearing());
            if (page is NavigationPage nav)
            {
                nav.Popped += (s, e) =>
                {
                    if (PageNavigationService.OwnMoves == 0)
                    {
                        PageUtilities.SystemWentBack(e.Page, nav.CurrentPage);
                    }
                };
            }
        }
    }

    /// <summary>
    /// Runs Command when the associated object raises EventName, with the event argument's
    /// EventArgsParameterPath (e.g. "Item" of ItemTappedEventArgs) as the command parameter.
    /// Binds against the associated object's BindingContext.
    /// </summary>
    public class EventToCommandBehavior : Behavior<VisualElement>
    {
        /// <summary>
        /// Prism's behavior also has CommandParameter, EventArgsConverter and
        /// EventArgsConverterParameter properties; here the command parameter always comes from the
        /// event argument through EventArgsParameterPath.
        /// </summary>
        public static readonly BindableProperty EventNameProperty =
            BindableProperty.Create(nameof(EventName), typeof(string), typeof(EventToCommandBehavior));

        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(EventToCommandBehavior));

        public static readonly BindableProperty EventArgsParameterPathProperty =
            BindableProperty.Create(nameof(EventArgsParameterPath), typeof(string), typeof(EventToCommandBehavior));

        VisualElement _associatedObject;
        EventInfo _event;
        Delegate _handler;

        public string EventName
        {
            get => (string)GetValue(EventNameProperty);
            set => SetValue(EventNameProperty, value);
        }

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public string EventArgsParameterPath
        {
            get => (string)GetValue(EventArgsParameterPathProperty);
            set => SetValue(EventArgsParameterPathProperty, value);
        }

        protected override void OnAttachedTo(VisualElement bindable)
        {
            base.OnAttachedTo(bindable);
            _associatedObject = bindable;
            BindingContext = bindable.BindingContext;
            bindable.BindingContextChanged += OnBindingContextChanged;
            _event = bindable.GetType().GetRuntimeEvent(EventName)
                ?? throw new ArgumentException($"{bindable.GetType().Name} has no event named '{EventName}'.");
            _handler = Delegate.CreateDelegate(_event.EventHandlerType, this, typeof(EventToCommandBehavior).GetMethod(nameof(OnEvent), BindingFlags.NonPublic | BindingFlags.Instance));
            _event.AddEventHandler(bindable, _handler);
        }

        protected override void OnDetachingFrom(VisualElement bindable)
        {
            _event.RemoveEventHandler(bindable, _handler);
            bindable.BindingContextChanged -= OnBindingContextChanged;
            _associatedObject = null;
            base.OnDetachingFrom(bindable);
        }

        void OnBindingContextChanged(object sender, EventArgs e) => BindingContext = _associatedObject.BindingContext;

        void OnEvent(object sender, EventArgs args)
        {
            object parameter = args;
            foreach (var name in (EventArgsParameterPath ?? string.Empty).Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries))
            {
                parameter = parameter?.GetType().GetRuntimeProperty(name)?.GetValue(parameter);
            }

            if (Command?.CanExecute(parameter) == true)
            {
                Command.Execute(parameter);
            }
        }
    }
}
