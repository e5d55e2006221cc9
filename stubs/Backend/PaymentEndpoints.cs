// Stands in for the ticketing server's cards, payments, history and receipts, bike rental calls,
// the card processor (card form page and card token) and the bike station kiosk.
using System;
using System.Collections.Generic;
using System.Linq;
using Braverix.MTicket.Shared.BikeRental;
using Braverix.MTicket.Shared.Payment;
using Braverix.MTicket.Shared.Transaction;
using Braverix.MTicket.Shared.Transport;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Newtonsoft.Json.Linq;

namespace Backend
{
    public static class PaymentEndpoints
    {
        public static void Map(WebApplication app, RouteGroupBuilder api, Store store)
        {
            // Card processor stand-in: the page the app's WebView loads; savetoken posts the
            // fields to the token call below.
            app.MapGet("api/credit-cards/stripeIFrame", () => Results.Content(CardPage, "text/html"));

            // Form fields number, exp_month, exp_year (2 or 4 digits), cvc, name →
            // {id, last4, brand, exp_month, exp_year, name}, or {code, message} with 400 / 402.
            app.MapPost("api/credit-cards/token", async (HttpContext c) =>
            {
                var form = await c.Request.ReadFormAsync();
                var number = new string(form["number"].ToString().Where(char.IsDigit).ToArray());
                string cvc = form["cvc"].ToString().Trim(), name = form["name"];
                if (number.Length == 0 || !int.TryParse(form["exp_month"], out var month) || !int.TryParse(form["exp_year"], out var year) || cvc.Length == 0)
                    return CardError(400, "missing_field", "The card number, expiry and CVC are required.");
                year += year < 100 ? 2000 : 0;
                if (number.Length < 12 || number.Length > 19 || !Luhn(number))
                    return CardError(402, "incorrect_number", "Your card number is incorrect.");
                if (month < 1 || month > 12)
                    return CardError(402, "invalid_expiry_month", "Your card's expiration month is invalid.");
                if (new DateTime(year, month, 1).AddMonths(1) <= DateTime.UtcNow)
                    return CardError(402, "expired_card", "Your card has expired.");
                if (cvc.Length < 3 || cvc.Length > 4 || !cvc.All(char.IsDigit))
                    return CardError(402, "invalid_cvc", "Your card's security code is invalid.");
                // Only Visa, American Express and MasterCard are recognised here. Stripe also
                // names Discover, JCB, Diners Club and UnionPay cards, which this stub reports as
                // Unknown.
                var brand = number[0] == '4' ? "Visa" : number.StartsWith("34") || number.StartsWith("37") ? "American Express"
                    : (number[0] == '5' && number[1] >= '1' && number[1] <= '5') || (number[0] == '2' && number[1] >= '2' && number[1] <= '7') ? "MasterCard" : "Unknown";
                lock (store)
                {
                    var token = new CardToken { Id = "tok_" + store.RandomHex(12), Last4 = number.Substring(number.Length - 4), Brand = brand, ExpMonth = month, ExpYear = year, Name = name };
                    store.CardTokens[token.Id] = token;
                    return Http.Json(new { id = token.Id, last4 = token.Last4, brand, exp_month = month, exp_year = year, name });
                }
            });

            api.MapGet("credit-cards", (HttpContext c) => { lock (store) return Http.Json(c.Customer().Cards); });
            // The newest card becomes the default one.
            api.MapPost("credit-cards", async (HttpContext c) =>
            {
                var request = await c.Body<CreateCreditCard>();
                lock (store)
                {
                    if (!store.CardTokens.TryGetValue(request?.Token ?? "", out var token) || token.Used)
                        return Http.Declined("invalid_token");
                    token.Used = true;
                    var me = c.Customer();
                    me.Cards.ForEach(x => x.IsDefault = false);
                    var card = new CreditCard
                    {
                        Id = store.NextId(),
                        Brand = token.Brand,
                        CreatedAt = DateTimeOffset.UtcNow,
                        ExpiresAt = new DateTimeOffset(token.ExpYear, token.ExpMonth, 1, 0, 0, 0, TimeSpan.Zero).AddMonths(1).AddSeconds(-1),
                        Last4Digits = token.Last4,
                        IsDefault = true
                    };
                    me.Cards.Add(card);
                    return Http.Json(card);
                }
            });
            api.MapDelete("credit-cards/{id:int}", (HttpContext c, int id) =>
            {
                lock (store)
                {
                    var cards = c.Customer().Cards;
                    if (cards.RemoveAll(x => x.Id == id) == 0)
                        return Results.NotFound();
                    if (cards.Any() && !cards.Any(x => x.IsDefault))
                        cards.Last().IsDefault = true;
                    return Results.NoContent();
                }
            });

            // Travel tickets: one contract per order line, holding the product's trips times the quantity.
            api.MapPost("business-transaction-requests", async (HttpContext c) =>
            {
                var request = await c.Body<TransactionRequest>();
                lock (store)
                {
                    var me = c.Customer();
                    var now = DateTimeOffset.UtcNow;
                    var lines = (request?.Operations ?? new TransactionRequest.TransactionOperation[0]).Where(x => x.Quantity > 0)
                        .Select(x => (Operation: x, Product: store.Product(x.ProductId))).ToList();
                    if (!lines.Any())
                        return Http.Error("The order is empty.");
                    if (lines.Any(x => x.Product == null || x.Product.TypeId != ProductTypes.Travel || x.Product.Prices.Min(p => p.ApplicationDate) > now))
                        return Http.Error("A product is not on sale.");
                    var refused = Charge(store, me, request, lines.Sum(x => Math.Round(x.Product.Price, 2) * x.Operation.Quantity), false);
                    if (refused != null)
                        return refused;
                    var contracts = lines.Select(x => store.NewContract(me, x.Product, x.Operation.Quantity)).ToList();
                    return Http.Json(Record(store, me, contracts.Last().Id, lines.Select(x =>
                        (x.Product, Math.Round(x.Product.Price, 2) * x.Operation.Quantity, $"{x.Operation.Quantity} x {x.Product.NameIn(c.Culture())}")).ToArray()));
                }
            });

            // Bike rental pass: the deposit product is charged; 409 while a pass or a bike is still running.
            api.MapPost("business-transaction-bikerental-requests", async (HttpContext c) =>
            {
                var request = await c.Body<BikeRentalTransactionRequest>();
                lock (store)
                {
                    var me = c.Customer();
                    var now = DateTimeOffset.UtcNow;
                    if (me.BikeTicket?.EndValidityDate > now || me.Bikes.Any())
                        return Results.Conflict();
                    var deposit = store.Products.Products.First(x => x.TypeId == ProductTypes.BikeRentalDeposit);
                    var refused = Charge(store, me, request ?? new BikeRentalTransactionRequest(), deposit.Price, true);
                    if (refused != null)
                        return refused;
                    me.BikeTicket = new BikeRentalTicket { UserId = me.Id.ToString("D8"), Pin = store.RandomDigits(4), StartValidityDate = now, EndValidityDate = now.AddMinutes(deposit.ValidityMinutes) };
                    return Http.Json(Record(store, me, null, (deposit, deposit.Price, deposit.NameIn(c.Culture()))));
                }
            });

            api.MapGet("business-transactions/{id:int}/status", (HttpContext c, int id) =>
            {
                lock (store)
                {
                    var transaction = c.Customer().Transactions.FirstOrDefault(x => x.Id == id);
                    return transaction == null ? Results.NotFound() : Http.Json(new { Item1 = transaction.Status, Item2 = transaction.ContractId });
                }
            });
            // Only a transaction still waiting for its payment can be cancelled; the answer is its status.
            api.MapPost("business-transactions/{id:int}/cancellation", (HttpContext c, int id) =>
            {
                lock (store)
                {
                    var transaction = c.Customer().Transactions.FirstOrDefault(x => x.Id == id);
                    if (transaction == null)
                        return Results.NotFound();
                    if (transaction.Status == TransactionStatus.Pending || transaction.Status == TransactionStatus.WaitingFor3DSecureAuthentication)
                        transaction.Status = TransactionStatus.Refused;
                    return Http.Json(transaction.Status);
                }
            });
            api.MapGet("business-transactions", (HttpContext c, int skip, int take) =>
            {
                lock (store)
                    return Http.Json(c.Customer().Transactions.OrderByDescending(x => x.Date).Skip(skip).Take(take)
                        .Select(x => new CustomerTransaction { Id = x.Id, Date = x.Date, Operations = x.Operations }).ToList());
            });

            api.MapGet("receipt/downloadReceipt", (HttpContext c, int transactionId) =>
            {
                lock (store)
                {
                    var transaction = c.Customer().Transactions.FirstOrDefault(x => x.Id == transactionId);
                    return transaction == null ? Results.NotFound() : Results.File(Pdf.Create(Receipt(c.Customer(), transaction)), "application/pdf", $"receipt-{transactionId}.pdf");
                }
            });
            // Dates come without offset, as Paris local times.
            api.MapGet("receipt/history", (HttpContext c, DateTime startDate, DateTime endDate) =>
            {
                lock (store)
                {
                    var transactions = c.Customer().Transactions.Where(x => TimeZoneInfo.ConvertTime(x.Date, Store.Paris).DateTime >= startDate
                        && TimeZoneInfo.ConvertTime(x.Date, Store.Paris).DateTime <= endDate).OrderBy(x => x.Date).ToList();
                    if (!transactions.Any())
                        return Results.NotFound();
                    var lines = new List<string> { $"Historique / History {startDate:dd/MM/yyyy} - {endDate:dd/MM/yyyy}", "" };
                    transactions.ForEach(x => lines.AddRange(Receipt(c.Customer(), x).Skip(1).Append("")));
                    lines.Add($"Total: {transactions.Sum(x => x.Operations.Sum(o => o.Amount)):0.00} EUR");
                    return Results.File(Pdf.Create(lines), "application/pdf", "history.pdf");
                }
            });

            api.MapGet("bike-rental/stations", () => { lock (store) return Http.Json(store.BikeStations); });
            api.MapGet("bike-rental/ticket", (HttpContext c) =>
            {
                lock (store)
                {
                    var ticket = c.Customer().BikeTicket;
                    return ticket?.EndValidityDate > DateTimeOffset.UtcNow ? Http.Json(ticket) : Results.NoContent();
                }
            });
            api.MapGet("bike-rental/in-use-bikes", (HttpContext c) =>
            {
                lock (store) return Http.Json(c.Customer().Bikes.Select(x => new { x.Id, CurrentAmount = BikeAmount(store, x) }).ToList());
            });
            api.MapGet("bike-rental/estimate-amount", (HttpContext c) => { lock (store) return Http.Json(c.Customer().Bikes.Sum(x => BikeAmount(store, x))); });

            // Bike station kiosk stand-in: body {"UserId": "...", "Pin": "...."} unlocks a bike.
            app.MapPost("kiosk/bike-stations/{id}/take", async (HttpContext c, string id) =>
            {
                var request = await c.Body<JObject>();
                lock (store)
                {
                    var station = store.BikeStations.FirstOrDefault(x => x.Id == id);
                    var customer = store.Customers.Values.FirstOrDefault(x => x.BikeTicket?.EndValidityDate > DateTimeOffset.UtcNow
                        && x.BikeTicket.UserId == (string)request?["UserId"] && x.BikeTicket.Pin == (string)request?["Pin"]);
                    if (station == null || customer == null)
                        return Results.NotFound();
                    if (station.AvailableBikes == 0)
                        return Results.Conflict();
                    station.AvailableBikes--;
                    station.FreeSlots++;
                    var bike = new Bike { Id = $"{station.Id}-{store.NextId()}", StartDate = DateTimeOffset.UtcNow };
                    customer.Bikes.Add(bike);
                    return Http.Json(bike);
                }
            });
        }

