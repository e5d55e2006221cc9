using System;
using System.Diagnostics;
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

namespace MobileTicket.Tests
{
    public class ParkingTests
    {
        private const string RedMeter = "urn:meter:101", GreenMeter = "urn:meter:201";

        [Fact]
        public void RegisteredVehicleGetsAPaidHourlyTicket()
        {
            using var session = new AppSession();
            var me = WithCard(session);

            session.Do("tap MenuBtn");
            session.Do("tap My vehicles");
            session.Do("tap Add a vehicle");
            session.Do("type Number plate ab-123-cd");
            session.Do("type Vehicle name Clio");
            Assert.Contains("1) Clio · AB-123-CD", session.Do("tap Save the vehicle"));
            Assert.Equal("AB123CD", Assert.Single(me.Vehicles).LicensePlate);

            session.Do("back");
            session.Do("tap StreetParkingFilter");
            session.Do("1");
            session.Do("tap Pay for parking");
            Assert.Contains("=== Parking duration ===", session.Do("1"));
            var end = Minute(DateTimeOffset.Now.AddMinutes(61));
            SetEnd(session, end);
            Assert.Contains("*** Order:", session.Do("tap Pay"));
            session.Do("OK");
            Assert.Empty(me.ParkingTickets);

            session.Store.AcceptPayments = true;
            var checkout = session.Do("tap Confirm");
            Assert.Contains("Payment confirmed", session.Do("tap Pay"));
            var ticket = Assert.Single(me.ParkingTickets);
            Assert.Equal(("AB123CD", RedMeter, true), (ticket.LicensePlate, ticket.AssetUri, ticket.CanExtend));
            Assert.InRange((ticket.EndValidity - end).TotalSeconds, 0, 10);
            var paid = Assert.Single(Assert.Single(me.Transactions).Operations).Amount;
            Assert.Contains(string.Format(CultureInfo.InvariantCulture, "{0:F2} €", paid), checkout);
            lock (NotificationCenter.Current.Notifications)
            {
                Assert.Contains(NotificationCenter.Current.Notifications, n => Math.Abs((n.Schedule.NotifyTime.Value - end.LocalDateTime).TotalSeconds) < 5);
                Assert.Contains(NotificationCenter.Current.Notifications, n => Math.Abs((n.Schedule.NotifyTime.Value - end.LocalDateTime.AddMinutes(-10)).TotalSeconds) < 5);
            }

            session.Do("tap Close");
            Assert.Contains("Time left: ", session.Do("tap Maybe later"));
        }

        [Fact]
        public void PmrVehicleIsToldItParksFreeWhereItsBadgeContractHolds()
        {
            var __sw = System.Diagnostics.Stopwatch.StartNew();
            using var session = new AppSession();
            Console.Error.WriteLine("TIMING 1 " + __sw.ElapsedMilliseconds);
            var pmr = AddVehicle(session, "XY987ZZ", true);
            Console.Error.WriteLine("TIMING 2 " + __sw.ElapsedMilliseconds);
            var plain = AddVehicle(session, "AB123CD", false);
            Console.Error.WriteLine("TIMING 3 " + __sw.ElapsedMilliseconds);
            var vehicles = ServiceLocator.Current.GetInstance<VehicleListViewModel>();
            Console.Error.WriteLine("TIMING 4 " + __sw.ElapsedMilliseconds);
            vehicles.AssetUri = RedMeter;
            Console.Error.WriteLine("TIMING 5 " + __sw.ElapsedMilliseconds);

            var pay = vehicles.Pay(pmr);
            Console.Error.WriteLine("TIMING 6 " + __sw.ElapsedMilliseconds);
            Phone.Settle();
            Console.Error.WriteLine("TIMING 7 " + __sw.ElapsedMilliseconds);
            Assert.Contains("*** Free parking:", session.Screen.Render());
            Console.Error.WriteLine("TIMING 8 " + __sw.ElapsedMilliseconds);
            session.Do("Back");
            Console.Error.WriteLine("TIMING 9 " + __sw.ElapsedMilliseconds);
            Wait(pay);
            Console.Error.WriteLine("TIMING 10 " + __sw.ElapsedMilliseconds);
            Assert.DoesNotContain("Parking duration", session.Screen.Render());
            Console.Error.WriteLine("TIMING 11 " + __sw.ElapsedMilliseconds);

            Wait(vehicles.Pay(plain));
            Console.Error.WriteLine("TIMING 12 " + __sw.ElapsedMilliseconds);
            Assert.Contains("=== Parking duration ===", session.Screen.Render());
            Console.Error.WriteLine("TIMING 13 " + __sw.ElapsedMilliseconds);
            session.Do("back");
            Console.Error.WriteLine("TIMING 14 " + __sw.ElapsedMilliseconds);

            // Where the zone gives no free parking to badge holders, the offers show as for any vehicle.
            session.Store.Parking.Zones.Single(x => x.AreaType == "Rouge").PmrFree = false;
            Console.Error.WriteLine("TIMING 15 " + __sw.ElapsedMilliseconds);
            Wait(vehicles.Pay(pmr));
            Console.Error.WriteLine("TIMING 16 " + __sw.ElapsedMilliseconds);
            Assert.Contains("=== Parking duration ===", session.Screen.Render());
            Console.Error.WriteLine("TIMING 17 " + __sw.ElapsedMilliseconds);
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
            var minimal = (decimal)red.Price(red.MinMinutes, 0);

            foreach (var end in new[] { offer.StartParkingDate.AddMinutes(5), offer.StartParkingDate.AddMinutes(-30) })
            {
                var checkout = Checkout(offer, Minute(end), out _);
                Assert.True(checkout.DisplayMinimalDurationErrorMessage);
                Assert.Equal(TimeSpan.FromMinutes(red.MinMinutes), checkout.ParkingOfferDuration);
                Assert.Equal(minimal, checkout.TotalAmount);
            }

            var justEnough = Checkout(offer, Minute(offer.StartParkingDate.AddMinutes(red.MinMinutes + 1)), out _);
            Assert.False(justEnough.DisplayMinimalDurationErrorMessage);
            Assert.True(justEnough.TotalAmount >= minimal);
        }

