/*
 * Displays one order-detail item and exposes a bindable remove command, so the page hosting the
 * view supplies the remove action through data binding.
 */
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Orders.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OrderDetailItemTemplate : ContentView
    {
        public ICommand RemoveItemCommand
        {
            get { return (ICommand)GetValue(RemoveItemCommandProperty); }
            set { SetValue(RemoveItemCommandProperty, value); }
        }

        /// <summary>
        /// Registered with no default value, so RemoveItemCommand stays null until a parent binds
        /// or sets it.
        /// </summary>
        public static readonly BindableProperty RemoveItemCommandProperty =
            BindableProperty.Create
                (nameof(RemoveItemCommand),
                typeof(ICommand),
                typeof(OrderDetailItemTemplate)
            );

        public OrderDetailItemTemplate()
        {
            // Loads the compiled XAML layout.
            InitializeComponent();
        }
    }
}
