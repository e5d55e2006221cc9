using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace MobileTicket.Forms.Behaviors
{
    /// <summary>
    /// Groups the ValidationBehaviors of a form; IsValid is true only while every field of the
    /// group passes its validators, so a save button can bind its IsEnabled to it.
    /// </summary>
    public class ValidationGroupBehavior : Behavior<View>
    {
        private readonly List<ValidationBehavior> _validationBehaviors = new List<ValidationBehavior>();

        public static readonly BindableProperty IsValidProperty =
            BindableProperty.Create(nameof(IsValid), typeof(bool), typeof(ValidationGroupBehavior), false);

        public bool IsValid
        {
            get => (bool)GetValue(IsValidProperty);
            private set => SetValue(IsValidProperty, value);
        }

        public void Add(ValidationBehavior validationBehavior)
        {
            _validationBehaviors.Add(validationBehavior);
            Refresh();
        }

        public void Remove(ValidationBehavior validationBehavior)
        {
            _validationBehaviors.Remove(validationBehavior);
            Refresh();
        }

        /// <summary>
        /// Checks every field again, for values set from code, and shows or removes their
        /// messages.
        /// </summary>
        public void Update()
        {
            foreach (var validationBehavior in _validationBehaviors)
            {
                validationBehavior.Validate();
            }

            Refresh();
        }

        /// <summary>
        /// Recomputes IsValid from the last result of each field, without checking them again.
        /// </summary>
        public void Refresh()
        {
            IsValid = _validationBehaviors.All(x => x.IsValid);
        }
    }
}