        [Fact]
        public void TicketShowsItsTimeLeftThenExpiredThenLeaves()
        {
            var __sw = System.Diagnostics.Stopwatch.StartNew();
            using var session = new AppSession();
            Console.Error.WriteLine("TIMING 1 " + __sw.ElapsedMilliseconds);
            var now = DateTimeOffset.UtcNow;
            Console.Error.WriteLine("TIMING 2 " + __sw.ElapsedMilliseconds);
            var tickets = ServiceLocator.Current.GetInstance<IParkingActivationsProvider>();
            Console.Error.WriteLine("TIMING 3 " + __sw.ElapsedMilliseconds);
            tickets.AddParkingTicket(new ParkingTicketModel { AssetUri = RedMeter, VehicleLicensePlate = "AB123CD", ParkingZone = "Rouge", StartValidity = now.AddHours(-1), EndValidity = now.AddSeconds(2) });
            Console.Error.WriteLine("TIMING 4 " + __sw.ElapsedMilliseconds);
            tickets.AddParkingTicket(new ParkingTicketModel { AssetUri = RedMeter, VehicleLicensePlate = "XY987ZZ", ParkingZone = "Rouge", StartValidity = now, EndValidity = now.AddMinutes(75) });
            Console.Error.WriteLine("TIMING 5 " + __sw.ElapsedMilliseconds);
            MessagingCenter.Send(Application.Current, AppMessage.ParkingTicketCreated);
            Console.Error.WriteLine("TIMING 6 " + __sw.ElapsedMilliseconds);

            var strip = session.Do("show");
            Console.Error.WriteLine("TIMING 7 " + __sw.ElapsedMilliseconds);
            Assert.Contains("Time left: 01:14", strip);
            Console.Error.WriteLine("TIMING 8 " + __sw.ElapsedMilliseconds);
            Assert.Contains("Time left: 00:00", strip);
            Console.Error.WriteLine("TIMING 9 " + __sw.ElapsedMilliseconds);
            Pump(TimeSpan.FromSeconds(3));
            Console.Error.WriteLine("TIMING 10 " + __sw.ElapsedMilliseconds);
            strip = session.Screen.Render();
            Console.Error.WriteLine("TIMING 11 " + __sw.ElapsedMilliseconds);
            Assert.Contains("Time left: 01:14", strip);
            Console.Error.WriteLine("TIMING 12 " + __sw.ElapsedMilliseconds);
            Assert.Contains(") Expired", strip);
            Console.Error.WriteLine("TIMING 13 " + __sw.ElapsedMilliseconds);

            // A ticket leaves the strip 30 minutes after its end, not before.
            var left = new bool[2];
            Console.Error.WriteLine("TIMING 14 " + __sw.ElapsedMilliseconds);
            var recent = new ParkingProductActivatedModel(new ParkingTicketModel { StartValidity = now.AddHours(-1), EndValidity = now.AddMinutes(-29) }) { ExpirationOccured = () => left[0] = true };
            Console.Error.WriteLine("TIMING 15 " + __sw.ElapsedMilliseconds);
            var old = new ParkingProductActivatedModel(new ParkingTicketModel { StartValidity = now.AddHours(-1), EndValidity = now.AddMinutes(-31) }) { ExpirationOccured = () => left[1] = true };
            Console.Error.WriteLine("TIMING 16 " + __sw.ElapsedMilliseconds);
            Pump(TimeSpan.FromSeconds(1.5));
            Console.Error.WriteLine("TIMING 17 " + __sw.ElapsedMilliseconds);
            Assert.True(recent.IsExpired && old.IsExpired);
            Console.Error.WriteLine("TIMING 18 " + __sw.ElapsedMilliseconds);
            Assert.Equal(new[] { false, true }, left);
            Console.Error.WriteLine("TIMING 19 " + __sw.ElapsedMilliseconds);
            var synthesis = ServiceLocator.Current.GetInstance<ParkingTicketSynthesisViewModel>();
            Console.Error.WriteLine("TIMING 20 " + __sw.ElapsedMilliseconds);
            synthesis.Activation = recent;
            Console.Error.WriteLine("TIMING 21 " + __sw.ElapsedMilliseconds);
            Assert.True(synthesis.IsExpired);
            Console.Error.WriteLine("TIMING 22 " + __sw.ElapsedMilliseconds);
            Assert.InRange(synthesis.ExpiredSince.TotalMinutes, 29, 30);
            Console.Error.WriteLine("TIMING 23 " + __sw.ElapsedMilliseconds);
        }

