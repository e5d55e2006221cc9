/*
 * A Frame whose base corner radius is set to zero, and which adds a CornerRadius bindable property
 * of type CornerRadius that hides the base single-value radius.
 */
using Xamarin.Forms;

namespace MobileTicket.Forms.ExtensionMethods.Renderers
{
    public class CustomFrame : Frame
    {
        public CustomFrame()
        {
            base.CornerRadius = 0.0f;
        }

        public CornerRadius CornerRadius
        {
            get { return (CornerRadius)GetValue(CornerRadiusProperty); }
            set { SetValue(CornerRadiusProperty, value); }
        }

        public static readonly BindableProperty CornerRadiusProperty =
            BindableProperty.Create("CustomFrame", typeof(CornerRadius), typeof(CustomFrame), null);
    }
}
