using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using MobileTicket.Forms.Validators;
using Xamarin.Forms;

namespace MobileTicket.Forms.Behaviors
{
    /// <summary>
    /// Checks one property of the view it is attached to (PropertyName, e.g. "Text") with its
    /// validators each time that property changes; the first failing validator's message is shown
    /// by the error style, and the result counts towards the Group.
    /// </summary>
    public class ValidationBehavior : Behavior<View>
    {
        private View _view;

        public ValidationGroupBehavior Group { get; set; }

        public string PropertyName { get; set; }

        public IList<IValidator> Validators { get; } = new List<IValidator>();

        public IErrorStyle ErrorStyle { get; set; } = new BasicErrorStyle();

        public bool IsValid { get; private set; }

        protected override void OnAttachedTo(View bindable)
        {
            base.OnAttachedTo(bindable);
            _view = bindable;
            bindable.PropertyChanged += OnViewPropertyChanged;

            // The first check is silent: an untouched empty field counts as invalid for the group
            // but shows no message yet.
            var value = GetPropertyValue();
            IsValid = Validators.All(x => x.Check(value));
            Group?.Add(this);
        }

        protected override void OnDetachingFrom(View bindable)
        {
            bindable.PropertyChanged -= OnViewPropertyChanged;
            Group?.Remove(this);
            _view = null;
            base.OnDetachingFrom(bindable);
        }

        /// <summary>
        /// Checks the current value, then shows the first failing validator's message or removes
        /// the shown one.
        /// </summary>
        public bool Validate()
        {
            var value = GetPropertyValue();
            var failed = Validators.FirstOrDefault(x => !x.Check(value));
            IsValid = failed == null;

            if (IsValid)
            {
                ErrorStyle.RemoveError(_view);
            }
            else
            {
                ErrorStyle.ShowError(_view, failed.Message);
            }

            return IsValid;
        }

        private void OnViewPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == PropertyName)
            {
                Validate();
                Group?.Refresh();
            }
        }

        private string GetPropertyValue()
        {
            return _view.GetType().GetProperty(PropertyName)?.GetValue(_view)?.ToString();
        }
    }
}
