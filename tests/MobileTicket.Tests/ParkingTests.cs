/*
 * Exercises parking: registering a vehicle, paying for an hourly ticket, and free parking for
 * badge holders. It also covers pricing and limiting the chosen end, extension, passes, and the
 * ticket strip's countdown and removal. Some facts drive the screens through session commands,
 * while others call view models and services from the service locator directly; the results are
 * checked in session.Store, whose customer, zones, prices and AcceptPayments flag act as the
 * backend. WithCard and AddVehicle seed the store, FirstOffer fetches a meter's first hourly
 * offer, and Checkout and SetEnd choose an end and confirm it, on the view model or by typing on
 * screen.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Backend;
using Braverix.MTicket.Shared.Parking;
using Braverix.MTicket.Shared.Payment;
using Braverix.MTicket.Shared.Vehicle;
using CommonServiceLocator;
using MobileTicket.Forms.Content.Models;
using MobileTicket.Forms.Content.ViewModels;
using MobileTicket.Forms.Content.ViewModels.ParkingTickets;
using MobileTicket.Forms.Messages;
using MobileTicket.Forms.Services;
using MobileTicket.PhoneStandIn;
using Plugin.LocalNotification;
using Xamarin.Forms;
using Xunit;
using static MobileTicket.Tests.AppSession;

namespace MobileTicket.Tests
{
    public class ParkingTests
    {
        /// <summary>
        /// The red meter lies in the Rouge zone and the green meter in the Vert zone; the facts
        /// read those zones' prices and limits from session.Store.
        /// </summary>
        private const string RedMeter = "urn:meter:101", GreenMeter = "urn:meter:201";

        [Fact]
        public void RegisteredVehicleGetsAPaidHourlyTicket()
        {
            using var session = new AppSession();
            var me = WithCard(session);

            session.Do("tap MenuBtn");
            session.Do("tap My vehicles");
            session.Do("tap Add a vehicle");
            // Typed in lower case with dashes; the store keeps AB123CD and the list shows
            // AB-123-CD.
            session.Do("type Number plate ab-123-cd");
            session.Do("type Vehicle name Clio");
            Assert.Contains("1) Clio · AB-123-CD", session.Until("tap Save the vehicle", "Clio · AB-123-CD"));
            Assert.Equal("AB123CD", Assert.Single(me.Vehicles).LicensePlate);

            session.Do("back");
            session.Until("tap StreetParkingFilter", "meter 101");
            session.Do("1");
            session.Until("tap Pay for parking", "1) Clio · AB-123-CD");
            Assert.Contains("AB-123-CD", session.Until("1", "=== Parking duration ==="));
            // An end 61 minutes ahead, cut to the whole minute because the screen takes only hour
            // and minute.
            var end = Minute(DateTimeOffset.Now.AddMinutes(61));
            SetEnd(session, end);
            // The store does not accept payments yet, so paying shows an order message and no
            // ticket is created.
            Assert.Contains("*** Order:", session.Until("tap Pay", "*** Order:"));
            session.Until("OK", "=== Parking duration ===");
            Assert.Empty(me.ParkingTickets);

            session.Store.AcceptPayments = true;
            // Once payments are accepted, confirming again reaches the checkout, which shows the
            // card ending 4242 that WithCard added.
            var checkout = session.Until("tap Confirm", "4242");
            Assert.Contains("Payment confirmed", session.Until("tap Pay", "Payment confirmed"));
            var ticket = Assert.Single(me.ParkingTickets);
            Assert.Equal(("AB123CD", RedMeter, true), (ticket.LicensePlate, ticket.AssetUri, ticket.CanExtend));
            // The ticket ends at the chosen minute or up to ten seconds after it.
            Assert.InRange((ticket.EndValidity - end).TotalSeconds, 0, 10);
            var paid = Assert.Single(Assert.Single(me.Transactions).Operations).Amount;
            // The checkout showed the charged amount with two decimals and a euro sign, in the
            // invariant culture.
            Assert.Contains(string.Format(CultureInfo.InvariantCulture, "{0:F2} €", paid), checkout);
            // The notification list is read under its own lock. One notification is due at the end
            // and one ten minutes before it, each matched within five seconds in local time.
            lock (NotificationCenter.Current.Notifications)
            {
                Assert.Contains(NotificationCenter.Current.Notifications, n => Math.Abs((n.Schedule.NotifyTime.Value - end.LocalDateTime).TotalSeconds) < 5);
                Assert.Contains(NotificationCenter.Current.Notifications, n => Math.Abs((n.Schedule.NotifyTime.Value - end.LocalDateTime.AddMinutes(-10)).TotalSeconds) < 5);
            }

            // Leaving the confirmation may first ask for a review.
            var home = session.Until("tap Close", "Time left: ", "Maybe later");
            // The review prompt may or may not appear; both paths must end on the home screen
            // showing the time left.
            Assert.Contains("Time left: ", home.Contains("Maybe later") ? session.Until("tap Maybe later", "Time left: ") : home);
        }

        [Fact]
        public void PmrVehicleIsToldItParksFreeWhereItsBadgeContractHolds()
        {
            using var session = new AppSession();
            var pmr = AddVehicle(session, "XY987ZZ", true);
            var plain = AddVehicle(session, "AB123CD", false);
            var vehicles = ServiceLocator.Current.GetInstance<VehicleListViewModel>();
            vehicles.AssetUri = RedMeter;

            // Pay waits on the free-parking dialog, so it is started without waiting and finishes
            // only after Back dismisses the dialog; no duration screen follows.
            var pay = vehicles.Pay(pmr);
            RunUntil(() => Phone.Dialogs.Any());
            Assert.Contains("*** Free parking:", session.Screen.Render());
            session.Do("Back");
            WaitAndSettle(pay);
            Assert.DoesNotContain("Parking duration", session.Screen.Render());

            // The same meter with a vehicle that has no badge goes on to the duration screen.
            WaitAndSettle(vehicles.Pay(plain));
            Assert.Contains("=== Parking duration ===", session.Screen.Render());
            session.Do("back");

            // Where the zone gives no free parking to badge holders, the offers show as for any vehicle.
            session.Store.Parking.Zones.Single(x => x.AreaType == "Rouge").PmrFree = false;
            WaitAndSettle(vehicles.Pay(pmr));
            Assert.Contains("=== Parking duration ===", session.Screen.Render());
        }

        [Fact]
        public void HourlyOfferIsPricedForTheChosenEnd()
        {
            using var session = new AppSession();
            WithCard(session);
            var red = session.Store.Parking.Zones.Single(x => x.AreaType == "Rouge");
            var green = session.Store.Parking.Zones.Single(x => x.AreaType == "Vert");
            var offer = FirstOffer(session, RedMeter);

            foreach (var minutes in new[] { 30, 90 })
            {
                // For 30 and 90 minutes, the checkout keeps the chosen end, charges the zone's
                // price for those minutes with no free minutes, and shows neither duration
                // message.
                var end = Minute(offer.StartParkingDate.AddMinutes(minutes));
                var checkout = Checkout(offer, end, out _);
                Assert.Equal(end, checkout.ParkingOffer.EndParkingDate, TimeSpan.FromMilliseconds(1));
                Assert.InRange((checkout.ParkingOfferDuration - (end - offer.StartParkingDate)).Duration().TotalMilliseconds, 0, 1);
                Assert.Equal((decimal)red.Price((end - offer.StartParkingDate).TotalMinutes, 0), checkout.TotalAmount);
                Assert.False(checkout.DisplayMaximalDurationErrorMessage || checkout.DisplayMinimalDurationErrorMessage);
            }

            // Past the zone's longest stay the end is brought back to it, and checkout says so.
            var clamped = Checkout(offer, Minute(offer.StartParkingDate.AddMinutes(red.MaxMinutes + 30)), out _);
            Assert.Equal(offer.MaxParkingDate, clamped.ParkingOffer.EndParkingDate, TimeSpan.FromMilliseconds(1));
            Assert.Equal((decimal)red.Price(red.MaxMinutes, 0), clamped.TotalAmount);
            Assert.True(clamped.DisplayMaximalDurationErrorMessage);

            // The free minutes of a zone are not charged.
            var free = FirstOffer(session, GreenMeter);
            var greenEnd = Minute(free.StartParkingDate.AddMinutes(75));
            // The Vert zone has free minutes: the hourly screen reports them, and the expected
            // price is the zone's price for 75 minutes with its FreeMinutes.
            var greenCheckout = Checkout(free, greenEnd, out var setter);
            Assert.True(setter.HasFreeTime);
            Assert.Equal((decimal)green.Price((greenEnd - free.StartParkingDate).TotalMinutes, green.FreeMinutes), greenCheckout.TotalAmount);
        }

        [Fact]
        public void StayUnderTheMinimalAmountBecomesTheMinimalOffer()
        {
            using var session = new AppSession();
            WithCard(session);
            var red = session.Store.Parking.Zones.Single(x => x.AreaType == "Rouge");
            var offer = FirstOffer(session, RedMeter);
            // The price of the zone's shortest stay, with no free minutes.
            var minimal = (decimal)red.Price(red.MinMinutes, 0);

            // An end five minutes after the start and one half an hour before it are both too
            // short. The checkout raises the duration to MinMinutes, charges the minimal price and
            // shows the minimal duration message.
            foreach (var end in new[] { offer.StartParkingDate.AddMinutes(5), offer.StartParkingDate.AddMinutes(-30) })
            {
                var checkout = Checkout(offer, Minute(end), out _);
                Assert.True(checkout.DisplayMinimalDurationErrorMessage);
                Assert.Equal(TimeSpan.FromMinutes(red.MinMinutes), checkout.ParkingOfferDuration);
                Assert.Equal(minimal, checkout.TotalAmount);
            }

            // One minute over MinMinutes passes without the message and costs at least the minimal
            // price.
            var justEnough = Checkout(offer, Minute(offer.StartParkingDate.AddMinutes(red.MinMinutes + 1)), out _);
            Assert.False(justEnough.DisplayMinimalDurationErrorMessage);
            Assert.True(justEnough.TotalAmount >= minimal);
        }

        [Fact]
        public void ExtensionLengthensTheRunningTicket()
        {
            using var session = new AppSession();
            var me = WithCard(session);
            session.Store.AcceptPayments = true;
            // The ticket started ten minutes ago and ends in twenty, so home shows its time left
            // under an hour, as 00 followed by the minutes.
            var start = DateTimeOffset.UtcNow.AddMinutes(-10);
            var oldEnd = start.AddMinutes(30);
            me.ParkingTickets.Add(new ParkingTicket { AssetUri = RedMeter, LicensePlate = "AB123CD", VehicleName = "Clio", TariffArea = "Rouge", CanExtend = true, StartValidity = start, EndValidity = oldEnd });
            WaitAndSettle(ServiceLocator.Current.GetInstance<ICustomerVehicleService>().RegisterVehicleAsync(new RegisterVehicleRequest { NumberPlate = "AB123CD", Name = "Clio" }, CancellationToken.None));

            var home = session.Until("show", "Time left: 00:");
            // Takes the item number before the ')' on the home line with the ticket, so it can be
            // selected.
            var item = home.Split('\n').Single(x => x.Contains("Time left: 00:")).Trim().Split(')')[0];
            session.Until(item, "[Extend]");
            // The extension starts at the ticket's old end.
            Assert.Contains("Starts at " + oldEnd.ToLocalTime().ToString("HH:mm"), session.Until("tap Extend", "=== Parking duration ==="));
            var end = Minute(oldEnd.AddMinutes(25));
            // The new end is 25 minutes after the old end, and the checkout shows that end's hour
            // and minute.
            Assert.Contains(end.ToLocalTime().ToString("HH:mm"), SetEnd(session, end));
            Assert.Contains("Payment confirmed", session.Until("tap Pay", "Payment confirmed"));

            var ticket = Assert.Single(me.ParkingTickets);
            // There is still one ticket, with its first start and the new end. The single payment
            // is the zone's price for the 25 added minutes alone.
            Assert.Equal(start, ticket.StartValidity);
            Assert.Equal(end, ticket.EndValidity, TimeSpan.FromMilliseconds(1));
            var zone = session.Store.Parking.Zones.Single(x => x.AreaType == "Rouge");
            Assert.Equal((decimal)zone.Price((end - oldEnd).TotalMinutes, 0), Assert.Single(Assert.Single(me.Transactions).Operations).Amount);
        }

        [Fact]
        public void PassIsBoughtFromTheMetersPassesForItsOwnLength()
        {
            using var session = new AppSession();
            var me = WithCard(session);
            session.Store.AcceptPayments = true;
            // Registered through the app so the pay screen lists the vehicle.
            WaitAndSettle(ServiceLocator.Current.GetInstance<ICustomerVehicleService>().RegisterVehicleAsync(new RegisterVehicleRequest { NumberPlate = "AB123CD", Name = "Clio" }, CancellationToken.None));

            session.Until("tap StreetParkingFilter", "meter 101");
            // Typing 201 selects the green meter, whose offers include passes.
            session.Until("type StreetParkingSearchBar 201", "meter 201 (selected)");
            session.Until("tap Pay for parking", "Clio · AB-123-CD");
            // Choosing 1 picks the vehicle, 2 the passes and 1 the day pass priced 8.00 €, which
            // leads to the checkout.
            Assert.Contains("2) Passes", session.Until("1", "Passes"));
            Assert.Contains("1) Day pass · 8.00 €", session.Until("2", "Day pass"));
            session.Until("1", "4242");
            Assert.Contains("Payment confirmed", session.Until("tap Pay", "Payment confirmed"));

            // A pass lasts its own day, past the zone's longest hourly stay, and is not extended.
            var ticket = Assert.Single(me.ParkingTickets);
            // The pass lasts exactly one day and cannot be extended.
            Assert.Equal((GreenMeter, false, TimeSpan.FromDays(1)), (ticket.AssetUri, ticket.CanExtend, ticket.EndValidity - ticket.StartValidity));
            Assert.Equal(8.00m, Assert.Single(Assert.Single(me.Transactions).Operations).Amount);
        }

        [Fact]
        public void TicketShowsItsTimeLeftThenExpiredThenLeaves()
        {
            using var session = new AppSession();
            var now = DateTimeOffset.UtcNow;
            var tickets = ServiceLocator.Current.GetInstance<IParkingActivationsProvider>();
            // One ticket ends in two seconds and the other in 75 minutes; the message makes the
            // strip reload.
            tickets.AddParkingTicket(new ParkingTicketModel { AssetUri = RedMeter, VehicleLicensePlate = "AB123CD", ParkingZone = "Rouge", StartValidity = now.AddHours(-1), EndValidity = now.AddSeconds(2) });
            tickets.AddParkingTicket(new ParkingTicketModel { AssetUri = RedMeter, VehicleLicensePlate = "XY987ZZ", ParkingZone = "Rouge", StartValidity = now, EndValidity = now.AddMinutes(75) });
            MessagingCenter.Send(Application.Current, AppMessage.ParkingTicketCreated);

            // The 75 minutes, less the seconds already gone, show as 01:14, while the short ticket
            // shows 00:00 and then Expired.
            var strip = session.Until("show", "Time left: 01:14");
            Assert.Contains("Time left: 01:14", strip);
            Assert.Contains("Time left: 00:00", strip);
            RunUntil(() => (strip = session.Screen.Render()).Contains(") Expired"));
            Assert.Contains(") Expired", strip);
            Assert.Contains("Time left: 01:14", strip);

            // A ticket leaves the strip 30 minutes after its end, not before.
            var left = new bool[2];
            // Both tickets are expired, ended 29 and 31 minutes ago, but only the older one calls
            // ExpirationOccured; both models are disposed at the end of the fact.
            using var recent = new ParkingProductActivatedModel(new ParkingTicketModel { StartValidity = now.AddHours(-1), EndValidity = now.AddMinutes(-29) }) { ExpirationOccured = () => left[0] = true };
            using var old = new ParkingProductActivatedModel(new ParkingTicketModel { StartValidity = now.AddHours(-1), EndValidity = now.AddMinutes(-31) }) { ExpirationOccured = () => left[1] = true };
            RunUntil(() => recent.IsExpired && old.IsExpired);
            Assert.Equal(new[] { false, true }, left);
            // The synthesis view model reads the activation's expiry: IsExpired is set and
            // ExpiredSince lies between 29 and 30 minutes.
            var synthesis = ServiceLocator.Current.GetInstance<ParkingTicketSynthesisViewModel>();
            synthesis.Activation = recent;
            Assert.True(synthesis.IsExpired);
            Assert.InRange(synthesis.ExpiredSince.TotalMinutes, 29, 30);
            synthesis.Clean();
        }

        private static Customer WithCard(AppSession session)
        {
            // Adds a default Visa card ending 4242, valid two years, to the store's single
            // customer, and returns the customer for checks on its tickets and transactions.
            var me = session.Store.Customers.Values.Single();
            me.Cards.Add(new CreditCard { Id = session.Store.NextId(), Brand = "Visa", Last4Digits = "4242", ExpiresAt = DateTimeOffset.UtcNow.AddYears(2), IsDefault = true });
            return me;
        }

        private static VehicleResult AddVehicle(AppSession session, string plate, bool isPmr)
        {
            // Puts the vehicle straight into the store, with a new id from NextId.
            var vehicle = new VehicleResult { Id = session.Store.NextId(), LicensePlate = plate, IsPmr = isPmr };
            session.Store.Customers.Values.Single().Vehicles.Add(vehicle);
            return vehicle;
        }

        /// <summary>The hourly offer the meter proposes first, as the vehicle list gets it.</summary>
        private static Offer FirstOffer(AppSession session, string meter)
        {
            // Each call adds a fresh vehicle whose plate is built from NextId, so plates do not
            // repeat, and asks for offers for that vehicle.
            var profiles = ServiceLocator.Current.GetInstance<IProvideParkingOffer>().GetParkingOfferList(meter, AddVehicle(session, "AB" + session.Store.NextId() + "CD", false).Id, CancellationToken.None);
            WaitAndSettle(profiles);
            // The first profile's only offer; Single throws if the profile has none or more than
            // one.
            return profiles.Result.First().Offers.Single();
        }

        /// <summary>Chooses the end on the hourly screen's view model, confirms, and gives the checkout it opened.</summary>
        private static CompleteOrderViewModel Checkout(Offer offer, DateTimeOffset end, out SetParkingOfferViewModel setter)
        {
            // The end is set in local time as a day plus hour and minute strings, the form the
            // hourly screen holds.
            setter = ServiceLocator.Current.GetInstance<SetParkingOfferViewModel>();
            setter.Vehicle = new VehicleModel("Clio", "AB123CD", false);
            setter.DisplayFirstOffer(offer);
            var local = end.ToLocalTime();
            setter.SelectedDay = new AvailableDay { Date = local.Date };
            setter.ExpireAtHour = local.ToString("HH");
            setter.ExpireAtMinute = local.ToString("mm");
            // Confirm opens the checkout page, whose binding context is returned.
            WaitAndSettle(setter.Confirm());
            return (CompleteOrderViewModel)Phone.TopPages().Last().BindingContext;
        }

        /// <summary>Types the end on the hourly screen and confirms it; gives the checkout screen.</summary>
        private static string SetEnd(AppSession session, DateTimeOffset end)
        {
            var local = end.ToLocalTime();
            // The picker is only ever given Today or Tomorrow, so any end that is not today is
            // typed as Tomorrow.
            session.Do("type picker " + (local.Date == DateTime.Today ? "Today" : "Tomorrow"));
            session.Do("type EntryHour " + local.ToString("HH"));
            session.Do("type EntryMinutes " + local.ToString("mm"));
            return session.Until("tap Confirm", "4242");
        }

        /// <summary>
        /// Drops the seconds and smaller parts, so 10:15:42.3 becomes 10:15:00, matching the whole
        /// minutes the screens take.
        /// </summary>
        private static DateTimeOffset Minute(DateTimeOffset time) => time.AddTicks(-(time.Ticks % TimeSpan.TicksPerMinute));

        /// <summary>Runs the main thread until the task is done, then until the phone goes quiet.</summary>
        private static void WaitAndSettle(Task task)
        {
            // Once the task is done, Settle runs the phone until it goes quiet, so any screens the
            // task opened are in place.
            Wait(task);
            Phone.Settle();
        }
    }
}
