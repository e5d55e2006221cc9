using System.Linq;
using Xamarin.Forms;

namespace MobileTicket.Forms.Behaviors
{
    /// <summary>
    /// Keeps a typed number plate to upper-case letters and digits, e.g. "ab-123 cd" becomes
    /// "AB123CD", the form the plate is stored in and LicensePlateConverter shows.
    /// </summary>
    public class SanitizeNumberPlateBehavior : Behavior<Entry>
    {
        protected override void OnAttachedTo(Entry bindable)
        {
            base.OnAttachedTo(bindable);
            bindable.TextChanged += OnEntryTextChanged;
        }

        protected override void OnDetachingFrom(Entry bindable)
        {
            bindable.TextChanged -= OnEntryTextChanged;
            base.OnDetachingFrom(bindable);
        }

        private void OnEntryTextChanged(object sender, TextChangedEventArgs e)
        {
            if (e.NewTextValue == null)
            {
                return;
            }

            var sanitized = new string(e.NewTextValue.Where(char.IsLetterOrDigit).ToArray()).ToUpperInvariant();

            // Setting the sanitized text raises TextChanged again, which then leaves it as it is.
            if (sanitized != e.NewTextValue)
            {
                ((Entry)sender).Text = sanitized;
            }
        }
    }
}
