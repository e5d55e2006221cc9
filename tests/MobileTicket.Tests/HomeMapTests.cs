using System;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Backend;
using CommonServiceLocator;
using MobileTicket.Forms;
using MobileTicket.Forms.Content.ViewModels.HomePageMap;
using MobileTicket.Forms.ExtensionMethods;
using MobileTicket.Forms.Services.Parking.Pmr;
using MobileTicket.Forms.Services.Transport;
using MobileTicket.PhoneStandIn;
using Xamarin.Forms;
using Xunit;
using Map = Xamarin.Forms.GoogleMaps.Map;
using static MobileTicket.Tests.AppSession;

namespace MobileTicket.Tests
{
    public class HomeMapTests
    {
        [Fact]
        public void TappedStopShowsTheNextDeparturesOfItsLines()
        {
            using var session = new AppSession();

            // The phone stands at the map's default centre: the travel filter shows the stops
            // within 400 m of it, Comédie only.
            var screen = session.Do("tap TravelFilter");
            Assert.Contains("1) pin: Comédie", screen);
            Assert.DoesNotContain("pin: Observatoire", screen);

            screen = session.Do("1");
            Assert.Contains("1) pin: Comédie (selected)", screen);

            // One row per line and direction leaving the stop, headed to the line's end.
            var transport = session.Store.Transport;
            var expected = transport.Lines.Where(l => l.Stops.Contains("COM"))
                .SelectMany(l => new[] { (l.Route, End: l.Stops.Last()), (l.Route, End: l.Stops.First()) })
                .Where(x => x.End != "COM")
                .Select(x => ("indice" + x.Route + ".png", transport.Stops.Single(s => s.Code == x.End).Name))
                .OrderBy(x => x.Item2).ToList();
            var departures = (View)Phone.TopPages().Last().FindByName("TransportTimetable");
            var rows = departures.FindByName<ListView>("TimeTable").ItemsSource.Cast<TimeTableRow>().ToList();
            Assert.Equal(expected, rows.Select(r => (r.Route, r.HeadSign)).OrderBy(x => x.HeadSign).ToList());

            var now = DateTime.UtcNow;
            foreach (var row in rows)
            {
                // The first time is told in minutes from now, whatever the phone's time zone.
                var shown = Regex.Match(screen = session.Screen.Render(), $@"\d+\) {Regex.Escape(row.HeadSign)} · in (?:(\d+)h(\d+)|(\d+) min)");
                Assert.True(shown.Success, screen);
                var minutes = shown.Groups[3].Success ? int.Parse(shown.Groups[3].Value) : int.Parse(shown.Groups[1].Value) * 60 + int.Parse(shown.Groups[2].Value);
                var first = row.DepartureDateTimes[0].ToUniversalTime();
                Assert.InRange(minutes, Math.Ceiling((first - now).TotalMinutes) - 1, Math.Ceiling((first - now).TotalMinutes) + 1);

                // Times more than 20 minutes ahead are the timetable's, not live estimates.
                if (Math.Abs((first - now.AddMinutes(20)).TotalSeconds) > 30)
                {
                    Assert.Equal(first > now.AddMinutes(20), row.IsFirstTheorical);
                }
            }
        }

        [Fact]
        public void StationsAreAskedForOnceADayAndReplacedOnlyByANewerVersion()
        {
            using var session = new AppSession();
            var provider = ServiceLocator.Current.GetInstance<ITransportStationProvider>();
            Assert.Equal(1, provider.Get().Version);
            Assert.Equal(session.Store.Transport.Stops.Count, provider.Get().Content.Count());

            // A new stop next to the phone, in a new version of the stations.
            lock (session.Store)
            {
                session.Store.Transport.Version = 2;
                session.Store.Transport.Stops.Add(new StopSeed { Code = "NEW", Name = "Nouveau Monde", Latitude = 43.6112, Longitude = 3.8770 });
            }

            // Checked less than a day ago: the server is not asked.
            Run(() => provider.RefreshAsync(false, CancellationToken.None, true));
            Assert.DoesNotContain(provider.Get().Content, s => s.Name == "Nouveau Monde");

            // A day later the app sends its version and takes the newer stations, on the map too.
            AgeStationsCheck();
            Run(() => provider.RefreshAsync(false, CancellationToken.None, true));
            Assert.Equal(2, provider.Get().Version);
            Assert.Contains(provider.Get().Content, s => s.Name == "Nouveau Monde");
            Assert.Contains("pin: Nouveau Monde", session.Do("tap TravelFilter"));

            // Asked again with the same version, the server has nothing newer: the stations stay
            // and the check is dated today.
            AgeStationsCheck();
            Run(() => provider.RefreshAsync(false, CancellationToken.None, true));
            Assert.Equal(session.Store.Transport.Stops.Count, provider.Get().Content.Count());
            var check = Run(() => SecureStorageKeys.TRANSPORT_STATIONS_UPDATE.GetDataAsync<SecureStorageKeys.TransportStationsUpdateData>());
            Assert.Equal(2, check.Version);
            Assert.True(check.LastUpdatedAt > DateTime.UtcNow.AddMinutes(-1));
        }