        /// <summary>
        /// Checks the card for a charge of amount and answers the refusal, or null when it is paid.
        /// A zero amount needs no card unless cardRequired. Without AcceptPayments every charge is
        /// declined.
        /// </summary>
        public static IResult Charge(Store store, Customer me, TransactionRequestBase request, decimal amount, bool cardRequired)
        {
            if (amount <= 0 && !cardRequired)
                return null;
            DateTimeOffset expiresAt;
            CardToken token = null;
            if (request.CreditCardId != null)
            {
                var card = me.Cards.FirstOrDefault(x => x.Id == request.CreditCardId);
                if (card == null)
                    return Http.Error("Unknown payment card.");
                expiresAt = card.ExpiresAt;
            }
            else if (request.UnsavedCreditCard != null)
            {
                if (!store.CardTokens.TryGetValue(request.UnsavedCreditCard.Token ?? "", out token) || token.Used)
                    return Http.Declined("invalid_token");
                expiresAt = new DateTimeOffset(token.ExpYear, token.ExpMonth, 1, 0, 0, 0, TimeSpan.Zero).AddMonths(1);
            }
            else
                return Http.Error("A payment card is required.");
            if (expiresAt < DateTimeOffset.UtcNow)
                return Http.Declined("expired_card");
            if (!store.AcceptPayments)
                return Http.Declined("card_declined");
            // A card token pays once.
            if (token != null)
                token.Used = true;
            return null;
        }

