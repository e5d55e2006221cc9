using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Backend;
using Braverix.MTicket.Shared.AppVersion;
using Braverix.MTicket.Shared.RequestReview;
using CommonServiceLocator;
using MobileTicket.Forms;
using MobileTicket.Forms.Configuration;
using MobileTicket.Forms.ExtensionMethods;
using MobileTicket.Forms.Services;
using MobileTicket.PhoneStandIn;
using Xamarin.Forms.Internals;
using Xunit;

namespace MobileTicket.Tests
{
    /// <summary>The review request after an activation (J20) and the app version check (J1).</summary>
    public class ReviewAndVersionTests
    {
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

            session.App.SendResume();
            Phone.Settle();
            var home = session.Screen.Render();
            if (!home.Contains("[I want to travel]"))
            {
                session.Do("tap TravelFilter");
            }

            var list = session.Do("tap I want to travel");
            session.Do(Regex.Match(list, @"^\s*(\d+)\) .*24 h pass", RegexOptions.Multiline).Groups[1].Value);
            Assert.Contains("Your ticket is validated", session.Do("Validate"));

            var review = session.Do("tap Close");
            Assert.Contains("[Maybe later]", review);
            session.Do("tap EmojiSad");
            session.Do("type The gate was slow");
            session.Do("tap Send");

            var sent = me.Reviews.Single();
            Assert.Equal(RequestReviewType.Negative, sent.Type);
            Assert.Contains("The gate was slow", sent.Comment);
            Assert.Contains("Insatisfait", sent.Comment);
            Assert.Empty(Phone.Overlays);
            var data = "MTICKET:CUSTOMER_DATA".GetDataAsync<SecureStorageKeys.CustomerData>().Result;
            Assert.False(data.RequestReview);
            Assert.NotNull(data.LastRequestReview);
        }

        [Fact]
        public void TheReviewIsAskedAgainOnlyAfterTheDelay()
        {
            using var session = new AppSession();
            var service = ServiceLocator.Current.GetInstance<IRequestReviewService>();
            var gap = ServiceLocator.Current.GetInstance<IProvideRequestReviewConfiguration>().RequestReviewModalTimeBetweenDisplay;
            var data = "MTICKET:CUSTOMER_DATA".GetDataAsync<SecureStorageKeys.CustomerData>().Result;
            Assert.True(data.RequestReview);

            bool AskedAfter(TimeSpan since)
            {
                data.LastRequestReview = DateTimeOffset.UtcNow - since;
                "MTICKET:CUSTOMER_DATA".SetDataAsync(data).Wait();
                return service.ShouldDisplayRequestReview().Result;
            }

            Assert.False(AskedAfter(gap - TimeSpan.FromMinutes(1)));
            Assert.True(AskedAfter(gap + TimeSpan.FromMinutes(1)));
            data.RequestReview = false;
            Assert.False(AskedAfter(gap + TimeSpan.FromMinutes(1)));
        }
    }
}