        [Fact]
        public void PmrBaysShowTheirOccupancyKeptFiveMinutesAndLeadToTheMaps()
        {
            using var session = new AppSession();

            var screen = session.Do("tap ParkingPmrFilter");
            Assert.Contains("1) pin: Free", screen);
            Assert.Contains("2) pin: Occupied", screen);
            session.Do("1");
            session.Do("tap NavigatePmrButtonOpen");
            session.Screen.Show();
            Assert.Contains("opened: map 43.6095,3.8771 Driving", session.Output);

            lock (session.Store)
            {
                session.Store.Parking.PmrBays.Single(b => b.Id == "pmr-1").Occupied = null;
            }

            // Within five minutes the bays come from memory.
            session.Do("tap ParkingPmrFilter");
            Assert.Contains("1) pin: Free", session.Do("tap ParkingPmrFilter"));

            // Five minutes later they are asked for again.
            var lastSync = typeof(PmrParkingService).GetField("lastSyncDate", BindingFlags.NonPublic | BindingFlags.Instance);
            var service = ServiceLocator.Current.GetInstance<IPmrParkingService>();
            lastSync.SetValue(service, DateTime.Now.AddMinutes(-5).AddSeconds(-1));
            session.Do("tap ParkingPmrFilter");
            screen = session.Do("tap ParkingPmrFilter");
            Assert.Contains("pin: Unknown", screen);
            Assert.DoesNotContain("pin: Free", screen);
        }

        [Fact]
        public void MeterNumberSelectsAndCentresItsPinOnlyWhenItNamesOneMeter()
        {
            using var session = new AppSession();
            var page = Phone.TopPages().Last();
            var map = page.FindByName<Map>("HomePageMap");

            var screen = session.Do("tap StreetParkingFilter");
            Assert.Contains("pin: Rouge zone - meter 101", screen);
            Assert.DoesNotContain("meter 202", screen);
            Assert.False(page.FindByName<Button>("StreetParkingButtonOpen").IsEnabled);

            // A meter away from the map's centre is selected and the map centred on it at once.
            var meter = session.Store.Parking.Assets.Single(a => a.Number == 202);
            Assert.Contains("1) pin: Vert zone - meter 202 (selected)", session.Do("type StreetParkingSearchBar 202"));
            Assert.Equal(new Xamarin.Forms.GoogleMaps.Position(meter.Latitude, meter.Longitude), map.CameraPosition.Target);
            Assert.True(page.FindByName<Button>("StreetParkingButtonOpen").IsEnabled);

            // A number starting two meters' numbers, or no meter's, leaves the map as it was.
            foreach (var number in new[] { "10", "999" })
            {
                Assert.Contains("1) pin: Vert zone - meter 202 (selected)", session.Do("type StreetParkingSearchBar " + number));
                Assert.Equal(new Xamarin.Forms.GoogleMaps.Position(meter.Latitude, meter.Longitude), map.CameraPosition.Target);
            }
        }

        /// <summary>Dates the app's last check of the stations a day back.</summary>
        private static void AgeStationsCheck() => Run(async () =>
        {
            var check = await SecureStorageKeys.TRANSPORT_STATIONS_UPDATE.GetDataAsync<SecureStorageKeys.TransportStationsUpdateData>();
            check.LastUpdatedAt = DateTime.UtcNow.AddDays(-1).AddMinutes(-1);
            await SecureStorageKeys.TRANSPORT_STATIONS_UPDATE.SetDataAsync(check);
        });
    }
}
