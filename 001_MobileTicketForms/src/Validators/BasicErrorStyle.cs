/*
 * Shows a validation message as a red Label placed directly after the view inside its parent
 * StackLayout, and hides it again. The label is tied to the view by setting its StyleId to the
 * view's Id. This lets ShowError reuse an existing label instead of adding another, while
 * RemoveError only hides it, leaving it in place for the next ShowError. Views whose parent is not
 * a StackLayout are left untouched.
 */
using System;
using Xamarin.Forms;

namespace MobileTicket.Forms.Validators
{
    public class BasicErrorStyle : IErrorStyle
    {
        public void ShowError(View view, string message)
        {
            var parent = view.Parent as StackLayout;
            if (parent == null)
            {
                return;
            }

            var index = parent.Children.IndexOf(view);

            if (index + 1 < parent.Children.Count)
            {
                var next = parent.Children[index + 1];
                var id = view.Id.ToString();
                // Only the sibling right after the view is checked, so the label must stay in that
                // position to be found.
                if (next.StyleId == id)
                {
                    (next as Label).Text = message;
                    (next as Label).IsVisible = true;
                    return;
                }
            }

            parent.Children.Insert(index + 1, new Label()
            {
                Text = message,
                FontSize = 10,
                StyleId = view.Id.ToString(),
                TextColor = Color.Red,
            });
        }

        public void RemoveError(View view)
        {
            var parent = view.Parent as StackLayout;
            if (parent == null)
            {
                return;
            }
            var index = parent.Children.IndexOf(view);

            if (index + 1 < parent.Children.Count)
            {
                var next = parent.Children[index + 1];
                var id = view.Id.ToString();
                if (next.StyleId == id)
                {
                    next.IsVisible = false;
                }
            }
        }
    }
}
