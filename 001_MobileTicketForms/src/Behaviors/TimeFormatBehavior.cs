using System.Linq;
using Xamarin.Forms;

namespace MobileTicket.Forms.Behaviors
{
    /// <summary>
    /// Accepts only a number of at most two digits between MinValue and MaxValue in the entry,
    /// e.g. 0 to 23 for hours; any other input puts back the previous text.
    /// </summary>
    public class TimeFormatBehavior : Behavior<Entry>
    {
        public int MinValue { get; set; }

        public int MaxValue { get; set; }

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
            var text = e.NewTextValue;

            // An empty entry is allowed, so the field can be cleared before typing a new value.
            if (string.IsNullOrEmpty(text))
            {
                return;
            }

            if (text.Length > 2 || !text.All(char.IsDigit) || int.Parse(text) < MinValue || int.Parse(text) > MaxValue)
            {
                ((Entry)sender).Text = e.OldTextValue;
            }
        }
    }
}
