// Stands in for the ticketing server's storage: customers and everything they bought, held in
// memory, and the seed data read from Data/*.json at start.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using braverix.acesscontrol.crypto;
using Braverix.MTicket.Shared.Account;
using Braverix.MTicket.Shared.BikeRental;
using Braverix.MTicket.Shared.ConfigVersion;
using Braverix.MTicket.Shared.Parking;
using Braverix.MTicket.Shared.Payment;
using Braverix.MTicket.Shared.Transaction;
using Braverix.MTicket.Shared.Transport;
using Braverix.MTicket.Shared.Vehicle;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SubscriptionRequest = Braverix.MTicket.Shared.Account.CustomerSubscriptionRequest.CustomerSubscriptionRequest;

namespace Backend
{
    /// <summary>
    /// The whole server state; every endpoint locks this object while it reads or changes it.
    /// Tests hosting the server in process reach it through the service provider.
    /// </summary>
    public class Store
    {
        public static readonly TimeZoneInfo Paris = TimeZoneInfo.FindSystemTimeZoneById("Europe/Paris");

        public Store(string dataFolder)
        {
            T Read<T>(string name) => JsonConvert.DeserializeObject<T>(File.ReadAllText(Path.Combine(dataFolder, name)));
            Products = Read<ProductsSeed>("products.json");
            Transport = Read<TransportSeed>("transport.json");
            Parking = Read<ParkingSeed>("parking.json");
            BikeStations = Read<List<BikeRentalStation>>("bikes.json");
            BikeStations.ForEach(x => x.FreeSlots = x.TotalSlots - x.AvailableBikes);
            Addresses = Read<List<JObject>>("addresses.json");
            Access = Read<AccessSeed>("access.json");
        }

        /// <summary>
        /// Payments are declined (402 card_declined) until a test's own code sets this; no
        /// endpoint, start option, setting or environment variable changes it.
        /// </summary>
        public bool AcceptPayments { get; set; }

        /// <summary>CA key pair made at start; it signs the BLE certificates given at sign-in.</summary>
        public KeyPair Ca { get; } = SignatureProvider.GenerateKeyPair();

        /// <summary>Whether new customers may use experimental features (bike park gate); setting MTICKET_EXPERIMENTAL=on.</summary>
        public bool ExperimentalForNewCustomers { get; set; } = Environment.GetEnvironmentVariable("MTICKET_EXPERIMENTAL") == "on";
        public TimeSpan TokenLifetime { get; set; } = TimeSpan.FromHours(1);
        public TimeSpan CertificateLifetime { get; set; } = TimeSpan.FromDays(365);
        public TimeSpan BarcodeLifetime { get; set; } = TimeSpan.FromMinutes(30);
        public int MaxTransferAttempts { get; set; } = 5;
        public TimeSpan TransferLockTime { get; set; } = TimeSpan.FromMinutes(15);
        public DateTimeOffset StartedAt { get; } = DateTimeOffset.UtcNow;
        public ILogger Log { get; set; }

        public ProductsSeed Products { get; }
        public TransportSeed Transport { get; }
        public ParkingSeed Parking { get; }
        public List<BikeRentalStation> BikeStations { get; }
        public List<JObject> Addresses { get; }
        public AccessSeed Access { get; }

        public Dictionary<string, DeviceAccount> Devices { get; } = new Dictionary<string, DeviceAccount>();
        public Dictionary<int, Customer> Customers { get; } = new Dictionary<int, Customer>();
        public Dictionary<string, (int CustomerId, DateTimeOffset ExpiresAt)> Tokens { get; } = new Dictionary<string, (int, DateTimeOffset)>();
        public Dictionary<string, CardToken> CardTokens { get; } = new Dictionary<string, CardToken>();
        public Dictionary<string, JObject> Installations { get; } = new Dictionary<string, JObject>();
        /// <summary>Mails the server sent (validation links, transfer codes), newest last.</summary>
        public List<Mail> Outbox { get; } = new List<Mail>();

        private readonly byte[] _barcodeKey = RandomNumberGenerator.GetBytes(32);
        private int _lastId = 1000;

