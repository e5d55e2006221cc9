// Stands in for the ticketing server's street parking calls: meters, vehicles, PMR bays, offers
// priced by duration, parking tickets and their payment and extension.
using System;
using System.Collections.Generic;
using System.Linq;
using Braverix.MTicket.Shared.Parking;
using Braverix.MTicket.Shared.Payment;
using Braverix.MTicket.Shared.Vehicle;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Newtonsoft.Json;

namespace Backend
{
    public static class ParkingEndpoints
    {
        /// <summary>What an offer's FlowbirdOfferJson carries; the app hands it back unchanged.</summary>
        public class OfferPayload
        {
            public string AssetUri { get; set; }
            public string Plate { get; set; }
            public DateTimeOffset Start { get; set; }
            public DateTimeOffset Max { get; set; }
            public double FreeMinutes { get; set; }
        }

        public static void Map(RouteGroupBuilder api, Store store)
        {
            api.MapGet("assets-configuration-version", (int? version) => Http.Json(new AssetsConfigurationVersion
            {
                Version = store.Parking.Version,
                UpdatedAt = store.StartedAt,
                Content = version == store.Parking.Version ? new List<Asset>() : store.Parking.Assets
            }));
            api.MapGet("parking-pmr", () => { lock (store) return Http.Json(store.Parking.PmrBays); });
            api.MapGet("parking-tickets", (HttpContext c) =>
            {
                lock (store) return Http.Json(c.Customer().ParkingTickets.Where(x => x.EndValidity > DateTimeOffset.UtcNow).ToList());
            });

            api.MapGet("car", (HttpContext c) => { lock (store) return Http.Json(c.Customer().Vehicles); });
            api.MapPost("car", async (HttpContext c) =>
            {
                var request = await c.Body<RegisterVehicleRequest>();
                var plate = request?.NumberPlate?.Trim().ToUpperInvariant();
                if (string.IsNullOrEmpty(plate))
                    return Http.Error("The number plate is required.");
                lock (store)
                {
                    var me = c.Customer();
                    if (me.Vehicles.Any(x => x.LicensePlate == plate))
                        return Http.Error("This vehicle is already registered.");
                    var vehicle = new VehicleResult { Id = store.NextId(), LicensePlate = plate, Name = request.Name, IsPmr = request.IsPmr };
                    me.Vehicles.Add(vehicle);
                    return Http.Json(vehicle);
                }
            });
            api.MapDelete("car", (HttpContext c, int id) =>
            {
                lock (store) return c.Customer().Vehicles.RemoveAll(x => x.Id == id) > 0 ? Results.NoContent() : Results.NotFound();
            });

            // A PMR vehicle parks free in zones that allow it: 200 there, 204 elsewhere.
            api.MapMethods("parking-offers/pmrld-contract", new[] { "HEAD" }, (HttpContext c, string assetUri, int vehicle) =>
            {
                lock (store)
                {
                    var (asset, zone, car) = Find(store, c.Customer(), assetUri, vehicle);
                    if (asset == null || car == null)
                        return Results.NotFound();
                    return car.IsPmr && zone.PmrFree ? Results.Ok() : Results.NoContent();
                }
            });

            // The hourly profile (its shortest stay first), and the zone's passes if it has any.
            api.MapGet("parking-offers", (HttpContext c, string assetUri, int vehicle) =>
            {
                lock (store)
                {
                    var me = c.Customer();
                    var (asset, zone, car) = Find(store, me, assetUri, vehicle);
                    if (asset == null || car == null)
                        return Results.NotFound();
                    var now = DateTimeOffset.UtcNow;
                    var free = me.ParkingTickets.Any(x => x.LicensePlate == car.LicensePlate && x.TariffArea == zone.AreaType && x.StartValidity > now.AddDays(-1)) ? 0 : zone.FreeMinutes;
                    var profiles = new List<Profile>
                    {
                        new Profile { Id = 1, Name = JsonConvert.SerializeObject(new { fr = "Horaire", en = "Hourly" }), Offers = new List<Offer> { HourlyOffer(store, zone, asset, car.LicensePlate, now, now.AddMinutes(zone.MaxMinutes), zone.MinMinutes, free, c.Culture()) } }
                    };
                    var passes = zone.ContractProductIds.Select(store.Product).Select(p => new Offer((double)p.Price)
                    {
                        Id = p.Id,
                        AssetUri = asset.ExternalId,
                        Name = p.NameIn(c.Culture()),
                        StartParkingDate = now,
                        EndParkingDate = now.AddMinutes(p.ValidityMinutes),
                        MaxParkingDate = now.AddMinutes(p.ValidityMinutes),
                        Amount = (double)p.Price,
                        FpsAmount = zone.FpsAmount,
                        FlowbirdOfferJson = JsonConvert.SerializeObject(new OfferPayload { AssetUri = asset.ExternalId, Plate = car.LicensePlate, Start = now, Max = now.AddMinutes(p.ValidityMinutes) })
                    }).ToList();
                    if (passes.Any())
                        profiles.Add(new Profile { Id = 2, Name = JsonConvert.SerializeObject(new { fr = "Forfaits", en = "Passes" }), Offers = passes });
                    return Http.Json(profiles);
                }
            });

            // The offer again for the end date asked, priced as asked: the app itself replaces a stay
            // that costs less than the offer's MinimalOfferAmount by the minimal offer.
            api.MapPost("parking-offers/updated", async (HttpContext c) =>
            {
                var request = await c.Body<CalculateOfferRequest>();
                var payload = Payload(request?.FlowbirdOfferJson);
                return OfferAgain(store, c, payload, zone => (request.EndDate - payload.Start).TotalMinutes);
            });

            // The longest stay that the amount pays for.
            api.MapPost("parking-offers/minimal-parking-offer", async (HttpContext c) =>
            {
                var request = await c.Body<CalculateMinimalOfferRequest>();
                var payload = Payload(request?.FlowbirdOfferJson);
                return OfferAgain(store, c, payload, zone => payload.FreeMinutes + Math.Floor(request.MinimalAmount * 60 / zone.PricePerHour + 1e-9));
            });

            // Follows the vehicle's running hourly ticket at this meter, up to the zone's longest stay.
            api.MapGet("parking-offers/extension", (HttpContext c, string assetUri, int vehicle) =>
            {
                lock (store)
                {
                    var me = c.Customer();
                    var (asset, zone, car) = Find(store, me, assetUri, vehicle);
                    var ticket = me.ParkingTickets.FirstOrDefault(x => x.AssetUri == asset?.ExternalId && x.LicensePlate == car?.LicensePlate && x.CanExtend && x.EndValidity > DateTimeOffset.UtcNow);
                    var max = ticket?.StartValidity.AddMinutes(zone.MaxMinutes);
                    if (ticket == null || max <= ticket.EndValidity)
                        return Results.NotFound();
                    return Http.Json(HourlyOffer(store, zone, asset, car.LicensePlate, ticket.EndValidity, max.Value, zone.MinMinutes, 0, c.Culture()));
                }
            });

            // Checks the amount against the zone's price for the duration (a new paid hourly stay lasts
            // at least the zone's minimum, a free one may be shorter, and no hourly stay outlasts the
            // zone's longest; a pass lasts its own validity), pays, then makes the ticket or lengthens
            // the running one the offer follows.
            api.MapPost("business-transaction-parking-requests", async (HttpContext c) =>
            {
                var request = await c.Body<ParkingTransactionRequest>();
                var payload = Payload(request?.FlowbirdOfferPayload);
                lock (store)
                {
                    var me = c.Customer();
                    var now = DateTimeOffset.UtcNow;
                    var asset = store.Parking.Assets.FirstOrDefault(x => x.ExternalId == payload?.AssetUri);
                    var car = me.Vehicles.FirstOrDefault(x => x.LicensePlate == request?.LicensePlate);
                    var product = store.Product(request?.Operation?.ProductId ?? 0);
                    if (asset == null || car == null || product == null)
                        return Http.Error("Unknown offer or vehicle.");
                    var zone = Zone(store, asset);
                    var ticket = me.ParkingTickets.FirstOrDefault(x => x.AssetUri == asset.ExternalId && x.LicensePlate == car.LicensePlate && x.CanExtend && x.EndValidity > now && x.EndValidity == payload.Start);
                    var start = ticket?.EndValidity ?? now;
                    var hourly = product.Id == zone.HourlyProductId;
                    var duration = hourly ? request.Duration : TimeSpan.FromMinutes(product.ValidityMinutes);
                    var expected = hourly ? zone.Price(duration.TotalMinutes, payload.FreeMinutes) : (double)product.Price;
                    if (!hourly && !zone.ContractProductIds.Contains(product.Id))
                        return Http.Error("This offer is not sold here.");
                    if (hourly && (duration.TotalMinutes < (ticket == null && expected > 0 ? zone.MinMinutes - 0.5 : 1) || start + duration > (ticket?.StartValidity ?? start).AddMinutes(zone.MaxMinutes + 0.5)))
                        return Http.Error("This duration is not allowed here.");
                    if (Math.Abs(expected - (double)request.Amount) > 0.005)
                        return Http.Error("The price has changed, please try again.");
                    var refused = PaymentEndpoints.Charge(store, me, request, request.Amount, false);
                    if (refused != null)
                        return refused;
                    if (ticket == null)
                        me.ParkingTickets.Add(ticket = new ParkingTicket
                        {
                            StartValidity = start,
                            AssetUri = asset.ExternalId,
                            LicensePlate = car.LicensePlate,
                            CanExtend = hourly,
                            TariffArea = zone.AreaType,
                            VehicleName = car.Name,
                            VehiclePmr = car.IsPmr
                        });
                    ticket.EndValidity = start + duration;
                    return Http.Json(PaymentEndpoints.Record(store, me, null, (product, request.Amount, $"{product.NameIn(c.Culture())} {car.LicensePlate} {start:HH:mm}-{ticket.EndValidity:HH:mm} UTC")));
                }
            });
        }

