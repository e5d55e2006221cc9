// Stands in for the ticketing server's travel calls: products, contracts, activations with their
// barcodes, passengers, free rides, stations, departures and itineraries.
using System;
using System.Collections.Generic;
using System.Linq;
using Braverix.MTicket.Shared.ConfigVersion;
using Braverix.MTicket.Shared.Itinerary;
using Braverix.MTicket.Shared.Transport;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

namespace Backend
{
    public static class TransportEndpoints
    {
        public static void Map(RouteGroupBuilder api, Store store)
        {
            // The app's own version gets an empty answer: nothing newer.
            api.MapGet("products-configuration-version", (int? version) => Http.Json(new ProductsConfigurationVersion
            {
                Version = store.Products.Version,
                ProductsByCulture = version == store.Products.Version
                    ? new Dictionary<string, IEnumerable<Product>>()
                    : new[] { "fr", "en" }.ToDictionary(x => x, x => store.Products.Products.Select(p => p.ToProduct(x)))
            }));

            api.MapGet("transport-stations-configuration-version", (int? version) => Http.Json(new TransportStationsConfigurationVersion
            {
                Version = store.Transport.Version,
                Content = version == store.Transport.Version ? new List<GroupedStop>() : store.Transport.Stops.Select(x => new GroupedStop
                {
                    Id = new[] { x.Code + "-A", x.Code + "-B" },
                    Name = x.Name,
                    Latitude = x.Latitude,
                    Longitude = x.Longitude
                }).ToList()
            }));

            // Platform "<stop>-A" is direction 0 (the line's stop order), "-B" direction 1; the
            // next three passes of each line there, from its first departure every Headway minutes.
            api.MapGet("transports/timetable", (string[] platforms) =>
            {
                var now = DateTimeOffset.UtcNow;
                var departures = new List<Departure>();
                foreach (var platform in (platforms ?? new string[0]).Distinct())
                {
                    var parts = platform.Split('-');
                    var direction = parts.Length == 2 && parts[1] == "B" ? 1 : 0;
                    foreach (var line in store.Transport.Lines.Where(x => x.Stops.Contains(parts[0])))
                    {
                        var stops = direction == 0 ? line.Stops : Enumerable.Reverse(line.Stops).ToList();
                        var index = stops.IndexOf(parts[0]);
                        if (index == stops.Count - 1)
                            continue;
                        var times = new List<DepartureDateTime>();
                        var today = TimeZoneInfo.ConvertTime(now, Store.Paris).Date;
                        for (var day = today.AddDays(-1); day <= today.AddDays(1) && times.Count < 3; day = day.AddDays(1))
                        {
                            var last = line.Last < line.First ? line.Last.Add(TimeSpan.FromDays(1)) : line.Last;
                            for (var start = line.First; start <= last && times.Count < 3; start = start.Add(TimeSpan.FromMinutes(line.Headway)))
                            {
                                var local = day + start + TimeSpan.FromMinutes(index * line.MinutesBetweenStops);
                                var time = new DateTimeOffset(local, Store.Paris.GetUtcOffset(local));
                                if (time > now)
                                    times.Add(new DepartureDateTime(time.UtcDateTime, time > now.AddMinutes(20)));
                            }
                        }
                        if (times.Any())
                            departures.Add(new Departure
                            {
                                Route = line.Route,
                                RouteType = line.RouteType,
                                Direction = direction,
                                HeadSign = store.Transport.Stops.First(x => x.Code == stops.Last()).Name,
                                DepartureDateTimes = times.ToArray()
                            });
                    }
                }
                return Http.Json(departures);
            });

            api.MapGet("transport/user-contracts", (HttpContext c) =>
            {
                lock (store) return Http.Json(c.Customer().Contracts.Where(x => x.EndDate > DateTimeOffset.UtcNow).ToList());
            });
            api.MapGet("transport/user-contracts/freeridetimes", (HttpContext c) => { lock (store) return Http.Json(store.FreeRideTimes(c.Customer())); });
            // Activations stay listed for a day after they end.
            api.MapGet("transport/contract-activation/currents", (HttpContext c) =>
            {
                lock (store) return Http.Json(c.Customer().Activations.Where(x => x.ValidUntil > DateTimeOffset.UtcNow.AddDays(-1)).ToList());
            });

            // One trip of the contract; a single-use contract cannot be activated again while its
            // last activation runs.
            api.MapPost("transport/contract-activation", async (HttpContext c) =>
            {
                var request = await c.Body<ContractActivationRequest>();
                lock (store)
                {
                    var me = c.Customer();
                    var now = DateTimeOffset.UtcNow;
                    var contract = me.Contracts.FirstOrDefault(x => x.Id == request?.ContractId);
                    if (contract == null)
                        return Http.Error("Unknown ticket.");
                    var product = store.Product(contract.ProductId);
                    if ((contract.State != "New" && contract.State != "Active") || contract.EndDate < now || contract.RemainingActivationCount == 0)
                        return Http.Error("This ticket can no longer be used.");
                    if (!contract.IsMultiActivatable && me.Activations.Any(x => x.ContractId == contract.Id && x.ValidUntil > now))
                        return Http.Error("This ticket is already active.");
                    if (!product.UsableAt(now))
                        return Http.Error("This ticket cannot be used at this time.");
                    contract.RemainingActivationCount--;
                    contract.State = contract.RemainingActivationCount == 0 ? "Consumed" : "Active";
                    contract.StartActivationDate ??= now;
                    return Http.Json(Activate(store, me, product, contract, c.Culture()));
                }
            });

            // The free product, inside one of the customer's free ride windows.
            api.MapPost("transport/contract-activation/product", async (HttpContext c) =>
            {
                var request = await c.Body<ProductActivationRequest>();
                lock (store)
                {
                    var me = c.Customer();
                    var now = DateTimeOffset.UtcNow;
                    if (!store.FreeRideTimes(me).Any(x => x.ProductId == request?.ProductId && x.StartDate <= now && x.EndDate > now))
                        return Http.Error("No free ride is available now.");
                    if (me.Activations.Any(x => x.ProductId == request.ProductId && x.ValidUntil > now))
                        return Http.Error("This ticket is already active.");
                    return Http.Json(Activate(store, me, store.Product(request.ProductId), null, c.Culture()));
                }
            });

            // Each added passenger takes one more trip of the contract.
            api.MapPut("transport/product-passenger", async (HttpContext c) =>
            {
                var request = await c.Body<AddPassengerToProductRequest>();
                lock (store)
                {
                    var me = c.Customer();
                    var activation = me.Activations.FirstOrDefault(x => x.ActivationId == request?.ActivationId && x.ValidUntil > DateTimeOffset.UtcNow);
                    if (activation == null)
                        return Results.NotFound();
                    var added = request.ActivationCount - activation.PassengerCount;
                    var contract = me.Contracts.FirstOrDefault(x => x.Id == activation.ContractId);
                    if (added <= 0 || contract == null)
                        return Http.Error("No passenger can be added to this ticket.");
                    if (contract.RemainingActivationCount < added)
                        return Http.Error("Not enough trips are left on this ticket.");
                    contract.RemainingActivationCount -= added;
                    contract.State = contract.RemainingActivationCount == 0 ? "Consumed" : "Active";
                    activation.PassengerCount = request.ActivationCount;
                    activation.RemainingActivationCount = contract.RemainingActivationCount;
                    store.NewBarcode(activation);
                    return Http.Json(new AddPassengerToProductResult
                    {
                        ProductId = activation.ProductId,
                        RemainingActivationCount = activation.RemainingActivationCount,
                        ActivatedAt = activation.ActivatedAt,
                        ValidUntil = activation.ValidUntil,
                        PassengerCount = activation.PassengerCount,
                        Barcode = activation.Barcode,
                        BarcodeExpirationDate = activation.BarcodeExpirationDate,
                        ContractId = activation.ContractId
                    });
                }
            });

            api.MapGet("transport/activations/{id:int}/new-barcode", (HttpContext c, int id) =>
            {
                lock (store)
                {
                    var activation = c.Customer().Activations.FirstOrDefault(x => x.ActivationId == id && x.ValidUntil > DateTimeOffset.UtcNow);
                    if (activation == null)
                        return Results.NotFound();
                    store.NewBarcode(activation);
                    return Http.Json(new BarcodeRenewResult { ActivationId = id, Barcode = activation.Barcode, BarcodeExpirationDate = activation.BarcodeExpirationDate });
                }
            });

            // Straight line cut in ten legs, at 5 km/h on foot and 15 km/h by bike.
            api.MapGet("itinerary", (HttpContext c, string profile) =>
            {
                if (!Enum.TryParse<RouteProfile>(profile, true, out var mode))
                    return Http.Error("Unknown profile.");
                double lat1 = c.Double("start-latitude"), lon1 = c.Double("start-longitude"), lat2 = c.Double("end-latitude"), lon2 = c.Double("end-longitude");
                var distance = Distance(lat1, lon1, lat2, lon2);
                return Http.Json(new ItineraryRoute
                {
                    Coordinates = Enumerable.Range(0, 11).Select(i => new CoordinatePoint(lat1 + (lat2 - lat1) * i / 10, lon1 + (lon2 - lon1) * i / 10)).ToList(),
                    Distance = Math.Round(distance),
                    Duration = TimeSpan.FromSeconds(Math.Round(distance / (mode == RouteProfile.Bike ? 15 : 5) * 3.6))
                });
            });
        }

        private static ProductActivationResult Activate(Store store, Customer me, ProductSeed product, UserContractInformation contract, string culture)
        {
            var now = DateTimeOffset.UtcNow;
            var activation = new ProductActivationResult
            {
                ActivationId = store.NextId(),
                ProductId = product.Id,
                Name = product.NameIn(culture),
                ContractId = (int)(contract?.Id ?? 0),
                RemainingActivationCount = contract?.RemainingActivationCount,
                ActivatedAt = now,
                ValidUntil = now.AddMinutes(product.ValidityMinutes),
                PassengerCount = 1
            };
            store.NewBarcode(activation);
            me.Activations.Add(activation);
            return activation;
        }

        /// <summary>Great-circle distance in metres.</summary>
        public static double Distance(double lat1, double lon1, double lat2, double lon2)
        {
            double Rad(double x) => x * Math.PI / 180;
            var a = Math.Pow(Math.Sin(Rad(lat2 - lat1) / 2), 2) + Math.Cos(Rad(lat1)) * Math.Cos(Rad(lat2)) * Math.Pow(Math.Sin(Rad(lon2 - lon1) / 2), 2);
            return 6371000 * 2 * Math.Asin(Math.Sqrt(a));
        }
    }
}