        public int NextId() => ++_lastId;

        public string RandomDigits(int count) =>
            string.Concat(Enumerable.Range(0, count).Select(_ => RandomNumberGenerator.GetInt32(10)));

        public string RandomHex(int bytes) => Convert.ToHexString(RandomNumberGenerator.GetBytes(bytes)).ToLowerInvariant();

        public Customer NewCustomer()
        {
            var customer = new Customer { Id = NextId(), AllowExperimental = ExperimentalForNewCustomers };
            Customers[customer.Id] = customer;
            return customer;
        }

        public string IssueToken(int customerId)
        {
            var token = RandomHex(32);
            Tokens[token] = (customerId, DateTimeOffset.UtcNow + TokenLifetime);
            return token;
        }

        public void Send(string to, string subject, string body)
        {
            Outbox.Add(new Mail(to, subject, body));
            Log?.LogWarning("Mail to {To}: {Subject}: {Body}", to, subject, body);
        }

        public ProductSeed Product(int id) => Products.Products.FirstOrDefault(x => x.Id == id);

        /// <summary>A bought travel contract: the product's trips times the quantity, usable for a year.</summary>
        public UserContractInformation NewContract(Customer customer, ProductSeed product, int quantity)
        {
            var contract = new UserContractInformation
            {
                Id = NextId(),
                ProductId = product.Id,
                State = "New",
                EndDate = DateTimeOffset.UtcNow.AddYears(1),
                IsMultiActivatable = product.MultiActivatable,
                RemainingActivationCount = product.Trips * quantity
            };
            customer.Contracts.Add(contract);
            return contract;
        }

        /// <summary>Barcode text: activation, product, passengers, expiry, a nonce and a keyed MAC over them.</summary>
        public void NewBarcode(ProductActivationResult activation)
        {
            var expiry = DateTimeOffset.UtcNow + BarcodeLifetime;
            activation.BarcodeExpirationDate = expiry < activation.ValidUntil ? expiry : activation.ValidUntil;
            var data = $"MT1:{activation.ActivationId}:{activation.ProductId}:{activation.PassengerCount}:{activation.BarcodeExpirationDate.Value.ToUnixTimeSeconds()}:{RandomHex(4)}";
            var mac = HMACSHA256.HashData(_barcodeKey, Encoding.UTF8.GetBytes(data));
            activation.Barcode = data + ":" + Convert.ToBase64String(mac, 0, 16);
        }

        /// <summary>
        /// Free ride windows from the customer's live profiles: the current and next weekend (Paris
        /// time) for a weekend profile, the whole profile period for the others.
        /// </summary>
        public List<FreeRideTime> FreeRideTimes(Customer customer)
        {
            var now = DateTimeOffset.UtcNow;
            var product = Products.Products.FirstOrDefault(x => x.TypeId == ProductTypes.FreeETicket);
            var result = new List<FreeRideTime>();
            foreach (var profile in customer.Profiles.Where(x => x.EndDate > now && product != null))
            {
                var start = profile.StartDate ?? now;
                if (profile.Type != CustomerProfileType.ResidentGratuiteWeekend)
                {
                    result.Add(new FreeRideTime { ProductId = product.Id, StartDate = start, EndDate = profile.EndDate });
                    continue;
                }
                var today = TimeZoneInfo.ConvertTime(now, Paris).Date;
                var saturday = today.AddDays(-(((int)today.DayOfWeek + 1) % 7));
                for (var week = 0; week < 2; week++)
                {
                    var from = saturday.AddDays(7 * week);
                    var windowStart = new DateTimeOffset(from, Paris.GetUtcOffset(from));
                    var windowEnd = new DateTimeOffset(from.AddDays(2), Paris.GetUtcOffset(from.AddDays(2)));
                    if (windowEnd > now && windowEnd > start && windowStart < profile.EndDate)
                        result.Add(new FreeRideTime { ProductId = product.Id, StartDate = windowStart > start ? windowStart : start, EndDate = windowEnd < profile.EndDate ? windowEnd : profile.EndDate });
                }
            }
            return result;
        }

