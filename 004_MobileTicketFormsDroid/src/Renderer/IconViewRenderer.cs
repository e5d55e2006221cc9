/*
 * Renders the shared IconView as a native ImageView, loading the drawable named by Source and
 * tinting it with Foreground. The image is rebuilt when the element attaches and whenever Source
 * or Foreground changes. Once the renderer is disposed, no update runs.
 */
using System.ComponentModel;

using Android.Content;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Widget;

using MobileTicket.Forms.Images;

using Xamarin.Forms.Platform.Android;

using View = Android.Views.View;

namespace MobileTicket.Forms.Droid.Renderer
{
    public class IconViewRenderer : ViewRenderer<IconView, ImageView>
    {
        private readonly Context _context;
        /// <summary>
        /// Set once disposal starts, which stops a second Dispose and any later image update.
        /// </summary>
        private bool _isDisposed;

        public IconViewRenderer(Context context) : base(context)
        {
            _context = context;
            AutoPackage = false;
        }

        protected override void Dispose(bool disposing)
        {
            if (_isDisposed)
            {
                return;
            }

            _isDisposed = true;
            base.Dispose(disposing);
        }

        protected override void OnElementChanged(ElementChangedEventArgs<IconView> e)
        {
            base.OnElementChanged(e);

            // The native ImageView is created only on first attach, and a later element swap
            // reuses it.
            if (e.OldElement == null)
            {
                SetNativeControl(new ImageView(Context));
            }

            UpdateBitmap(e.OldElement);
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            if (e.PropertyName == IconView.SourceProperty.PropertyName)
            {
                UpdateBitmap();
            }

            if (e.PropertyName == IconView.ForegroundProperty.PropertyName)
            {
                UpdateBitmap();
            }
        }

        private void UpdateBitmap(IconView previous = null)
        {
            if (_isDisposed)
            {
                return;
            }

            if (!string.IsNullOrWhiteSpace(Element.Source))
            {
                // Looks up a drawable resource by its name. Null means there is no such resource,
                // and the current image is kept.
                var drawable = ResourceManager.GetDrawable(_context, Element.Source);

                if (drawable == null)
                {
                    return;
                }

                // Mutate gives this drawable its own state, so the color filter does not tint
                // other users of the same resource.
                var image = drawable.Mutate();
                var foreground = Element.Foreground;
                if (Element.Foreground != default)
                {
                    // The same color is used as multiplier and addend, so each channel becomes
                    // pixel times color over 255 plus color, clamped. A black pixel becomes
                    // exactly the foreground color, and lighter pixels go toward white.
                    image.SetColorFilter(new Android.Graphics.LightingColorFilter(Element.Foreground.ToAndroid(), Element.Foreground.ToAndroid()));
                    // The foreground's alpha, from 0 to 255, sets the opacity of the whole icon.
                    image.Alpha = Element.Foreground.ToAndroid().A;
                }

                Control.SetImageDrawable(image);

                ((IVisualElementController)Element).NativeSizeChanged();
            }
        }
    }
}
