// Stands in for the ticketing server's sign-in, account, resident profile, review, app version,
// gate and push installation calls, and for the outside address search (path /search/).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using braverix.acesscontrol.crypto;
using Braverix.MTicket.Shared.Account;
using Braverix.MTicket.Shared.AppVersion;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json.Linq;
using SubscriptionRequest = Braverix.MTicket.Shared.Account.CustomerSubscriptionRequest.CustomerSubscriptionRequest;

namespace Backend
{
    public static class AccountEndpoints
    {
        public static void Map(WebApplication app, RouteGroupBuilder api, Store store)
        {
            // OAuth password grant: an unknown username creates the device account and its
            // customer; a known one must give the same password. A sent ble_puk gets a
            // certificate signed by the CA.
            app.MapPost("identity/token", async (HttpContext c) =>
            {
                var form = await c.Request.ReadFormAsync();
                string username = form["username"], password = form["password"], puk = form["ble_puk"];
                if (form["grant_type"] != "password")
                    return Http.Json(new { error = "unsupported_grant_type" }, 400);
                if (string.IsNullOrEmpty(username) || string.IsNullOrEmpty(password))
                    return Http.Json(new { error = "invalid_request" }, 400);
                lock (store)
                {
                    if (!store.Devices.TryGetValue(username, out var device))
                        store.Devices[username] = device = new DeviceAccount { Username = username, Password = password, CustomerId = store.NewCustomer().Id };
                    else if (device.Password != password)
                        return Http.Json(new { error = "invalid_grant" }, 400);
                    var customer = store.Customers[device.CustomerId];
                    // The account was removed: the app makes a new device account on 409.
                    if (customer.Deleted)
                        return Results.Conflict();
                    string certificate = null;
                    if (!string.IsNullOrEmpty(puk))
                    {
                        byte[] publicKey;
                        try { publicKey = Convert.FromBase64String(puk); }
                        catch (FormatException) { return Http.Json(new { error = "invalid_request" }, 400); }
                        certificate = Convert.ToBase64String(Certificate.Create(store.Ca.PrivateKey, (uint)customer.Id, publicKey, DateTime.UtcNow + store.CertificateLifetime).ToByteArray());
                    }
                    return Http.Json(new
                    {
                        access_token = store.IssueToken(customer.Id),
                        token_type = "bearer",
                        expires_in = (int)store.TokenLifetime.TotalSeconds,
                        customer_id = customer.Id,
                        allow_experimental = customer.AllowExperimental,
                        request_review = !customer.HideReview,
                        ble_certificate = certificate
                    });
                }
            });

            api.MapGet("account/id", (HttpContext c) => Results.Text(c.Customer().Id.ToString()));
            api.MapGet("account/status", (HttpContext c) => { lock (store) return Http.Json(c.Customer().State); });

            // An address validated by another customer answers MailValidated (the app then offers a
            // transfer) unless ForceUpdate; otherwise a validation link is mailed.
            api.MapPost("account/mail", async (HttpContext c) =>
            {
                var request = await c.Body<RegisterMailRequest>();
                var address = request?.Address?.Trim().ToLowerInvariant();
                if (string.IsNullOrEmpty(address) || !address.Contains('@'))
                    return Http.Error("Invalid e-mail address.");
                lock (store)
                {
                    var me = c.Customer();
                    if (!request.ForceUpdate && Owner(store, address, me) != null)
                        return Http.Json(AccountState.MailValidated);
                    me.Mail = address;
                    me.State = AccountState.MailValidationPending;
                    me.MailCode = store.RandomHex(16);
                    store.Send(address, "Validate your e-mail", $"{c.Request.Scheme}://{c.Request.Host}/mail/validate?code={me.MailCode}");
                    return Http.Json(me.State);
                }
            });

            // The link in the validation mail; the address leaves any other customer that had it.
            app.MapGet("mail/validate", (string code) =>
            {
                lock (store)
                {
                    var customer = store.Customers.Values.FirstOrDefault(x => code != null && x.MailCode == code);
                    if (customer == null)
                        return Results.NotFound();
                    foreach (var other in store.Customers.Values.Where(x => x != customer && x.Mail == customer.Mail))
                    {
                        other.Mail = null;
                        other.State = AccountState.NoMailRegistered;
                    }
                    customer.MailCode = null;
                    customer.State = AccountState.MailValidated;
                    return Results.Text($"E-mail {customer.Mail} validated.");
                }
            });

            api.MapPost("account/transfer-request", async (HttpContext c) =>
            {
                var request = await c.Body<RegisterMailRequest>();
                lock (store)
                {
                    var me = c.Customer();
                    if (me.LockedUntil > DateTimeOffset.UtcNow)
                        return TooManyAttempts(c, me);
                    var owner = Owner(store, request?.Address?.Trim().ToLowerInvariant(), me);
                    if (owner == null)
                        return Http.Error("No account uses this e-mail address.");
                    if (CountAttempt(store, me))
                        return TooManyAttempts(c, me);
                    me.TransferTargetId = owner.Id;
                    me.TransferCode = store.RandomDigits(6);
                    me.State = AccountState.TransferValidationPending;
                    store.Send(owner.Mail, "Account transfer code", $"Your transfer code is {me.TransferCode}");
                    return Http.Json(me.State);
                }
            });

            // The right code moves this phone's device accounts to the account that owns the mail.
            api.MapPost("account/transfer-confirmation", async (HttpContext c) =>
            {
                var request = await c.Body<ConfirmTransferRequest>();
                lock (store)
                {
                    var me = c.Customer();
                    if (me.LockedUntil > DateTimeOffset.UtcNow)
                        return TooManyAttempts(c, me);
                    if (me.TransferCode == null || !store.Customers.TryGetValue(me.TransferTargetId.Value, out var target) || target.Deleted)
                        return Http.Error("No account transfer is pending.");
                    if (request?.TransferCode?.Trim() != me.TransferCode)
                        return CountAttempt(store, me) ? TooManyAttempts(c, me) : Http.Json(me.State);
                    foreach (var device in store.Devices.Values.Where(x => x.CustomerId == me.Id))
                        device.CustomerId = target.Id;
                    me.TransferCode = null;
                    me.State = AccountState.NoMailRegistered;
                    target.State = AccountState.TransferValidated;
                    return Http.Json(target.State);
                }
            });

            api.MapDelete("account", (HttpContext c) =>
            {
                lock (store)
                {
                    c.Customer().Deleted = true;
                    return Results.NoContent();
                }
            });

            api.MapGet("account/profile/userprofiles", (HttpContext c) =>
            {
                lock (store) return Http.Json(c.Customer().Profiles.Where(x => x.EndDate > DateTimeOffset.UtcNow).ToList());
            });
            api.MapGet("account/profile/userpicture", (HttpContext c) => { lock (store) return Http.Json(new CustomerPicture { Data = c.Customer().Picture }); });
            api.MapGet("account/profile/useraddress", (HttpContext c) =>
            {
                lock (store)
                {
                    var address = c.Customer().ProfileRequests.LastOrDefault()?.Request.Address;
                    return address == null ? Results.NoContent() : Http.Json(address);
                }
            });
            api.MapGet("account/profile/openrequestinformation", (HttpContext c) =>
            {
                lock (store)
                    return Http.Json(c.Customer().ProfileRequests.Select(x => x.Info).TakeLast(1).ToList());
            });
            // A request may be made without a pending one and without a profile running past a month.
            api.MapGet("account/profile/can-request", (HttpContext c) =>
            {
                lock (store)
                {
                    var me = c.Customer();
                    return me.ProfileRequests.Any(x => x.Info.State == CustomerProfileRequestState.Processing)
                        || me.Profiles.Any(x => x.EndDate > DateTimeOffset.UtcNow.AddMonths(1)) ? Results.NoContent() : Results.Ok();
                }
            });
            api.MapPost("account/profile/resident/request", async (HttpContext c) =>
            {
                var request = await c.Body<SubscriptionRequest>();
                var identity = request?.Identity;
                var types = request?.Attachements?.Where(x => x.Data?.Length > 0).Select(x => x.Type).ToList() ?? new List<DocumentTypes>();
                if (string.IsNullOrWhiteSpace(identity?.Name) || string.IsNullOrWhiteSpace(identity.FirstName) || string.IsNullOrWhiteSpace(identity.Email)
                    || identity.BirthDate > DateTime.Today || request.Address == null || string.IsNullOrWhiteSpace(request.Address.City))
                    return Http.Error("The identity or the address is incomplete.");
                if (!types.Contains(DocumentTypes.IdentityPicture) || !types.Contains(DocumentTypes.Identity) || !types.Contains(DocumentTypes.Residence)
                    || (identity.BirthDate > DateTime.Today.AddYears(-18) && !types.Contains(DocumentTypes.ParentalAuthorization)))
                    return Http.Error("A document is missing.");
                lock (store)
                {
                    var me = c.Customer();
                    if (me.ProfileRequests.Any(x => x.Info.State == CustomerProfileRequestState.Processing))
                        return Http.Error("A request is already being processed.");
                    me.ProfileRequests.Add(new ProfileRequest
                    {
                        Request = request,
                        Info = new CustomerProfileRequestInformation { State = CustomerProfileRequestState.Processing, ProfileType = CustomerProfileType.Resident, CreationDate = DateTimeOffset.UtcNow }
                    });
                    store.Log?.LogWarning("Resident request of customer {Id}: decide with POST /backoffice/customers/{Id}/profile-request", me.Id, me.Id);
                    return Results.Ok();
                }
            });
            // Back-office stand-in: body {"Accepted": true|false, "Comment": "..."}.
            app.MapPost("backoffice/customers/{id:int}/profile-request", async (HttpContext c, int id) =>
            {
                var decision = await c.Body<JObject>();
                lock (store)
                    return store.DecideProfileRequest(id, (bool?)decision?["Accepted"] ?? false, (string)decision?["Comment"]) ? Results.Ok() : Results.NotFound();
            });
            api.MapGet("documents/parental-authorization/pdf", () => Results.File(Pdf.Create(new[]
            {
                "Autorisation parentale / Parental authorization",
                "",
                "Je soussigné(e) / I, the undersigned: ______________________________",
                "représentant légal de / legal guardian of: _________________________",
                "né(e) le / born on: ____/____/________",
                "autorise sa demande de profil résident. / authorize the resident profile request.",
                "",
                "Fait à / At: ______________   le / on: ____/____/________",
                "Signature:"
            }), "application/pdf", "autorisation-parentale.pdf"));

            api.MapPost("request-review", async (HttpContext c) =>
            {
                var review = await c.Body<Braverix.MTicket.Shared.RequestReview.RequestReview>();
                lock (store)
                {
                    c.Customer().Reviews.Add(review);
                    c.Customer().HideReview |= review.Type == Braverix.MTicket.Shared.RequestReview.RequestReviewType.HideForever;
                    return Results.Ok();
                }
            });

            // The first rule whose "Below" version is above the app's gives the level.
            api.MapGet("app-version", (int major, int minor, int release) =>
            {
                var rule = store.Access.AppVersions.OrderBy(x => x.Below).FirstOrDefault(x => new Version(major, minor, release) < x.Below);
                return Http.Json(new ApplicationUpdateLevelResult { UpdatePriority = rule?.Priority ?? ApplicationUpdatePriority.Optional, MandatoryUpdateDate = rule?.Deadline });
            });

            // 200 opened, 204 refused (no live travel ticket); an offline gate gives 504, so the
            // app falls back to Bluetooth.
            api.MapPost("access-control/{type:int}/{id:int}/open", (HttpContext c, int type, int id) =>
            {
                lock (store)
                {
                    var gate = store.Access.Gates.FirstOrDefault(x => x.Type == type && x.Id == id);
                    if (gate == null)
                        return Results.NotFound();
                    if (!gate.Online)
                        return Results.StatusCode(504);
                    if (gate.NeedsTicket && !c.Customer().Activations.Any(x => x.ValidUntil > DateTimeOffset.UtcNow))
                        return Results.NoContent();
                    gate.Openings++;
                    return Results.Ok();
                }
            });

            app.MapPut("api/notifications/installations", async (HttpContext c) =>
            {
                var installation = await c.Body<JObject>();
                var id = (string)installation?["InstallationId"];
                if (string.IsNullOrEmpty(id))
                    return Http.Error("InstallationId is required.");
                lock (store) store.Installations[id] = installation;
                return Results.NoContent();
            });
            app.MapDelete("api/notifications/installations/{id}", (string id) =>
            {
                lock (store) return store.Installations.Remove(id) ? Results.NoContent() : Results.NotFound();
            });

            // Same shape as the outside address search: GeoJSON features nearest to lat/lon whose
            // label holds every word of q, accents and case aside.
            app.MapGet("search/", (HttpContext c, string q, string type, int? limit) =>
            {
                static string Fold(string text) => new string(text.Normalize(NormalizationForm.FormD)
                    .Where(x => CharUnicodeInfo.GetUnicodeCategory(x) != UnicodeCategory.NonSpacingMark).ToArray()).ToLowerInvariant();
                var words = Fold(q ?? "").Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
                var lat = c.Request.Query.ContainsKey("lat") ? c.Double("lat") : 0;
                var lon = c.Request.Query.ContainsKey("lon") ? c.Double("lon") : 0;
                var features = store.Addresses
                    .Where(x => type == null || (string)x["type"] == type)
                    .Where(x => words.All(w => Fold($"{x["name"]} {x["postcode"]} {x["city"]}").Contains(w)))
                    .OrderBy(x => Math.Pow((double)x["latitude"] - lat, 2) + Math.Pow((double)x["longitude"] - lon, 2))
                    .Take(limit ?? 5)
                    .Select(x => new JObject
                    {
                        ["type"] = "Feature",
                        ["geometry"] = new JObject { ["type"] = "Point", ["coordinates"] = new JArray(x["longitude"], x["latitude"]) },
                        ["properties"] = new JObject(x.Properties().Where(p => p.Name != "latitude" && p.Name != "longitude")) { ["label"] = $"{x["name"]} {x["postcode"]} {x["city"]}" }
                    });
                return Http.Json(new JObject { ["type"] = "FeatureCollection", ["features"] = new JArray(features), ["query"] = q });
            });
        }

        /// <summary>Another live customer whose validated e-mail is this address.</summary>
        private static Customer Owner(Store store, string address, Customer me) =>
            store.Customers.Values.FirstOrDefault(x => x != me && !x.Deleted && address != null && x.Mail == address
                && (x.State == AccountState.MailValidated || x.State == AccountState.TransferValidated));

        /// <summary>Counts a transfer request or a wrong code; the last allowed one locks transfers for a while.</summary>
        private static bool CountAttempt(Store store, Customer me)
        {
            if (++me.TransferAttempts < store.MaxTransferAttempts)
                return false;
            me.TransferAttempts = 0;
            me.LockedUntil = DateTimeOffset.UtcNow + store.TransferLockTime;
            return true;
        }

        private static IResult TooManyAttempts(HttpContext c, Customer me)
        {
            c.Response.Headers.RetryAfter = me.LockedUntil.ToString("R");
            return Results.StatusCode(429);
        }
    }
}
