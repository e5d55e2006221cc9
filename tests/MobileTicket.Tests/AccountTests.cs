/*
 * Drives the mobile app through an AppSession backed by an in-process Backend store, mixing screen
 * steps (session.Do with tap, type and dialog answers, which returns the rendered screen) with
 * direct calls on services taken from the ServiceLocator. Each test arranges server state by
 * editing the store under lock(store), then checks both the rendered text and the store's records.
 * Mail links are followed with a real HttpClient, and transfer codes are read from the store's
 * Outbox. Wait blocks on a service task and returns its result, so a task's exception reaches
 * Assert.Throws.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Backend;
using Braverix.MTicket.Shared.Transport;
using CommonServiceLocator;
using MobileTicket.Forms.Content.ViewModels.UserAccount;
using MobileTicket.Forms.Infrastructure.CustomException;
using MobileTicket.Forms.Services;
using MobileTicket.PhoneStandIn;
using Xunit;
using static MobileTicket.Tests.AppSession;

namespace MobileTicket.Tests
{
    /// <summary>
    /// The account: linking an e-mail, moving an existing account to this phone with its code,
    /// deleting it, and the purchase history with its receipts.
    /// </summary>
    public class AccountTests
    {
        [Fact]
        public void LinkingAnEmailAndTransferringAnAccountWithItsCode()
        {
            using var session = new AppSession();
            var store = session.Store;
            // A fresh session's store holds exactly one customer, the phone's own device account;
            // Single throws if there are more or none.
            var me = store.Customers.Values.Single();
            session.Do("tap MenuBtn");
            Assert.Contains(me.Id.ToString(), session.Do("tap My account"));

            // The form's check refuses an address without a domain; a valid one waits for its link.
            session.Do("tap Link an e-mail address");
            // "bob@example" has no dot in its domain, so the error appears while the address is
            // typed.
            Assert.Contains("Invalid e-mail address", session.Do("type E-mail address bob@example"));
            // Confirm does not submit an invalid address: the screen still shows the E-mail
            // address field.
            Assert.Contains("<E-mail address>", session.Do("tap Confirm"));
            session.Do("type E-mail address Bob@Example.com");
            var pending = session.Do("tap Confirm");
            Assert.Contains("bob@example.com", pending);
            Assert.Contains("Waiting for the confirmation of your e-mail address.", pending);
            // The mixed-case input reaches the store lowercased, with the account waiting for
            // validation.
            Assert.Equal((me.Mail, me.State), ("bob@example.com", Backend.AccountState.MailValidationPending));
            session.Do("OK");

            // Once the page is left it stops asking the server; coming back reads the state again.
            var left = (UserAccountDataViewModel)session.App.MainPage.Navigation.NavigationStack.Last().BindingContext;
            session.Do("back");
            using (var http = new HttpClient())
            {
                // The body of the last mail to the address is the link itself; fetching it
                // validates the address on the server.
                Task.Run(() => http.GetStringAsync(store.Outbox.Last(x => x.To == "bob@example.com").Body)).GetAwaiter().GetResult();
            }

            // The phone's loop runs for 17 seconds to give any polling on the left page time to
            // fire.
            var watch = Stopwatch.StartNew();
            while (watch.Elapsed < TimeSpan.FromSeconds(17))
            {
                Phone.RunOne(10);
            }

            // The left page still shows the pending message, so it stopped asking once left.
            Assert.Equal("Waiting for the confirmation of your e-mail address.", left.RegisterMailMessage);
            Assert.Contains("Your e-mail address is confirmed.", session.Do("tap My account"));

            // Another phone's account already holds this address, with a ticket.
            Customer other;
            // A one-year contract with a fresh id, so it can be found among this phone's tickets
            // after the transfer.
            var contract = new UserContractInformation { Id = store.NextId(), ProductId = 2, State = "New", EndDate = DateTimeOffset.UtcNow.AddYears(1), RemainingActivationCount = 10 };
            lock (store)
            {
                other = store.NewCustomer();
                other.Mail = "alice@example.com";
                other.State = Backend.AccountState.MailValidated;
                other.Contracts.Add(contract);
            }

            session.Do("tap Link an e-mail address");
            session.Do("type E-mail address alice@example.com");
            Assert.Contains("alice@example.com", session.Do("tap Confirm"));
            // The transfer code is the first run of six digits in the mail sent to the held
            // address.
            var code = Regex.Match(store.Outbox.Last(x => x.To == "alice@example.com").Body, @"\d{6}").Value;

            // A wrong code that is sure to differ from the real one: 000000, or 111111 when the
            // real code is 000000.
            session.Do("type Entry " + (code == "000000" ? "111111" : "000000"));
            Assert.Contains("Wrong code", session.Do("tap ConfirmTransferBtn"));
            session.Do("type Entry " + code);
            Assert.Contains("Your account has been transferred to this phone.", session.Do("tap ConfirmTransferBtn"));
            session.Do("OK");

            // This phone now signs in to the other account and has its tickets.
            Assert.Equal(other.Id, store.Devices.Values.Single().CustomerId);
            // The app's contract provider now lists the other account's ticket.
            Assert.Contains(ServiceLocator.Current.GetInstance<IProvideContracts>().Get(), x => x.Id == contract.Id);
            var account = session.Do("tap My account");
            Assert.Contains(other.Id.ToString(), account);
            Assert.Contains("Your e-mail address is confirmed.", account);
        }

        [Fact]
        public void AccountPageFollowsTheAccountState()
        {
            using var session = new AppSession();
            var store = session.Store;
            var me = store.Customers.Values.Single();
            var service = ServiceLocator.Current.GetInstance<IAccountService>();
            var page = ServiceLocator.Current.GetInstance<UserAccountDataViewModel>();

            Wait(page.DisplayCurrentUserAccountState());
            // Before any mail is linked there is no address, an empty message and no code entry
            // button.
            Assert.Equal((me.Id.ToString(), null, "", false), (page.CustomerKey, page.RegisteredMail, page.RegisterMailMessage, page.DisplayCodeEntryButton));

            Wait(service.ConfirmMail("bob@example.com"));
            Wait(page.DisplayCurrentUserAccountState());
            Assert.Equal(("bob@example.com", "Waiting for the confirmation of your e-mail address.", false),
                (page.RegisteredMail, page.RegisterMailMessage, page.DisplayCodeEntryButton));

            // The link of the mail validates the address; the next check shows it.
            var link = store.Outbox.Last(x => x.To == "bob@example.com").Body;
            using (var http = new HttpClient())
            {
                Task.Run(() => http.GetStringAsync(link)).GetAwaiter().GetResult();
            }

            Wait(page.CheckState());
            Assert.Equal(("Your e-mail address is confirmed.", false), (page.RegisterMailMessage, page.DisplayCodeEntryButton));

            // A transfer waiting for its code offers the code entry.
            lock (store)
            {
                var other = store.NewCustomer();
                other.Mail = "alice@example.com";
                other.State = Backend.AccountState.MailValidated;
            }

            // For an address held by a validated account, RequestTransfer returns false without
            // throwing, and the state becomes one waiting for the transfer code.
            Assert.False(Wait(service.RequestTransfer("alice@example.com")));
            Wait(page.DisplayCurrentUserAccountState());
            Assert.Equal(("alice@example.com", "Waiting for the transfer code.", true),
                (page.RegisteredMail, page.RegisterMailMessage, page.DisplayCodeEntryButton));
            page.EnterTransferCodeCommand.Execute(null);
            // Settle lets the navigation started by the command finish before the screen is
            // rendered.
            Phone.Settle();
            Assert.Contains("alice@example.com", session.Screen.Render());
        }

        [Fact]
        public void TooManyTransferAttemptsGiveTheRetryDelay()
        {
            using var session = new AppSession();
            var store = session.Store;
            var service = ServiceLocator.Current.GetInstance<IAccountService>();
            lock (store)
            {
                var other = store.NewCustomer();
                other.Mail = "alice@example.com";
                other.State = Backend.AccountState.MailValidated;
                // Two attempts are allowed, then a 90-second lock.
                store.MaxTransferAttempts = 2;
                store.TransferLockTime = TimeSpan.FromSeconds(90);
            }

            Assert.False(Wait(service.RequestTransfer("alice@example.com")));
            // The 90-second lock is shown as 2 minutes.
            var locked = "Too many attempts. Please try again in 2 minutes.";
            // After the request, one wrong code already gives the lock message, and a new request
            // is refused with the same message while the lock lasts.
            Assert.Equal(locked, Assert.Throws<BusinessException>(() => Wait(service.ConfirmTransfer("alice@example.com", "wrong", CancellationToken.None))).Message);
            Assert.Equal(locked, Assert.Throws<BusinessException>(() => Wait(service.RequestTransfer("alice@example.com"))).Message);
        }

        [Fact]
        public void DeletingCountsForbiddenAsDeletedAndOtherRefusalsAsFailures()
        {
            using var session = new AppSession();
            var store = session.Store;
            var me = store.Customers.Values.Single();
            var service = ServiceLocator.Current.GetInstance<IAccountService>();

            // The server has lost the phone's sign-in: refused, nothing is wiped.
            Dictionary<string, (int, DateTimeOffset)> tokens;
            lock (store)
            {
                // The tokens are copied before clearing so the phone's sign-in can be restored
                // once the refusal is checked.
                tokens = store.Tokens.ToDictionary(x => x.Key, x => x.Value);
                store.Tokens.Clear();
            }

            // Any exception type is accepted; only the refusal matters.
            Assert.ThrowsAny<Exception>(() => Wait(service.RemoveAccount()));
            // The stored sign-in is still present, so nothing was wiped.
            Assert.NotNull(Wait(Xamarin.Essentials.SecureStorage.GetAsync("API:AUTENTICATION")));
            lock (store)
            {
                foreach (var token in tokens)
                {
                    store.Tokens[token.Key] = token.Value;
                }
            }

            session.Do("tap MenuBtn");
            session.Do("tap My account");
            lock (store)
            {
                // Deleted meanwhile from the account's other phone: the server forbids it now.
                me.Deleted = true;
            }

            // Both screens are joined because the message may show after either the tap or the
            // confirmation.
            Assert.Contains("Your account has been deleted.", session.Do("tap Delete my account") + session.Do("Delete"));
            session.Do("Back");

            // The phone's data is wiped and the next call signs in as a new device account.
            var fresh = store.Customers.Values.Single(x => x.Id != me.Id);
            Assert.Equal(2, store.Devices.Count);
            Assert.Equal(fresh.Id.ToString(), Wait(service.GetUserIdAsync()));
            Assert.Contains(fresh.Id.ToString(), session.Screen.Render());
        }

        [Fact]
        public void HistoryIsListedPageByPageWithReceipts()
        {
            using var session = new AppSession();
            var store = session.Store;
            var me = store.Customers.Values.Single();
            // Products cycle by i % 3: i = 0 gives 1, i = 1 gives 21, i = 2 gives 31, then again.
            var types = new[] { 1, 21, 31 };
            lock (store)
            {
                for (var i = 0; i < 23; i++)
                {
                    var product = store.Product(types[i % 3]);
                    // Amount is i + 0.5, so the first three records cost 0.50, 1.50 and 2.50.
                    PaymentEndpoints.Record(store, me, null, (product, i + 0.5m, product.NameIn("en")));
                    // Each record is dated i minutes ago, so i = 0 is the newest and is listed as
                    // row 1.
                    me.Transactions.Last().Date = DateTimeOffset.UtcNow.AddMinutes(-i);
                }
            }

            // Counts list rows: lines that start with spaces, a number and ")".
            int Rows(string screen) => Regex.Matches(screen, @"^\s+\d+\) ", RegexOptions.Multiline).Count;
            session.Do("tap MenuBtn");
            var first = session.Do("tap My transactions");
            // The first page holds 10 rows: the three newest are product 1 (IconTravel), 21
            // (IconParking) and 31 (BikeSharing).
            Assert.Equal(10, Rows(first));
            Assert.Matches(@"1\) \d\d/\d\d · 0\.50 € · IconTravel", first);
            Assert.Matches(@"2\) \d\d/\d\d · 1\.50 € · IconParking", first);
            Assert.Matches(@"3\) \d\d/\d\d · 2\.50 € · BikeSharing", first);
            // Each show adds up to 10 rows: 20, then the last 3 make 23, and a further show adds
            // none.
            Assert.Equal(20, Rows(session.Do("show")));
            var all = session.Do("show");
            Assert.Equal(23, Rows(all));
            Assert.Contains("23) ", all);
            Assert.Equal(23, Rows(session.Do("show")));

            // A row's receipt and a period's history come as PDF files handed to the phone.
            var opened = Xamarin.Essentials.Launcher.Opened.Count;
            session.Do("tap IconDownload 2");
            var receipt = Xamarin.Essentials.Launcher.Opened.Skip(opened).Single();
            Assert.Matches(@"MTicketTransaction\.pdf \(application/pdf\)", receipt);
            // The path is taken from the "file … (" part; row 2 is the record with i = 1, which is
            // me.Transactions[1].
            Assert.Contains($"Transaction {me.Transactions[1].Id}", File.ReadAllText(Regex.Match(receipt, @"file (.+) \(").Groups[1].Value));
            session.Do("tap Export");
            // Export asks for a period; choosing This year yields the history PDF.
            session.Do("This year");
            Assert.Contains("Historique.pdf (application/pdf)", Xamarin.Essentials.Launcher.Opened.Last());

            // A receipt the server no longer has gives the app's message.
            lock (store)
            {
                // Index 0 is the i = 0 record, shown as row 1, so its receipt is no longer on the
                // server.
                me.Transactions.RemoveAt(0);
            }

            Assert.Contains("The document could not be found.", session.Do("tap IconDownload 1"));
        }
    }
}
