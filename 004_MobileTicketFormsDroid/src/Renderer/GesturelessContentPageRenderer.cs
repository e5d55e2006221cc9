/*
 * Page renderer that, on each touch, tells its parent view not to intercept the gesture, so
 * touches stay with the page's own content.
 */
using Android.Content;
using Android.Runtime;
using Android.Views;

using Xamarin.Forms.Platform.Android;

namespace MobileTicket.Forms.Droid.Renderer
{
    internal class GesturelessContentPageRenderer : PageRenderer
    {
        public GesturelessContentPageRenderer(Context context) : base(context)
        {
        }

        public override bool DispatchTouchEvent(MotionEvent e)
        {
            // This repeats per event because Android clears the request when each new gesture
            // starts.
            Parent.RequestDisallowInterceptTouchEvent(true);
            return base.DispatchTouchEvent(e);
        }
    }
}
