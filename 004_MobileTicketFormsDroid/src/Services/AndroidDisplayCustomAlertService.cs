/*
 * Shows a Forms ContentPage as a full-screen, transparent, undimmed Android dialog over the
 * current activity. Each dialog is pushed on a stack, and HideCustomAlert pops and dismisses the
 * most recent one, so alerts close in reverse order of showing.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Android.App;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Views;

using MobileTicket.Forms.ExtensionMethods.Pages;
using MobileTicket.Forms.Services;

using Plugin.CurrentActivity;

using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

using Color = Android.Graphics.Color;

namespace MobileTicket.Forms.Droid.Services
{
    public class AndroidDisplayCustomAlertService : IDisplayCustomAlertService
    {
        private readonly Stack<Tuple<Dialog, bool>> _dialogList = new Stack<Tuple<Dialog, bool>>();

        public void ShowCustomerAlert(ContentPage contentPage)
        {
            if (contentPage != null)
            {
                // Parenting the page to the main page and laying it out at the main page's size
                // gives it a size and context before its native view is built.
                contentPage.Parent = Xamarin.Forms.Application.Current.MainPage;
                contentPage.Layout(new Rectangle(0, 0, Xamarin.Forms.Application.Current.MainPage.Width, Xamarin.Forms.Application.Current.MainPage.Height));
                var renderer = contentPage.GetOrCreateRenderer();

                var dialog = new Dialog(CrossCurrentActivity.Current.Activity);
                dialog.RequestWindowFeature((int)WindowFeatures.NoTitle);
                dialog.SetCancelable(true);
                // The renderer's native view becomes the whole dialog content. The dialog is
                // cancelable, so the back button can close it.
                dialog.SetContentView(renderer.View);
                Window dialogWindow = dialog.Window;
                dialogWindow.SetLayout(WindowManagerLayoutParams.MatchParent, WindowManagerLayoutParams.MatchParent);
                dialogWindow.ClearFlags(WindowManagerFlags.DimBehind);
                dialogWindow.SetBackgroundDrawable(new ColorDrawable(Color.Transparent));
                // The dialog is pushed even when it is not shown below, so a later HideCustomAlert
                // still pops it.
                _dialogList.Push(new Tuple<Dialog, bool>(dialog, false));

                if (MainActivity.Current != null && !MainActivity.Current.IsFinishing)
                {
                    dialog.Show();
                }
            }
        }

        public void HideCustomAlert()
        {
            Dialog popup;
            // With no dialog on the stack, this does nothing.
            if (_dialogList.Any())
            {
                popup = _dialogList.Pop().Item1;
                popup.Dismiss();
            }
        }
    }
}
