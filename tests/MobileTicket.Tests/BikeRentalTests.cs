/*
 * Each test starts a fresh AppSession and drives the bike rental part of the app in two ways: by
 * text screen commands, or by calling the app's services from ServiceLocator through Run. The
 * tests change the backend Store directly under its lock, to set card acceptance, bike counts,
 * bikes in use and validity dates. Results are checked on the rendered screen and in the Store's
 * records. A card must be registered before Pay can charge it, and any ticket page must be closed
 * with CloseTicket before the session is disposed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Backend;
using Braverix.MTicket.Shared.Payment;
using CommonServiceLocator;
using MobileTicket.Forms.Content.ViewModels;
using MobileTicket.Forms.Content.ViewModels.BikeRental;
using MobileTicket.Forms.Content.ViewModels.ETickets;
using MobileTicket.Forms.Services;
using MobileTicket.PhoneStandIn;
using Newtonsoft.Json.Linq;
using Xunit;
using static MobileTicket.Tests.AppSession;

namespace MobileTicket.Tests
{
    public class BikeRentalTests
    {
        [Fact]
        public void BuyingARentalPassShowsTheTicketWithItsPin()
        {
            using var session = new AppSession();
            // The card is saved, but the Store still refuses payments until AcceptPayments is set,
            // so the first Pay below is refused.
            RegisterCard(session);

            // The filter turns the map's pins into bike stations, and "1" then opens the first
            // numbered item: the Comédie station.
            Assert.Contains("pin: Comédie", session.Do("tap BikeRentalFilter"));
            var station = session.Do("1");
            Assert.Contains("7 bikes", station);
            Assert.Contains("5 free docks", station);
            // A line holding only a whole number of minutes: the walking time to the station.
            Assert.Matches(@"\n  \d+ min\n", station);
            session.Do("tap NavigationArrow");
            // Xamarin.Essentials.Map.Opened records each navigation request, so its last entry is
            // the one the arrow just made.
            Assert.Equal("map 43.6084,3.8795 Walking", Xamarin.Essentials.Map.Opened.Last());

            var order = session.Do("tap BikeTicketButtonOpen");
            Assert.Contains("5.00 € will be held on your card as a deposit.", order);
            Assert.Contains("1.00 € per hour", order);
            Assert.Contains("*** Order: Your card was refused by your bank.", session.Do("tap Pay"));
            session.Do("OK");
            // The refused payment leaves the customer with no bike ticket.
            Assert.Null(Me(session).BikeTicket);

            session.Store.AcceptPayments = true;
            session.Do("tap BikeTicketButtonOpen");
            var ticket = session.Do("tap Pay");
            var bought = Me(session).BikeTicket;
            Assert.Contains("=== ETicketSynthesisView ===", ticket);
            // The rental code shown is the ticket's UserId, and the PIN is shown under it.
            Assert.Contains("Rental code\n  " + bought.UserId + "\n", ticket);
            Assert.Contains("PIN\n  " + bought.Pin + "\n", ticket);
            // Exactly one transaction means the refused attempt recorded none.
            Assert.Single(Me(session).Transactions);
            CloseTicket(session);
        }

        [Fact]
        public void StationsAreFetchedAgainOnlyAfterFiveMinutes()
        {
            using var session = new AppSession();
            var service = ServiceLocator.Current.GetInstance<IBikeRentalService>();
            // Asks the service on a worker thread while Run keeps the phone's main thread pumping;
            // Single fails if no station or more than one station is named Comédie.
            int BikesAtComedie() => Run(() => service.GetBikeStations(CancellationToken.None)).Single(x => x.Name == "Comédie").AvailableBikes;

            Assert.Equal(7, BikesAtComedie());
            // The server answers on its own threads, so Store changes are made under its lock.
            lock (session.Store)
            {
                session.Store.BikeStations.Single(x => x.Id == "V01").AvailableBikes = 2;
            }

            // Still 7 although the Store now holds 2: the service answers from what it fetched
            // before.
            Assert.Equal(7, BikesAtComedie());
            // The private lastSyncDate is moved back to age the cache. At 4 minutes the old count
            // stays; at 6 minutes the stations are fetched again. So the refetch threshold lies
            // between 4 and 6 minutes.
            var lastSync = typeof(BikeRentalService).GetField("lastSyncDate", BindingFlags.NonPublic | BindingFlags.Instance);
            lastSync.SetValue(service, DateTime.Now.AddMinutes(-4));
            Assert.Equal(7, BikesAtComedie());
            lastSync.SetValue(service, DateTime.Now.AddMinutes(-6));
            Assert.Equal(2, BikesAtComedie());
        }

        [Fact]
        public void ASecondPassWhileOneIsPendingIsRefused()
        {
            using var session = new AppSession();
            var service = ServiceLocator.Current.GetInstance<IBikeRentalService>();
            var payment = ServiceLocator.Current.GetInstance<IPaymentService>();
            RegisterCard(session);
            session.Store.AcceptPayments = true;
            session.Do("tap BikeRentalFilter");
            // No pass exists yet, so nothing is pending.
            Assert.False(Run(() => service.IsTicketPending(CancellationToken.None)));

            // The first pass is bought while the home page still offers to buy one.
            var cardId = Run(() => payment.GetCreditCardsAsync(CancellationToken.None)).Single().Id;
            // Run needs a Task<T>, so the lambda returns a dummy true.
            Run(async () =>
            {
                await payment.CreateTransactionAsync(new BikeRentalTransactionRequest { CreditCardId = cardId }, CancellationToken.None);
                return true;
            });
            // The pass bought through the payment service now counts as pending.
            Assert.True(Run(() => service.IsTicketPending(CancellationToken.None)));
            var first = Me(session).BikeTicket;

            // The home page still shows its buy button, because it was drawn before the pass
            // existed.
            session.Do("tap Buy a bike ticket");
            var refused = session.Do("tap Pay");
            Assert.Contains("*** Order: You already have a bike rental in progress.", refused);
            Assert.Contains("=== HomePageMapView ===", session.Do("OK"));
            // Assert.Same shows the refused order kept the first ticket object rather than
            // replacing it. The single transaction shows it added no charge.
            Assert.Same(first, Me(session).BikeTicket);
            Assert.Single(Me(session).Transactions);
        }

        [Fact]
        public void TheTicketShowsBikesInUseTheirEstimateAndTheEndOfTheRental()
        {
            using var session = new AppSession();
            RegisterCard(session);
            session.Store.AcceptPayments = true;
            session.Do("tap BikeRentalFilter");
            session.Do("tap BikeTicketButtonOpen");
            session.Do("tap Pay");
            CloseTicket(session);

            // A bike is unlocked at a station with the ticket's code and PIN, three and a half hours ago.
            var ticket = Me(session).BikeTicket;
            // Unlocks a bike through the kiosk endpoint with the ticket's UserId and Pin.
            // EnsureSuccessStatusCode throws on a non-success answer, and Run rethrows that error,
            // so the test fails there.
            Run(async () =>
            {
                using var http = new HttpClient();
                var taken = await http.PostAsync(session.Server.Urls.First() + "/kiosk/bike-stations/V01/take",
                    new StringContent(new JObject { ["UserId"] = ticket.UserId, ["Pin"] = ticket.Pin }.ToString(), System.Text.Encoding.UTF8, "application/json"));
                return taken.EnsureSuccessStatusCode();
            });
            lock (session.Store)
            {
                // Backdates the unlock by three and a half hours; the screen must then show 2.00 €
                // as its estimate.
                Me(session).Bikes.Single().StartDate = DateTimeOffset.UtcNow.AddHours(-3.5);
            }

            // Opens the rental code item and waits until its estimate appears.
            var shown = Pick(session, "Show my rental code", "Estimated amount");
            Assert.Contains("Bikes in use\n  1\n", shown);
            Assert.Contains("Estimated amount\n  2.00 €\n", shown);
            Assert.Contains(ticket.Pin, shown);
            CloseTicket(session);

            // The bike is back and the pass has run out: the rental is over.
            lock (session.Store)
            {
                // No bike in use, and a validity that ended a minute ago: the ticket page must
                // treat the rental as over.
                Me(session).Bikes.Clear();
                ticket.EndValidityDate = DateTimeOffset.UtcNow.AddMinutes(-1);
            }

            var ended = Pick(session, "Show my rental code", "Estimated amount");
            CloseTicket(session);
            Assert.Contains("Estimated amount\n  0.00 €\n", ended);
            Assert.Contains("[Buy a bike ticket]", ended);
            // Once the rental is over the PIN is no longer shown, and the page offers a new pass
            // instead.
            Assert.DoesNotContain(ticket.Pin, ended);
        }

        /// <summary>
        /// Single throws unless the Store holds exactly one customer, which is the case in a fresh
        /// session.
        /// </summary>
        private static Customer Me(AppSession session)
        {
            lock (session.Store)
            {
                return session.Store.Customers.Values.Single();
            }
        }

        /// <summary>
        /// Closes the ticket page and the review request that may follow it. The page's tickets tick
        /// every second until their Clean, which nothing in the app calls: stopped here so that the
        /// next session's phone can go quiet.
        /// </summary>
        private static void CloseTicket(AppSession session)
        {
            // The top page is either the pending tickets list or a single ticket page. The
            // fallback list holds that one view model, or null when the cast fails; `?.Clean()`
            // skips null and any ticket that is not a bike rental.
            var shown = Phone.TopPages().Last().BindingContext;
            foreach (var ticket in (shown as ETicketsPendingViewModel)?.ProductsActivated ?? new List<ETicketSynthesisBaseViewModel> { shown as ETicketSynthesisBaseViewModel })
            {
                (ticket as BikeRentalTicketSynthesisViewModel)?.Clean();
            }

            // Going back may land on a review request instead of the previous page, which takes a
            // second back.
            if (session.Do("back").Contains("=== RequestReviewView ==="))
            {
                session.Do("back");
            }
        }

        /// <summary>
        /// Picks the numbered item whose text holds the given text and waits for the shown text: the
        /// ticket page's spinning logo never lets the phone go quiet, so a test closes it before it ends.
        /// </summary>
        private static string Pick(AppSession session, string item, string shown)
        {
            // Finds the item number on the current screen: for "3) Show my rental code" the
            // command sent is "3". Until then waits for the expected text, because the spinning
            // logo keeps Do from settling.
            return session.Until(Regex.Match(session.Screen.Render(), @"(\d+)\) [^\n]*" + Regex.Escape(item)).Groups[1].Value, shown);
        }

        /// <summary>A card saved as the card form saves it: a token from the card processor, then the app's PaymentService.</summary>
        private static void RegisterCard(AppSession session)
        {
            // Runs on a worker thread so the phone's main thread keeps pumping while the HTTP call
            // and the service await.
            Run(async () =>
            {
                using var http = new HttpClient();
                // The expiry year is two years ahead, so the card is never expired when the test
                // runs.
                var answer = await http.PostAsync(session.Server.Urls.First() + "/api/credit-cards/token", new FormUrlEncodedContent(new Dictionary<string, string>
                {
                    ["number"] = "4242424242424242",
                    ["exp_month"] = "12",
                    ["exp_year"] = (DateTime.UtcNow.Year + 2).ToString(),
                    ["cvc"] = "123",
                    ["name"] = "Ann Test"
                }));
                // The token id from the JSON answer is what RegisterCardFromTokenAsync takes to
                // save the card for the customer.
                var token = (string)JObject.Parse(await answer.Content.ReadAsStringAsync())["id"];
                await ServiceLocator.Current.GetInstance<IPaymentService>().RegisterCardFromTokenAsync(token, "Ann Test");
                return token;
            });
        }
    }
}