        private static Customer WithCard(AppSession session)
        {
            var me = session.Store.Customers.Values.Single();
            me.Cards.Add(new CreditCard { Id = session.Store.NextId(), Brand = "Visa", Last4Digits = "4242", ExpiresAt = DateTimeOffset.UtcNow.AddYears(2), IsDefault = true });
            return me;
        }

        private static VehicleResult AddVehicle(AppSession session, string plate, bool isPmr)
        {
            var vehicle = new VehicleResult { Id = session.Store.NextId(), LicensePlate = plate, IsPmr = isPmr };
            session.Store.Customers.Values.Single().Vehicles.Add(vehicle);
            return vehicle;
        }

        /// <summary>The hourly offer the meter proposes first, as the vehicle list gets it.</summary>
        private static Offer FirstOffer(AppSession session, string meter)
        {
            var profiles = ServiceLocator.Current.GetInstance<IProvideParkingOffer>().GetParkingOfferList(meter, AddVehicle(session, "AB" + session.Store.NextId() + "CD", false).Id, CancellationToken.None);
            Wait(profiles);
            return profiles.Result.First().Offers.Single();
        }

        /// <summary>Chooses the end on the hourly screen's view model, confirms, and gives the checkout it opened.</summary>
        private static CompleteOrderViewModel Checkout(Offer offer, DateTimeOffset end, out SetParkingOfferViewModel setter)
        {
            setter = ServiceLocator.Current.GetInstance<SetParkingOfferViewModel>();
            setter.Vehicle = new VehicleModel("Clio", "AB123CD", false);
            setter.DisplayFirstOffer(offer);
            var local = end.ToLocalTime();
            setter.SelectedDay = new AvailableDay { Date = local.Date };
            setter.ExpireAtHour = local.ToString("HH");
            setter.ExpireAtMinute = local.ToString("mm");
            Wait(setter.Confirm());
            return (CompleteOrderViewModel)Phone.TopPages().Last().BindingContext;
        }

        /// <summary>Types the end on the hourly screen and confirms it; gives the checkout screen.</summary>
        private static string SetEnd(AppSession session, DateTimeOffset end)
        {
            var local = end.ToLocalTime();
            session.Do("type picker " + (local.Date == DateTime.Today ? "Today" : "Tomorrow"));
            session.Do("type EntryHour " + local.ToString("HH"));
            session.Do("type EntryMinutes " + local.ToString("mm"));
            return session.Do("tap Confirm");
        }

        private static DateTimeOffset Minute(DateTimeOffset time) => time.AddTicks(-(time.Ticks % TimeSpan.TicksPerMinute));

        /// <summary>Runs the main thread until the task is done.</summary>
        private static void Wait(Task task)
        {
            var watch = Stopwatch.StartNew();
            while (!task.IsCompleted && watch.ElapsedMilliseconds < 10000)
            {
                Phone.RunOne(10);
            }

            Phone.Settle();
            task.GetAwaiter().GetResult();
        }

        private static void Pump(TimeSpan time)
        {
            var watch = Stopwatch.StartNew();
            while (watch.Elapsed < time)
            {
                Phone.RunOne(10);
            }
        }

        /// <summary>A command on a screen that never settles (an animation runs): runs until the text shows.</summary>
        private static string Until(AppSession session, string command, string text)
        {
            session.Screen.Execute(command);
            var watch = Stopwatch.StartNew();
            string screen;
            while (!(screen = session.Screen.Render()).Contains(text) && watch.ElapsedMilliseconds < 5000)
            {
                Phone.RunOne(10);
            }

            return screen;
        }
    }
}
