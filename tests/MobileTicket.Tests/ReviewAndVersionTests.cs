/*
 * Drives the app through an AppSession to check two features: the review prompt that follows a
 * ticket validation, and the alerts raised by the app version check. Every test opens its own
 * session and disposes it with using. The tests reach services through ServiceLocator, and they
 * read or write the customer record in secure storage under a single key to set or check the
 * review flags. Local helpers (AskedAfter, Choose, Check) each set up one case, run it, and return
 * what the assertions need.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Input;
using Backend;
using Braverix.MTicket.Shared.AppVersion;
using Braverix.MTicket.Shared.RequestReview;
using CommonServiceLocator;
using MobileTicket.Forms;
using MobileTicket.Forms.Configuration;
using MobileTicket.Forms.Content.ViewModels.RequestReview;
using MobileTicket.Forms.ExtensionMethods;
using MobileTicket.Forms.Services;
using MobileTicket.PhoneStandIn;
using Plugin.StoreReview;
using Xamarin.Forms.Internals;
using Xunit;
using static MobileTicket.Tests.AppSession;

namespace MobileTicket.Tests
{
    /// <summary>The review request after an activation and the app version check.</summary>
    public class ReviewAndVersionTests
    {
        /// <summary>
        /// Product id passed to Store.Product when the first test gives the customer a contract.
        /// </summary>
        private const int DayPass = 3;

        [Fact]
        public void LeavingAnActivationReportAsksForAReviewAndSendsANotSatisfiedComment()
        {
            using var session = new AppSession();
            var me = session.Store.Customers.Values.Single();
            lock (session.Store)
            {
                session.Store.NewContract(me, session.Store.Product(DayPass), 1);
            }

            // The resume is sent after the contract is added so the app picks it up, and the
            // screen is rendered only after Settle.
            session.App.SendResume();
            Phone.Settle();
            var home = session.Screen.Render();
            if (!home.Contains("[I want to travel]"))
            {
                session.Do("tap TravelFilter");
            }

            var list = session.Do("tap I want to travel");
            // Multiline lets ^ match at each rendered line, so a row such as "  2) ... 24 h pass"
            // yields "2", which is sent as the command that picks that row.
            session.Do(Regex.Match(list, @"^\s*(\d+)\) .*24 h pass", RegexOptions.Multiline).Groups[1].Value);
            Assert.Contains("Your ticket is validated", session.Do("Validate"));

            // Closing the validation report is what brings up the review prompt, so its "[Maybe
            // later]" button must be on screen.
            var review = session.Do("tap Close");
            Assert.Contains("[Maybe later]", review);
            session.Do("tap EmojiSad");
            session.Do("type The gate was slow");
            session.Do("tap Send");

            // Single() also asserts that exactly one review reached the server. The sad emoji maps
            // to Negative, and the comment carries both the typed text and the "Insatisfait"
            // marker.
            var sent = me.Reviews.Single();
            Assert.Equal(RequestReviewType.Negative, sent.Type);
            Assert.Contains("The gate was slow", sent.Comment);
            Assert.Contains("Insatisfait", sent.Comment);
            Assert.Empty(Phone.Overlays);
            // After a sent review the stored flag is off, so the app won't ask again, and the date
            // of the last request is stamped.
            var data = "MTICKET:CUSTOMER_DATA".GetDataAsync<SecureStorageKeys.CustomerData>().Result;
            Assert.False(data.RequestReview);
            Assert.NotNull(data.LastRequestReview);
        }

        [Fact]
        public void TheReviewIsAskedAgainOnlyAfterTheDelay()
        {
            using var session = new AppSession();
            var service = ServiceLocator.Current.GetInstance<IRequestReviewService>();
            // Minimum time that must pass after LastRequestReview before the prompt may show
            // again.
            var gap = ServiceLocator.Current.GetInstance<IProvideRequestReviewConfiguration>().RequestReviewModalTimeBetweenDisplay;
            var data = "MTICKET:CUSTOMER_DATA".GetDataAsync<SecureStorageKeys.CustomerData>().Result;
            Assert.True(data.RequestReview);

            // Backdates the last request by since and saves the record before asking, so the
            // service sees the new stamp.
            bool AskedAfter(TimeSpan since)
            {
                data.LastRequestReview = DateTimeOffset.UtcNow - since;
                "MTICKET:CUSTOMER_DATA".SetDataAsync(data).Wait();
                return service.ShouldDisplayRequestReview().Result;
            }

            // The one-minute margins keep both checks clear of the exact boundary. With
            // RequestReview off, the prompt stays hidden even after the delay.
            Assert.False(AskedAfter(gap - TimeSpan.FromMinutes(1)));
            Assert.True(AskedAfter(gap + TimeSpan.FromMinutes(1)));
            data.RequestReview = false;
            Assert.False(AskedAfter(gap + TimeSpan.FromMinutes(1)));
        }

        [Fact]
        public void EachReviewChoiceIsRecordedAsItShould()
        {
            using var session = new AppSession();
            var me = session.Store.Customers.Values.Single();
            // The cast exposes Requests, which counts store review requests. Later checks compare
            // against the count taken here.
            var store = (StoreReviewImplementation)CrossStoreReview.Current;
            var asked = store.Requests.Count;

            // Builds a fresh view model and settles before and after running the command, so the
            // page's own work and the command's work both finish before the stored record is read
            // back.
            SecureStorageKeys.CustomerData Choose(Func<RequestReviewViewModel, ICommand> choice)
            {
                var page = new RequestReviewViewModel();
                Phone.Settle();
                choice(page).Execute(null);
                Phone.Settle();
                return "MTICKET:CUSTOMER_DATA".GetDataAsync<SecureStorageKeys.CustomerData>().Result;
            }

            // Maybe later only stamps the date: nothing is sent and the app asks again after the delay.
            var data = Choose(x => x.MaybeLaterCommand);
            Assert.True(data.RequestReview);
            Assert.NotNull(data.LastRequestReview);
            Assert.Empty(me.Reviews);

            // Satisfied is told to the server and asks the store for a review.
            data = Choose(x => x.SatisfiedCommand);
            Assert.False(data.RequestReview);
            Assert.Equal(RequestReviewType.Positive, Assert.Single(me.Reviews).Type);
            // Only Satisfied triggers a store review request.
            Assert.Equal(asked + 1, store.Requests.Count);

            // Hide forever is told to the server.
            Assert.False(Choose(x => x.HideForeverCommand).RequestReview);
            Assert.Equal(RequestReviewType.HideForever, me.Reviews.Last().Type);
            // The count stays at asked + 1, so Hide forever does not open the store again.
            Assert.Equal(asked + 1, store.Requests.Count);
        }

        [Fact]
        public void EachUpdateLevelPromptsAsItShould()
        {
            using var session = new AppSession();
            var provider = ServiceLocator.Current.GetInstance<IProvideAppVersionUpdateStatus>();

            // Sets the server's answer, runs what starts the check, and gives the alert it raised.
            AlertArguments Check(ApplicationUpdatePriority priority, DateTimeOffset? deadline, string command)
            {
                // A single rule that targets versions below 1.0.1 with the given priority and
                // deadline.
                session.Store.Access.AppVersions = new List<VersionRule> { new VersionRule { Below = new Version(1, 0, 1), Priority = priority, Deadline = deadline } };
                // Clearing the notices means the market link checks only see links opened in this
                // round.
                Phone.Notices.Clear();
                // With no command, the check runs directly on the thread pool. Otherwise the
                // command triggers it, and check counts as already finished.
                var check = command == null ? Task.Run(() => provider.CheckForUpdates()) : Task.CompletedTask;
                if (command != null)
                {
                    session.Do(command);
                }

                // A direct check may end without any alert, as in the Optional case, so its
                // completion also ends the wait.
                RunUntil(() => Phone.Dialogs.OfType<AlertArguments>().Any() || (check.IsCompleted && command == null));

                Phone.Settle();
                // SingleOrDefault gives null when no alert was raised.
                return Phone.Dialogs.OfType<AlertArguments>().SingleOrDefault();
            }

            // Optional: nothing shown.
            Assert.Null(Check(ApplicationUpdatePriority.Optional, null, null));

            // Recommended, asked when the app comes back: declining keeps the app; accepting opens the store.
            var alert = Check(ApplicationUpdatePriority.Recommended, null, "resume");
            session.Do("tap " + alert.Cancel);
            Assert.DoesNotContain(Phone.Notices, n => n.StartsWith("link: market://"));
            alert = Check(ApplicationUpdatePriority.Recommended, null, null);
            session.Do("tap " + alert.Accept);
            Assert.Contains(Phone.Notices, n => n.StartsWith("link: market://"));

            // Mandatory by a date, asked when the network returns: warns with the calendar days left, and the app stays open.
            session.Do("network off");
            // The deadline is noon five calendar days ahead, so the message must contain 5.
            alert = Check(ApplicationUpdatePriority.Mandatory, DateTimeOffset.Now.Date.AddDays(5).AddHours(12), "network on");
            Assert.Contains("5", alert.Message);
            session.Do("tap " + alert.Cancel);
            Assert.False(Phone.Quit);

            // Mandatory now (a passed date): one button, then the store and the app closes.
            alert = Check(ApplicationUpdatePriority.Mandatory, DateTimeOffset.Now.AddDays(-1), null);
            Assert.Null(alert.Accept);
            Assert.Equal(("Update required", "A new version of the app is required. Please update it now."), (alert.Title, alert.Message));
            session.Do("tap " + alert.Cancel);
            Phone.Settle();
            Assert.Contains(Phone.Notices, n => n.StartsWith("link: market://"));
            Assert.True(Phone.Quit);
        }
    }
}
