// Stands in for the ticketing server that the app calls at IProvideMTicketInformation.MTicketUri
// (identity/token and the api/ calls), plus the outside address search of the resident form.
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Braverix.MTicket.Shared.Http;
using Braverix.MTicket.Shared.Payment;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;

namespace Backend
{
    public static class BackendApp
    {
        public static void Main(string[] args) => Build(args).Run();

        /// <summary>
        /// Builds the server; a test passes configure (e.g. b => b.WebHost.UseTestServer()) and
        /// reaches the state with app.Services.GetRequiredService&lt;Store&gt;().
        /// </summary>
        public static WebApplication Build(string[] args, Action<WebApplicationBuilder> configure = null)
        {
            var builder = WebApplication.CreateBuilder(args);
            builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
            configure?.Invoke(builder);
            var store = new Store(Path.Combine(AppContext.BaseDirectory, "Data"));
            builder.Services.AddSingleton(store);
            var app = builder.Build();
            store.Log = app.Logger;
            app.Logger.LogInformation("BLE CA public key (GET /test/ca-public-key): {Key}", store.Ca.PublicKeyBase64);
            app.MapGet("test/ca-public-key", () => Results.Text(store.Ca.PublicKeyBase64));

            // Every api/ call needs a live bearer token from identity/token.
            var api = app.MapGroup("api").AddEndpointFilter(async (context, next) =>
            {
                var header = context.HttpContext.Request.Headers.Authorization.ToString();
                var token = header.StartsWith("bearer ", StringComparison.OrdinalIgnoreCase) ? header.Substring(7).Trim() : null;
                lock (store)
                {
                    if (token == null || !store.Tokens.TryGetValue(token, out var entry) || entry.ExpiresAt < DateTimeOffset.UtcNow
                        || !store.Customers.TryGetValue(entry.CustomerId, out var customer))
                        return Results.Unauthorized();
                    // A removed account's tokens (e.g. on its other phones) are refused with 403.
                    if (customer.Deleted)
                        return Results.StatusCode(403);
                    context.HttpContext.Items[typeof(Customer)] = customer;
                }
                return await next(context);
            });
            AccountEndpoints.Map(app, api, store);
            TransportEndpoints.Map(api, store);
            ParkingEndpoints.Map(api, store);
            PaymentEndpoints.Map(app, api, store);
            return app;
        }
    }

    /// <summary>Bodies as the app reads and writes them: default Newtonsoft settings, "application/json".</summary>
    public static class Http
    {
        public static IResult Json(object value, int status = 200) =>
            Results.Text(JsonConvert.SerializeObject(value), "application/json", null, status);

        /// <summary>400 with the message the app shows (BusinessException).</summary>
        public static IResult Error(string message) => Json(new BusinessErrorMessage { Message = message }, 400);

        /// <summary>402 with the code the app turns into CardDeclinedException.</summary>
        public static IResult Declined(string code) => Json(new PaymentErrorMessage { Code = code }, 402);

        public static async Task<T> Body<T>(this HttpContext context)
        {
            var text = await new StreamReader(context.Request.Body).ReadToEndAsync();
            return JsonConvert.DeserializeObject<T>(text);
        }

        public static Customer Customer(this HttpContext context) => (Customer)context.Items[typeof(Customer)];

        /// <summary>"fr" when the app asks for French first, else "en".</summary>
        public static string Culture(this HttpContext context) =>
            context.Request.Headers.AcceptLanguage.ToString().TrimStart().StartsWith("fr", StringComparison.OrdinalIgnoreCase) ? "fr" : "en";

        public static double Double(this HttpContext context, string name) =>
            double.Parse(context.Request.Query[name].ToString(), System.Globalization.CultureInfo.InvariantCulture);
    }
}
