/*
 * Declares a Xamarin.Forms view that holds a foreground colour and a source string as bindable
 * properties. Because they are bindable, both can be set through XAML bindings or styles.
 */
using Xamarin.Forms;

namespace MobileTicket.Forms.Images
{
    public class IconView : View
    {
        public static readonly BindableProperty ForegroundProperty =
            BindableProperty.Create(nameof(Foreground), typeof(Color), typeof(IconView), default(Color));
        
        public static readonly BindableProperty SourceProperty =
            BindableProperty.Create(nameof(Source), typeof(string), typeof(IconView), default(string));

        /// <summary>
        /// The value lives in the bindable property store rather than in a field, so bindings see
        /// every change.
        /// </summary>
        public Color Foreground
        {
            get => (Color)GetValue(ForegroundProperty);
            set => SetValue(ForegroundProperty, value);
        }

        public string Source
        {
            get => (string)GetValue(SourceProperty);
            set => SetValue(SourceProperty, value);
        }
    }
}