        /// <summary>Records a paid transaction for the history and receipts.</summary>
        public static PaymentResult Record(Store store, Customer me, long? contractId, params (ProductSeed Product, decimal Amount, string Line)[] lines)
        {
            var transaction = new Transaction
            {
                Id = store.NextId(),
                Date = DateTimeOffset.UtcNow,
                Status = TransactionStatus.Paid,
                ContractId = contractId,
                Operations = lines.Select(x => new CustomerTransactionOperation { ProductType = x.Product.TypeId, Amount = x.Amount }).ToList(),
                Lines = lines.Select(x => $"{x.Line}: {x.Amount:0.00} EUR").ToList()
            };
            me.Transactions.Add(transaction);
            return new PaymentResult { TransactionId = transaction.Id };
        }

        private static IEnumerable<string> Receipt(Customer me, Transaction transaction) =>
            new[] { "Reçu / Receipt", $"Client / Customer {me.Id}", $"Transaction {transaction.Id} - {TimeZoneInfo.ConvertTime(transaction.Date, Store.Paris):dd/MM/yyyy HH:mm}" }
                .Concat(transaction.Lines)
                .Append($"Total: {transaction.Operations.Sum(x => x.Amount):0.00} EUR");

        /// <summary>Each started hour after the first two free ones (as the app's order page says) at the hourly product's price.</summary>
        private static decimal BikeAmount(Store store, Bike bike) =>
            (decimal)Math.Max(0, Math.Ceiling((DateTimeOffset.UtcNow - bike.StartDate).TotalHours) - 2) * store.Products.Products.First(x => x.TypeId == ProductTypes.BikeRentalHour).Price;