        /// <summary>
        /// Back-office decision on the customer's pending resident request: an accepted one gives
        /// a one-year profile and the request's ID photo as the customer picture.
        /// </summary>
        public bool DecideProfileRequest(int customerId, bool accepted, string comment)
        {
            if (!Customers.TryGetValue(customerId, out var customer))
                return false;
            var request = customer.ProfileRequests.LastOrDefault(x => x.Info.State == CustomerProfileRequestState.Processing);
            if (request == null)
                return false;
            request.Info.State = accepted ? CustomerProfileRequestState.Accepted : CustomerProfileRequestState.Refused;
            request.Info.DecisionDate = DateTimeOffset.UtcNow;
            request.Info.DecisionComment = comment;
            if (accepted)
            {
                customer.Profiles.RemoveAll(x => x.Type == request.Info.ProfileType);
                customer.Profiles.Add(new CustomerProfile { Type = request.Info.ProfileType, StartDate = DateTimeOffset.UtcNow, EndDate = DateTimeOffset.UtcNow.AddYears(1) });
                customer.Picture = request.Request.Attachements?.FirstOrDefault(x => x.Type == DocumentTypes.IdentityPicture)?.Data ?? customer.Picture;
            }
            return true;
        }
    }

    /// <summary>Product type ids (Product.TypeId) as the history icons group them.</summary>
    public static class ProductTypes
    {
        public const int Travel = 1, ParkingHours = 2, ParkingContract = 3, BikeRentalDeposit = 5, BikeRentalHour = 6, FreeETicket = 7;
    }

    public class DeviceAccount
    {
        public string Username { get; set; }
        public string Password { get; set; }
        public int CustomerId { get; set; }
    }

    public class Customer
    {
        public int Id { get; set; }
        public bool Deleted { get; set; }
        public bool AllowExperimental { get; set; }
        public bool HideReview { get; set; }
        public string Mail { get; set; }
        public AccountState State { get; set; } = AccountState.NoMailRegistered;
        public string MailCode { get; set; }
        public int? TransferTargetId { get; set; }
        public string TransferCode { get; set; }
        public int TransferAttempts { get; set; }
        public DateTimeOffset LockedUntil { get; set; }
        public List<UserContractInformation> Contracts { get; } = new List<UserContractInformation>();
        public List<ProductActivationResult> Activations { get; } = new List<ProductActivationResult>();
        public List<CreditCard> Cards { get; } = new List<CreditCard>();
        public List<Transaction> Transactions { get; } = new List<Transaction>();
        public List<VehicleResult> Vehicles { get; } = new List<VehicleResult>();
        public List<ParkingTicket> ParkingTickets { get; } = new List<ParkingTicket>();
        public BikeRentalTicket BikeTicket { get; set; }
        public List<Bike> Bikes { get; } = new List<Bike>();
        public List<CustomerProfile> Profiles { get; } = new List<CustomerProfile>();
        public List<ProfileRequest> ProfileRequests { get; } = new List<ProfileRequest>();
        public byte[] Picture { get; set; }
        public List<Braverix.MTicket.Shared.RequestReview.RequestReview> Reviews { get; } = new List<Braverix.MTicket.Shared.RequestReview.RequestReview>();
    }

    public class Transaction : CustomerTransaction
    {
        public TransactionStatus Status { get; set; }
        public long? ContractId { get; set; }
        /// <summary>Receipt lines: product name, quantity and amount.</summary>
        public List<string> Lines { get; set; }
    }

    public class ProfileRequest
    {
        public CustomerProfileRequestInformation Info { get; set; }
        public SubscriptionRequest Request { get; set; }
    }

    public class CardToken
    {
        public string Id { get; set; }
        public string Last4 { get; set; }
        public string Brand { get; set; }
        public int ExpMonth { get; set; }
        public int ExpYear { get; set; }
        public string Name { get; set; }
        public bool Used { get; set; }
    }

    public record Mail(string To, string Subject, string Body);

    public class ProductsSeed
    {
        public int Version { get; set; }
        public List<ProductSeed> Products { get; set; }
    }

