/*
 * Declares a ContentPage subclass whose body adds no members of its own.
 */
using Xamarin.Forms;

namespace MobileTicket.Forms.Content.Views
{
    public class GesturelessContentPage : ContentPage
    {
    }
}