        private static Offer HourlyOffer(Store store, ZoneSeed zone, Asset asset, string plate, DateTimeOffset start, DateTimeOffset max, double minutes, double freeMinutes, string culture)
        {
            minutes = Math.Min(Math.Max(minutes, 1), Math.Max((max - start).TotalMinutes, 1));
            var product = store.Product(zone.HourlyProductId);
            return new Offer(zone.Price(zone.MinMinutes, freeMinutes))
            {
                Id = product.Id,
                AssetUri = asset.ExternalId,
                Name = product.NameIn(culture),
                RemainingFreeTime = TimeSpan.FromMinutes(freeMinutes),
                StartParkingDate = start,
                // Whole ticks, so an end asked to the minute comes back to the minute.
                EndParkingDate = start.AddTicks((long)Math.Round(minutes * TimeSpan.TicksPerMinute)),
                MaxParkingDate = max,
                Amount = zone.Price(minutes, freeMinutes),
                FpsAmount = zone.FpsAmount,
                FlowbirdOfferJson = JsonConvert.SerializeObject(new OfferPayload { AssetUri = asset.ExternalId, Plate = plate, Start = start, Max = max, FreeMinutes = freeMinutes })
            };
        }

        /// <summary>The hourly offer whose payload the app sends back, for the stay (in minutes) that its zone gives.</summary>
        private static IResult OfferAgain(Store store, HttpContext c, OfferPayload payload, Func<ZoneSeed, double> minutes)
        {
            lock (store)
            {
                var asset = store.Parking.Assets.FirstOrDefault(x => x.ExternalId == payload?.AssetUri);
                if (asset == null)
                    return Http.Error("Unknown offer.");
                var zone = Zone(store, asset);
                return Http.Json(HourlyOffer(store, zone, asset, payload.Plate, payload.Start, payload.Max, minutes(zone), payload.FreeMinutes, c.Culture()));
            }
        }

        private static ZoneSeed Zone(Store store, Asset asset) => store.Parking.Zones.First(x => x.AreaType == asset.AreaType);

        private static (Asset, ZoneSeed, VehicleResult) Find(Store store, Customer me, string assetUri, int vehicle)
        {
            var asset = store.Parking.Assets.FirstOrDefault(x => x.ExternalId == assetUri);
            return (asset, asset == null ? null : Zone(store, asset), me.Vehicles.FirstOrDefault(x => x.Id == vehicle));
        }

        private static OfferPayload Payload(string json)
        {
            try { return JsonConvert.DeserializeObject<OfferPayload>(json ?? ""); }
            catch (JsonException) { return null; }
        }
    }
}
