/*
 * Applies per-corner radii from the shared CustomFrame element to the Android frame's background
 * drawable. The radii are set when a new element is attached. They are set again whenever the
 * CornerRadius or CustomFrame property changes, and both paths go through UpdateCornerRadius.
 */
using System.ComponentModel;

using Android.Graphics.Drawables;
using Android.Runtime;

using MobileTicket.Forms.ExtensionMethods;

using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms.Platform.Android.AppCompat;

using FrameRenderer = Xamarin.Forms.Platform.Android.AppCompat.FrameRenderer;

namespace MobileTicket.Forms.Droid.Renderer
{
    public class CustomFrameRenderer : FrameRenderer
    {
        public CustomFrameRenderer(Android.Content.Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Frame> e)
        {
            base.OnElementChanged(e);

            // Both checks are needed because UpdateCornerRadius reads Control.Background and the
            // element's corner values.
            if (e.NewElement != null && Control != null)
            {
                UpdateCornerRadius();
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName == "CornerRadius" ||
                e.PropertyName == "CustomFrame")
            {
                UpdateCornerRadius();
            }
        }

        private void UpdateCornerRadius()
        {
            // Per-corner radii can only be set on a GradientDrawable background, so any other
            // background is left unchanged.
            var tempDrawable = Control.Background as GradientDrawable;
            if (tempDrawable != null)
            {
                var cornerRadius = (Element as ExtensionMethods.Renderers.CustomFrame)?.CornerRadius;

                // An element that is not a CustomFrame gives null here and keeps its default
                // corners.
                if (!cornerRadius.HasValue)
                {
                    return;
                }

                // Radii are in device-independent units. ToPixels scales them by screen density,
                // so 8 becomes 16 px at density 2.
                var topLeftCornerSize = Context.ToPixels(cornerRadius.Value.TopLeft);
                var topRightCornerSize = Context.ToPixels(cornerRadius.Value.TopRight);
                var bottomLeftCorner = Context.ToPixels(cornerRadius.Value.BottomLeft);
                var bottomRightCorner = Context.ToPixels(cornerRadius.Value.BottomRight);
                // SetCornerRadii takes eight values, an x and a y radius per corner, in the order
                // top-left, top-right, bottom-right, bottom-left. Each corner gets equal x and y
                // values, so it stays circular.
                var radius = new float[]
                                 {
                                     topLeftCornerSize,
                                     topLeftCornerSize,
                                     topRightCornerSize,
                                     topRightCornerSize,
                                     bottomRightCorner,
                                     bottomRightCorner,
                                     bottomLeftCorner,
                                     bottomLeftCorner,
                                 };

                tempDrawable.SetCornerRadii(radius);
            }
        }
    }
}
