/*
 * Returns a Forms element's Android renderer. If none exists, it creates one with the current
 * activity's context and attaches it to the element, so later calls reuse the same renderer.
 */
using Plugin.CurrentActivity;

using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace MobileTicket.Forms.Droid.Services
{
    internal static class PlatformExtension
    {
        public static IVisualElementRenderer GetOrCreateRenderer(this VisualElement bindable)
        {
            var renderer = Platform.GetRenderer(bindable);
            if (renderer == null)
            {
                renderer = Platform.CreateRendererWithContext(bindable, CrossCurrentActivity.Current.Activity);
                Platform.SetRenderer(bindable, renderer);
            }

            return renderer;
        }
    }
}
