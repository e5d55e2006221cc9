/*
 * Shows error alerts on the app's main page while suppressing repeats. An alert with the same
 * sender and message as one shown in the last five seconds is skipped. Alerts that are shown go
 * into a queue that serves as the history for that check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MobileTicket.Forms.Localisation;
using Xamarin.Forms;

namespace MobileTicket.Forms.Services
{
    public class ErrorModalService : IErrorModalService
    {
        private readonly Queue<ErrorModal> _lastModals = new Queue<ErrorModal>();
        private TimeSpan DisplayAgainTimeOut = TimeSpan.FromSeconds(5);

        public void DisplayError(string message, object sender = null)
        {
            var errorModal = new ErrorModal(sender, message);
            var now = DateTimeOffset.UtcNow;

            // Check error modal duplicate
            if (_lastModals.Any(x => x.Sender == errorModal.Sender && x.Message == errorModal.Message && now - x.DisplayedDate < DisplayAgainTimeOut) == false)
            { 
                errorModal.Display();
                AddDToModalHistoryList(errorModal);
            }
        }

        private void AddDToModalHistoryList(ErrorModal errorModal)
        {
            _lastModals.Enqueue(errorModal);

            var count = _lastModals.Count(x => DateTimeOffset.Now - x.DisplayedDate < DisplayAgainTimeOut);
            for (var i = 0; i < count - 1; i++)
            {
                _lastModals.Dequeue();
            }
        }

        private class ErrorModal
        {
            public object Sender { get; }
            public string Message { get; }
            public DateTimeOffset DisplayedDate { get; set; }

            public ErrorModal(object sender, string message)
            {
                Sender = sender;
                Message = message;
            }

            /// <summary>
            /// DisplayedDate is stamped before the alert is posted to the main thread. The
            /// DisplayAlert task is not awaited, so the caller returns before the user dismisses
            /// the alert.
            /// </summary>
            public void Display()
            {
                DisplayedDate = DateTimeOffset.UtcNow;

                // Modal Display task
                Device.BeginInvokeOnMainThread(() => Application.Current.MainPage.DisplayAlert(Translations.GLOBAL_ERRORMODAL_TITLE, Message, Translations.GLOBAL_ERRORMODAL_RETURN));
            }
        }
    }
}
