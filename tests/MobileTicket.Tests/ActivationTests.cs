/*
 * Tests ticket activation end to end: each test starts an AppSession with its own backend and app,
 * seeds the server's Store, and drives the app through its text screen. Seeding happens under the
 * store's lock. The app then picks up the change through SendResume or Refresh, each followed by
 * Phone.Settle, before the screen is read. Assertions check both what the screen shows and the
 * store's own objects, such as activations, barcodes and remaining counts. They also read app
 * state through the service locator and the current modal page. The helpers at the end wrap the
 * screen commands that the tests repeat.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Braverix.MTicket.Shared.Account;
using Braverix.MTicket.Shared.Transport;
using CommonServiceLocator;
using MobileTicket.Forms.Configuration;
using MobileTicket.Forms.Content.ViewModels.ETickets;
using MobileTicket.Forms.Content.ViewModels.TravelTickets;
using MobileTicket.Forms.Infrastructure.Http;
using MobileTicket.Forms.Services;
using MobileTicket.Forms.Services.Transport;
using MobileTicket.PhoneStandIn;
using Plugin.LocalNotification;
using Xamarin.Forms;
using Xunit;

namespace MobileTicket.Tests
{
    /// <summary>
    /// Activating travel tickets. The contract is bought on the server's side (its
    /// Store) as a precondition; everything after that goes through the app.
    /// </summary>
    public class ActivationTests
    {
        /// <summary>
        /// Product ids given to Store.Product; FreeRide is only compared with the product id of an
        /// activation.
        /// </summary>
        private const int TenTrips = 2, DayPass = 3, OneTrip = 1, FreeRide = 10;

        [Fact]
        public void ActivatingABoughtContractShowsItsBarcodeOnTheETicket()
        {
            using var session = new AppSession();
            var me = session.Store.Customers.Values.Single();
            UserContractInformation contract;
            // Store changes are made under its lock, as the backend serving the app's requests
            // shares the same Store object.
            lock (session.Store)
            {
                // The contract allows two activations, one for the ride and one for the extra
                // passenger tapped in below.
                contract = session.Store.NewContract(me, session.Store.Product(DayPass), 2);
            }

            // The app learns of the purchase when it comes back to the foreground.
            session.App.SendResume();
            // Settle lets the reload started by the resume finish before the list is opened.
            Phone.Settle();

            var report = ActivateFromList(session, "24 h pass");
            Assert.Contains("Your ticket is validated", report);
            Assert.Contains("1 trip left", report);
            Assert.Contains("1 passenger", report);
            var activation = me.Activations.Single();
            Assert.Equal(contract.Id, activation.ContractId);
            // The contract's activation count drops from 2 to 1 once the ticket is validated.
            Assert.Equal(1, contract.RemainingActivationCount);

            // A day pass lasts long enough for both expiry notifications.
            var tray = NotificationCenter.Current.Notifications.Select(n => n.Schedule.NotifyTime.Value).ToList();
            // Sixty seconds of tolerance covers the gap between the server's expiry time and the
            // time the app scheduled; this notification sits ten minutes before expiry, the next
            // one at expiry.
            Assert.Contains(tray, t => Math.Abs((t - activation.ValidUntil.LocalDateTime.AddMinutes(-10)).TotalSeconds) < 60);
            Assert.Contains(tray, t => Math.Abs((t - activation.ValidUntil.LocalDateTime).TotalSeconds) < 60);

            // The barcode is kept so the test can show it is replaced when the passenger count
            // changes.
            var barcode = activation.Barcode;
            // Adding a passenger uses the contract's last activation, taking it from 1 to 0, and
            // the server issues a new barcode for two passengers.
            Assert.Contains("2 passengers", session.Do("tap Add a passenger"));
            Assert.Equal(2, activation.PassengerCount);
            Assert.Equal(0, contract.RemainingActivationCount);
            Assert.NotEqual(barcode, activation.Barcode);

            var home = CloseReport(session);
            var eticket = Show(session, Item(home, "Time left"));
            // The e-ticket page must show the barcode issued after the passenger change, not the
            // first one.
            Assert.Contains("=== ETicketPendingView ===", eticket);
            Assert.Contains($"barcode: DATA_MATRIX, {activation.Barcode.Length} characters", eticket);
            Assert.Equal(activation.Barcode, ShownTicket().Activation.Barcode);
            Assert.Equal(2, ShownTicket().Activation.PassengerCount);
            Show(session, "tap Close");

            // A ticket used up on the server since the list was loaded is refused, with no report.
            UserContractInformation usedUp;
            lock (session.Store)
            {
                usedUp = session.Store.NewContract(me, session.Store.Product(TenTrips), 1);
            }

            // The resume loads the new contract while it still has one activation left, so it is
            // listed; only afterwards is it drained on the server.
            session.App.SendResume();
            Phone.Settle();
            lock (session.Store)
            {
                usedUp.RemainingActivationCount = 0;
            }

            var refused = ActivateFromList(session, "10 trips");
            // The app's report shows the server's HTTP status.
            Assert.Contains("400 (Bad Request)", refused);
            Assert.DoesNotContain("Your ticket is validated", refused);
            // The only activation is still the day pass, so nothing was recorded for the drained
            // contract.
            Assert.Single(me.Activations);
            session.Do("Back");
        }

        [Fact]
        public void FreeRideIsActivatedOnlyInsideItsWindow()
        {
            using var session = new AppSession();
            var me = session.Store.Customers.Values.Single();
            // The profile's window opens tomorrow and closes in two days, so today the free ride
            // is not yet valid.
            var profile = new CustomerProfile { Type = CustomerProfileType.ResidentGratuiteTotale, StartDate = DateTimeOffset.UtcNow.AddDays(1), EndDate = DateTimeOffset.UtcNow.AddDays(2) };
            lock (session.Store)
            {
                me.Profiles.Add(profile);
                session.Store.NewContract(me, session.Store.Product(OneTrip), 1);
            }

            session.App.SendResume();
            Phone.Settle();

            // Before the window: the app says from when the ticket is valid and asks the server nothing.
            var list = OpenActivationList(session);
            session.Do(Item(list, "Resident free ride"));
            // The expected date is formatted in the phone's local time zone, as the app shows it.
            var from = string.Format("valid from {0:dd/MM/yyyy} at {0:HH:mm}.", TimeZoneInfo.ConvertTime(profile.StartDate.Value, TimeZoneInfo.Local));
            Assert.Contains("*** Resident free ride: This ticket cannot be validated yet. It is " + from, session.Do("Validate"));
            // A second tap must not reach the server either; the check below shows no activation
            // was made.
            session.Do("Validate");
            Assert.Empty(me.Activations);

            // Inside the window: the free product is activated, not a contract.
            lock (session.Store)
            {
                // Moving the start to an hour ago opens the window without leaving the page.
                profile.StartDate = DateTimeOffset.UtcNow.AddHours(-1);
            }

            // The refresh reloads the profiles, so the list checks the window again.
            Refresh();
            list = session.Screen.Render();
            session.Do(Item(list, "Resident free ride"));
            var report = session.Do("Validate");
            Assert.Contains("Your ticket is validated", report);
            Assert.DoesNotContain("(loading...)", report);
            Assert.Contains("Resident free ride", report);
            var activation = me.Activations.Single();
            Assert.Equal(FreeRide, activation.ProductId);
            // A contract id of 0 shows the activation was made for the product itself, with no
            // contract behind it.
            Assert.Equal(0, activation.ContractId);

            // A list built before the product configuration has loaded stays empty instead of failing.
            var beforeConfiguration = new ActivateTravelTicketViewModel(Locate<ITravelTicketService>(), new ProductConfigurationVersionProvider(Locate<IProvideHttpClient>()),
                Locate<IProvideContracts>(), Locate<ILoadingPageService>(), Locate<IProvideActivations>(), Locate<IParkingActivationsProvider>(), Locate<INotificationService>(),
                Locate<IProvideNotificationInformation>(), Locate<IProvideBikeRentalTicketActivations>(), Locate<INetworkService>(), Locate<ICustomerProfileService>());
            // Every other dependency comes from the running app, so the configuration provider is
            // the only new part; it has loaded nothing yet.
            Assert.Empty(beforeConfiguration.Contracts);
        }

        [Fact]
        public void AnExpiredBarcodeIsRenewedWhenTheTicketIsShownAndALiveOneIsKept()
        {
            using var session = new AppSession();
            var me = session.Store.Customers.Values.Single();
            lock (session.Store)
            {
                session.Store.NewContract(me, session.Store.Product(TenTrips), 1);
                // With a zero lifetime, the barcode issued at activation is already expired when
                // the ticket is next shown.
                session.Store.BarcodeLifetime = TimeSpan.Zero;
            }

            session.App.SendResume();
            Phone.Settle();
            ActivateFromList(session, "10 trips");
            var home = CloseReport(session);
            var activation = me.Activations.Single();
            var expired = activation.Barcode;
            // Barcodes issued from here on last thirty minutes, so the renewed one stays valid for
            // the rest of the test.
            session.Store.BarcodeLifetime = TimeSpan.FromMinutes(30);

            var eticket = Show(session, Item(home, "Time left"));
            var renewed = activation.Barcode;
            Assert.NotEqual(expired, renewed);
            Assert.Equal(renewed, ShownTicket().Activation.Barcode);
            Assert.False(ShownTicket().Activation.FailedRenew);
            Assert.Contains($"barcode: DATA_MATRIX, {renewed.Length} characters", eticket);
            // The renewed barcode also reaches the activations provider, not just the page.
            Assert.Equal(renewed, Locate<IProvideActivations>().Get().Single().Barcode);

            // The renewed barcode is still valid: showing the ticket again keeps it.
            Show(session, "tap Close");
            Show(session, Item(home, "Time left"));
            // The store's barcode is unchanged, so the server was not asked for a new one.
            Assert.Equal(renewed, activation.Barcode);
            Assert.Equal(renewed, ShownTicket().Activation.Barcode);
            Show(session, "tap Close");
        }

        [Fact]
        public void AnExpiredActivationStaysListedForHalfAnHourAfterItsEnd()
        {
            using var session = new AppSession();
            var me = session.Store.Customers.Values.Single();
            ProductActivationResult Ended(int minutesAgo)
            {
                // Each activation lasted sixty minutes and ended minutesAgo minutes ago.
                var activation = new ProductActivationResult
                {
                    ActivationId = session.Store.NextId(),
                    ProductId = OneTrip,
                    Name = "1 trip",
                    ActivatedAt = DateTimeOffset.UtcNow.AddMinutes(-60 - minutesAgo),
                    ValidUntil = DateTimeOffset.UtcNow.AddMinutes(-minutesAgo),
                    PassengerCount = 1
                };
                session.Store.NewBarcode(activation);
                me.Activations.Add(activation);
                return activation;
            }

            ProductActivationResult recent;
            lock (session.Store)
            {
                // Ended twenty minutes ago, this one is inside the half hour; the one ended forty
                // minutes ago is outside it.
                recent = Ended(20);
                Ended(40);
            }

            // The server still lists both; the app keeps the one ended 20 minutes ago, shown as expired.
            Refresh();
            Assert.Equal(new[] { recent.ActivationId }, Locate<IProvideActivations>().Get().Select(x => x.ActivationId));
            // Until is used because the home strip ticks every second and the phone never goes
            // quiet.
            var home = session.Until("show", "Expired");
            // Exactly one numbered list line carries Expired, the one ended twenty minutes ago.
            Assert.Single(Regex.Matches(home, @"^\s*\d+\) .*Expired", RegexOptions.Multiline));
        }

        [Fact]
        public void QuickAccessPicksTheFreeRideFirstThenTheMostUsedContractOfASingleProduct()
        {
            using var session = new AppSession();
            var me = session.Store.Customers.Values.Single();
            UserContractInformation mostUsed;
            lock (session.Store)
            {
                session.Store.NewContract(me, session.Store.Product(TenTrips), 1);
                // Both contracts are for the same product; only this one has its remaining count
                // changed, to 4.
                mostUsed = session.Store.NewContract(me, session.Store.Product(TenTrips), 1);
                mostUsed.RemainingActivationCount = 4;
            }

            var quickAccess = Locate<IQuickAccessTransportTicketProvider>();
            Refresh();
            // With a single product, quick access returns the contract whose count was changed.
            Assert.Equal(mostUsed.Id, quickAccess.GetQuickAccessContract().Id);

            // Contracts of two products: the rider chooses on the activation page.
            lock (session.Store)
            {
                session.Store.NewContract(me, session.Store.Product(OneTrip), 1);
            }

            Refresh();
            // Once a second product is owned, quick access offers no contract.
            Assert.Null(quickAccess.GetQuickAccessContract());

            lock (session.Store)
            {
                // This profile's window is open now, from an hour ago to tomorrow.
                me.Profiles.Add(new CustomerProfile { Type = CustomerProfileType.ResidentGratuiteTotale, StartDate = DateTimeOffset.UtcNow.AddHours(-1), EndDate = DateTimeOffset.UtcNow.AddDays(1) });
            }

            Refresh();
            var free = quickAccess.GetQuickAccessContract();
            // The free ride is offered as a contract with id -1 that carries the free product's
            // id.
            Assert.Equal(-1, free.Id);
            Assert.Equal(FreeRide, free.ProductId);

            // The home page's quick access button activates that choice.
            session.Do("tap TravelFilter");
            session.Do("tap Resident free ride");
            Assert.Contains("Your ticket is validated", session.Do("Validate"));
            Assert.Equal(FreeRide, me.Activations.Single().ProductId);
        }

        /// <summary>
        /// Resolves services from the running app's locator, so tests see the app's own instances.
        /// </summary>
        private static T Locate<T>() => ServiceLocator.Current.GetInstance<T>();

        /// <summary>The refresh of the activation page (pull to refresh): every provider, then the home strip.</summary>
        private static void Refresh()
        {
            Locate<ActivateTravelTicketViewModel>().RefreshContractListCommand.Execute(null);
            // Settle lets the reloads started by the command finish before the caller reads state.
            Phone.Settle();
        }

        /// <summary>The number of the first list item holding the text, as typed to pick it.</summary>
        private static string Item(string screen, string text)
        {
            // For a screen line such as "  2) 24 h pass" and the text "24 h pass", group 1
            // captures "2", the number a person types to choose it.
            var match = Regex.Match(screen, @"^\s*(\d+)\) .*" + Regex.Escape(text), RegexOptions.Multiline);
            // On failure, the message includes the whole screen so the missing item can be seen.
            Assert.True(match.Success, $"no item '{text}' in:\n{screen}");
            return match.Groups[1].Value;
        }

        private static string OpenActivationList(AppSession session)
        {
            var home = session.Screen.Render();
            // The filter is tapped only when the list button is not yet on screen, so a call made
            // from an open travel filter does not tap it again.
            if (!home.Contains("[I want to travel]"))
            {
                session.Do("tap TravelFilter");
            }

            return session.Do("tap I want to travel");
        }

        private static string ActivateFromList(AppSession session, string name)
        {
            // Opens the list, picks the item by its number, then validates; the report page's text
            // is returned.
            session.Do(Item(OpenActivationList(session), name));
            return session.Do("Validate");
        }

        /// <summary>Closes the report page (and the review request it may leave) back to the home page.</summary>
        private static string CloseReport(AppSession session)
        {
            var screen = session.Do("tap Close");
            // If a review request follows the report, it is dismissed so the caller always gets
            // the home page.
            return screen.Contains("[Maybe later]") ? session.Do("tap Maybe later") : screen;
        }

        /// <summary>
        /// A command on the e-ticket page, whose spinning logo never lets the phone go quiet; a
        /// test closes that page before it ends.
        /// </summary>
        private static string Show(AppSession session, string command)
        {
            session.Screen.Execute(command);
            // The bounded settle returns even though the animation keeps the main queue busy.
            Phone.Settle(200, 1500);
            return session.Screen.Render();
        }

        /// <summary>
        /// Reads the ticket from the top modal page's view model, whose first activated product is
        /// the one being shown.
        /// </summary>
        private static MobileTicket.Forms.Content.ViewModels.TravelTicketSynthesisViewModel ShownTicket() =>
            (MobileTicket.Forms.Content.ViewModels.TravelTicketSynthesisViewModel)((ETicketsPendingViewModel)Application.Current.MainPage.Navigation.ModalStack.Last().BindingContext).ProductsActivated.First();
    }
}