    /// <summary>A product with its names per culture, and how many trips and minutes it gives.</summary>
    public class ProductSeed
    {
        public int Id { get; set; }
        public int TypeId { get; set; }
        public Dictionary<string, string> Name { get; set; }
        public Dictionary<string, string> Description { get; set; }
        public List<ProductPrice> Prices { get; set; }
        public List<ProductUsablePeriod> UsablePeriods { get; set; } = new List<ProductUsablePeriod>();
        public int? DisplayOrder { get; set; }
        public int Trips { get; set; }
        public int ValidityMinutes { get; set; }
        public bool MultiActivatable { get; set; }

        public decimal Price => Prices.Where(x => x.ApplicationDate < DateTimeOffset.UtcNow).OrderByDescending(x => x.ApplicationDate).FirstOrDefault()?.Amount ?? 0;

        public string NameIn(string culture) => Name.TryGetValue(culture, out var name) ? name : Name["en"];

        public bool UsableAt(DateTimeOffset time)
        {
            var local = TimeZoneInfo.ConvertTime(time, Store.Paris);
            return !UsablePeriods.Any() || UsablePeriods.Any(x => x.DayOfWeek == local.DayOfWeek && local.TimeOfDay >= x.FromTime && local.TimeOfDay <= x.ToTime);
        }

        public Product ToProduct(string culture) => new Product
        {
            Id = Id,
            TypeId = TypeId,
            Name = NameIn(culture),
            Description = Description.TryGetValue(culture, out var description) ? description : Description["en"],
            SaleStartDate = Prices.Min(x => x.ApplicationDate),
            Prices = Prices,
            UsablePeriods = UsablePeriods,
            DisplayOrder = DisplayOrder
        };
    }

    public class TransportSeed
    {
        public int Version { get; set; }
        public List<StopSeed> Stops { get; set; }
        public List<LineSeed> Lines { get; set; }
    }

    public class StopSeed
    {
        public string Code { get; set; }
        public string Name { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    /// <summary>A line runs its stops in order (direction 0) and back (direction 1) every Headway minutes from First to Last.</summary>
    public class LineSeed
    {
        public string Route { get; set; }
        public int RouteType { get; set; }
        public List<string> Stops { get; set; }
        public int MinutesBetweenStops { get; set; }
        public TimeSpan First { get; set; }
        public TimeSpan Last { get; set; }
        public int Headway { get; set; }
    }

    public class ParkingSeed
    {
        public int Version { get; set; }
        public List<ZoneSeed> Zones { get; set; }
        public List<Asset> Assets { get; set; }
        public List<PmrBay> PmrBays { get; set; }
    }

    public class ZoneSeed
    {
        public string AreaType { get; set; }
        public int HourlyProductId { get; set; }
        public double PricePerHour { get; set; }
        public int MinMinutes { get; set; }
        public int MaxMinutes { get; set; }
        public int FreeMinutes { get; set; }
        public double FpsAmount { get; set; }
        public bool PmrFree { get; set; }
        public List<int> ContractProductIds { get; set; }

        /// <summary>Price of a stay: the minutes past the free time at the hourly rate, to the cent.</summary>
        public double Price(double minutes, double freeMinutes) => Math.Round(Math.Max(0, minutes - freeMinutes) * PricePerHour / 60, 2);
    }

    public class PmrBay
    {
        public string Id { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public bool? Occupied { get; set; }
    }

    public class AccessSeed
    {
        public List<Gate> Gates { get; set; }
        public List<VersionRule> AppVersions { get; set; }
    }

    public class Gate
    {
        public int Type { get; set; }
        public int Id { get; set; }
        public string Name { get; set; }
        /// <summary>False: the server cannot reach the gate, so the app falls back to Bluetooth.</summary>
        public bool Online { get; set; }
        public bool NeedsTicket { get; set; }
        public int Openings { get; set; }
    }

    public class VersionRule
    {
        public Version Below { get; set; }
        public Braverix.MTicket.Shared.AppVersion.ApplicationUpdatePriority Priority { get; set; }
        public DateTimeOffset? Deadline { get; set; }
    }
}
