using Xamarin.Forms;

namespace MobileTicket.Forms.Validators
{
    /// <summary>
    /// Shows or hides the error message of a validated view.
    /// </summary>
    public interface IErrorStyle
    {
        void ShowError(View view, string message);

        void RemoveError(View view);
    }
}
