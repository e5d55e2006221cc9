/*
 * Bindable properties let a XAML page set the row's text, icon, tap command and arrow visibility.
 * Each CLR property only wraps GetValue and SetValue on its static BindableProperty, so bindings
 * and styles go through the same store.
 */
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MobileTicket.Forms.Content.Views
{
    /// <summary>
    /// One row of the account menu: an icon, a text that runs Command when tapped, and an
    /// optional right arrow.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomeButtonControl : ContentView
    {
        /// <summary>
        /// Created without a default value, so Text, Command and Icon stay null until a page sets
        /// them.
        /// </summary>
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(HomeButtonControl));

        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(HomeButtonControl));

        public static readonly BindableProperty IconProperty =
            BindableProperty.Create(nameof(Icon), typeof(string), typeof(HomeButtonControl));

        /// <summary>
        /// Defaults to true, so the arrow shows unless a page sets it to false.
        /// </summary>
        public static readonly BindableProperty IsRightArrowVisibleProperty =
            BindableProperty.Create(nameof(IsRightArrowVisible), typeof(bool), typeof(HomeButtonControl), true);

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public string Icon
        {
            get => (string)GetValue(IconProperty);
            set => SetValue(IconProperty, value);
        }

        public bool IsRightArrowVisible
        {
            get => (bool)GetValue(IsRightArrowVisibleProperty);
            set => SetValue(IsRightArrowVisibleProperty, value);
        }

        public HomeButtonControl()
        {
            // Builds the compiled XAML content of the control.
            InitializeComponent();
        }
    }
}
