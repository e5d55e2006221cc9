/*
 * Overrides the current activity window's brightness and later restores the value that was in
 * place before the first override.
 */
using Android.Views;

using MobileTicket.Forms.Services;

using Plugin.CurrentActivity;

namespace MobileTicket.Forms.Droid.Services
{
    public class AndroidBrightnessService : IBrightnessService
    {
        /// <summary>
        /// Holds the brightness from before the first SetBrightness since the last reset. It is
        /// null while nothing is overridden.
        /// </summary>
        private float? _memory;

        public void SetBrightness(float brightness)
        {
            Window window = CrossCurrentActivity.Current.Activity.Window;
            WindowManagerLayoutParams layoutParams = new WindowManagerLayoutParams();
            layoutParams.CopyFrom(window.Attributes);

            if (!_memory.HasValue)
            {
                _memory = layoutParams.ScreenBrightness;
            }

            layoutParams.ScreenBrightness = brightness;
            window.Attributes = layoutParams;
        }

        public void ResetBrightness()
        {
            if (_memory.HasValue)
            {
                // SetBrightness must run before clearing: while _memory is still set, it does not
                // overwrite the saved value.
                SetBrightness(_memory.Value);
                _memory = null;
            }
        }
    }
}