        /// <summary>
        /// Errors come back flat as {code, message}, unlike Stripe, which nests them in an error
        /// object that also carries a type.
        /// </summary>
        private static IResult CardError(int status, string code, string message) => Http.Json(new { code, message }, status);

        private static bool Luhn(string number) =>
            number.Reverse().Select((x, i) => (x - '0') * (i % 2 == 1 ? 2 : 1)).Sum(x => x > 9 ? x - 9 : x) % 10 == 0;

        private const string CardPage = @"<!DOCTYPE html>
<html><head><meta charset=""utf-8""><meta name=""viewport"" content=""width=device-width""></head>
<body>
<input id=""number"" placeholder=""Card number"" inputmode=""numeric"">
<input id=""exp"" placeholder=""MM/YY"">
<input id=""cvc"" placeholder=""CVC"" inputmode=""numeric"">
<script>
var running = false, token = '', error = '', card = {};
function field(id) { return document.getElementById(id).value; }
function savetoken(name) {
    running = true; token = ''; error = ''; card = {};
    var exp = field('exp').split('/');
    var body = new URLSearchParams({ number: field('number'), exp_month: exp[0] || '', exp_year: exp[1] || '', cvc: field('cvc'), name: name });
    fetch('token', { method: 'POST', body: body })
        .then(function (r) { return r.json().then(function (j) { if (r.ok) { card = j; token = j.id; } else { error = JSON.stringify(j); } }); })
        .catch(function (e) { error = JSON.stringify({ code: 'network_error', message: String(e) }); })
        .then(function () { running = false; });
}
function IsRunning() { return running ? 'true' : 'false'; }
function GetToken() { return token; }
function GetErrorMessage() { return error; }
function GetLast4() { return card.last4 || ''; }
function GetCardName() { return card.name || ''; }
function GetExp_month() { return card.exp_month ? String(card.exp_month) : ''; }
function GetExp_year() { return card.exp_year ? String(card.exp_year) : ''; }
</script>
</body></html>";
    }
}
