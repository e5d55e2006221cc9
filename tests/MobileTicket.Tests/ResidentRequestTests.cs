/*
 * Drives the phone app's resident-status application end to end. An AppSession holds both the app
 * and a server store, session.Do sends a UI command and returns the shown page, and Phone.Settle
 * lets pending async work finish. The tests check what the server received from a full form run,
 * which page the age check leads to, the order GetAttachments gives, and whether Apply is open as
 * a request moves from processing to refused. LinkMail writes the same mail and validated state on
 * the server customer and in the phone's secure storage, then returns that server customer so a
 * test can read what it received.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Backend;
using Braverix.MTicket.Shared.Account;
using CommonServiceLocator;
using MobileTicket.Forms;
using MobileTicket.Forms.Configuration;
using MobileTicket.Forms.Content.ViewModels.UserAccount.ResidentRequest;
using MobileTicket.Forms.Content.Views.UserAccount.ResidentRequest;
using MobileTicket.Forms.ExtensionMethods;
using MobileTicket.Forms.Infrastructure.Http;
using MobileTicket.Forms.Services;
using MobileTicket.Forms.Services.CustomerSubscriptionRequest;
using MobileTicket.PhoneStandIn;
using Xunit;
using AppRequest = MobileTicket.Forms.Services.CustomerSubscriptionRequest.CustomerSubscriptionRequest;

namespace MobileTicket.Tests
{
    public class ResidentRequestTests
    {
        [Fact]
        public void AdultSendsARequestThroughTheFormsAndTheServerReceivesIt()
        {
            using var session = new AppSession();
            var me = LinkMail(session, "jean@example.org");
            // The Documents folder sits beside the app data directory, and a small PDF is written
            // there so that "Choose a file" has a document to return as the residence proof.
            var documents = Path.Combine(Path.GetDirectoryName(Xamarin.Essentials.FileSystem.AppDataDirectory), "Documents");
            Directory.CreateDirectory(documents);
            File.WriteAllBytes(Path.Combine(documents, "bill.pdf"), new byte[] { 37, 80, 68, 70 });

            session.Do("tap PassInfo");
            session.Do("tap Apply");
            session.Do("type FirstName jean");
            session.Do("type LastName dupont");
            session.Do("tap Address");
            session.Do("type SearchBar 27 rue loge");
            // The search waits 300 ms after the last key before it asks.
            MobileTicket.PhoneStandIn.Phone.Settle(1000);
            Assert.Contains("27 · Rue de la Loge", session.Do("show"));
            // Answers the shown list with its first choice, which here is the matching address.
            session.Do("1");
            session.Do("type BirthDateDay 31");
            session.Do("type BirthDateMonth 02");
            // Day 31 with month 02 is not a real date, so the error appears once the year
            // completes it.
            Assert.Contains("Invalid format", session.Do("type BirthDateYear 1980"));
            session.Do("tap Save");
            Assert.Contains("(Save is disabled)", session.Output);
            // Changing the day to 12 gives 12 February 1980, the birth date checked on the server
            // below.
            session.Do("type BirthDateDay 12");
            session.Do("tap Save");
            // Each picture taken is confirmed with "Yes, continue", the first for the identity
            // document and the second for the identity picture, which gives the two image/jpg
            // attachments expected below.
            session.Do("tap Take a picture");
            session.Do("tap Yes, continue");
            session.Do("tap Take a picture");
            session.Do("tap Yes, continue");
            session.Do("tap Save");
            session.Do("tap Choose a file");
            session.Do("tap Save");
            session.Do("tap SalesConditions");
            session.Do("tap ConfirmButton");
            var page = session.Do("OK");

            Assert.Contains("is being checked", page);
            var request = me.ProfileRequests.Single().Request;
            // The name and first name were typed in lower case but arrive in upper case, so the
            // app or the server changes their case.
            Assert.Equal(("DUPONT", "JEAN", "jean@example.org", new DateTime(1980, 2, 12)), (request.Identity.Name, request.Identity.FirstName, request.Identity.Email, request.Identity.BirthDate));
            Assert.Equal(("27", "RUE DE LA LOGE", "34000", "MONTPELLIER", 34172), (request.Address.HouseNumber, request.Address.Street, request.Address.PostalCode, request.Address.City, request.Address.InseeCode));
            // The server gets one attachment per step, in form order: identity, then photo, then
            // residence.
            Assert.Equal(new[] { (DocumentTypes.Identity, "image/jpg"), (DocumentTypes.IdentityPicture, "image/jpg"), (DocumentTypes.Residence, "application/pdf") },
                request.Attachements.Select(x => (x.Type, x.ContentType)));
            Assert.All(request.Attachements, x => Assert.NotEmpty(x.Data));
        }

        [Fact]
        public void UnderEighteenGoesThroughTheParentalAuthorizationWithItsForm()
        {
            using var session = new AppSession();
            var request = ServiceLocator.Current.GetInstance<ICustomerSubscriptionRequestProvider>().CurrentSubscriptionRequest;
            var residence = ServiceLocator.Current.GetInstance<AddDocumentResidenceViewModel>();
            var navigation = Xamarin.Forms.Application.Current.MainPage.Navigation;

            // Someone who turned 18 today counts as an adult and goes straight to confirmation,
            // while one day younger goes to the parental authorization step.
            request.Identity.BirthDate = DateTime.Today.AddYears(-18);
            residence.NextCommand.Execute(null);
            Phone.Settle();
            Assert.IsType<ResidentRequestConfirmationView>(navigation.NavigationStack.Last());

            request.Identity.BirthDate = DateTime.Today.AddYears(-18).AddDays(1);
            residence.NextCommand.Execute(null);
            Phone.Settle();
            Assert.IsType<AddParentalAuthorizationDocumentsView>(navigation.NavigationStack.Last());

            session.Do("tap Download the parental authorization form");
            // The form must be written into app data and opened by the launcher with a PDF content
            // type.
            var form = Path.Combine(Xamarin.Essentials.FileSystem.AppDataDirectory, "AutorisationParentale.pdf");
            Assert.Contains(Xamarin.Essentials.Launcher.Opened, x => x.Contains(form) && x.Contains("application/pdf"));
            Assert.StartsWith("%PDF", File.ReadAllText(form));
        }

        [Fact]
        public void AttachmentsGoIdentityThenPhotoThenParentalThenResidenceWithTheirTypes()
        {
            var request = new AppRequest();
            // Documents are added in the reverse of the expected order, so the result shows that
            // GetAttachments sorts by document category and not by insertion. The single byte in
            // each document marks which one ends up where.
            request.Address.Documents.Add(new CustomerSubscriptionRequestResidenceDocument { MimeType = "application/pdf", ContentData = new byte[] { 5 } });
            request.Identity.ParentalAuthorizationDocuments.Add(new CustomerSubscriptionRequestParentalAuthorizationDocument { MimeType = "image/png", ContentData = new byte[] { 4 } });
            request.Identity.Picture = new CustomerSubscriptionRequestIdentityPictureDocument { MimeType = "image/jpg", ContentData = new byte[] { 3 } };
            request.Identity.Documents.Add(new CustomerSubscriptionRequestIdentityDocument { MimeType = "image/jpg", ContentData = new byte[] { 1 } });
            // Two identity documents keep the order they were added in, byte 1 before byte 2.
            request.Identity.Documents.Add(new CustomerSubscriptionRequestIdentityDocument { MimeType = "application/pdf", ContentData = new byte[] { 2 } });

            Assert.Equal(new[]
            {
                (DocumentTypes.Identity, "image/jpg", (byte)1),
                (DocumentTypes.Identity, "application/pdf", (byte)2),
                (DocumentTypes.IdentityPicture, "image/jpg", (byte)3),
                (DocumentTypes.ParentalAuthorization, "image/png", (byte)4),
                (DocumentTypes.Residence, "application/pdf", (byte)5)
            }, request.GetAttachments().Select(x => (x.Type, x.ContentType, x.Data.Single())));
        }

        [Fact]
        public void ApplyIsClosedWhileARequestIsCheckedAndOpenAgainAfterARefusalWithItsComment()
        {
            using var session = new AppSession();
            var me = LinkMail(session, "lea@example.org");
            // The server store is changed only under its own lock, as in LinkMail and the refusal
            // below.
            lock (session.Store)
            {
                me.ProfileRequests.Add(new ProfileRequest
                {
                    Request = new Braverix.MTicket.Shared.Account.CustomerSubscriptionRequest.CustomerSubscriptionRequest(),
                    Info = new CustomerProfileRequestInformation { State = CustomerProfileRequestState.Processing, ProfileType = CustomerProfileType.Resident, CreationDate = DateTimeOffset.UtcNow }
                });
            }

            // With a request in Processing state, the pass info page reports the check and Apply
            // stays disabled.
            Assert.Contains("is being checked", session.Do("tap PassInfo"));
            session.Do("tap Apply");
            Assert.Contains("(Apply is disabled)", session.Output);

            lock (session.Store)
            {
                // Refuses the customer's request (false) with a comment that the app must show to
                // the user.
                session.Store.DecideProfileRequest(me.Id, false, "The proof of residence is too old.");
            }

            // Going back and tapping PassInfo again makes the page load the new refused state.
            session.Do("back");
            Assert.Contains("was refused: The proof of residence is too old.", session.Do("tap PassInfo"));
            // After a refusal the form is open again, and its FirstName field shows.
            Assert.Contains("<FirstName>", session.Do("tap Apply"));

            // At the next start, a profile cache that no longer reads is skipped and the profiles come from the server.
            lock (session.Store)
            {
                me.Profiles.Add(new CustomerProfile { Type = CustomerProfileType.Resident, StartDate = DateTimeOffset.UtcNow.AddHours(-1), EndDate = DateTimeOffset.UtcNow.AddYears(1) });
            }

            var cypher = ServiceLocator.Current.GetInstance<ICypherFileService>();
            // Puts unreadable content, encrypted, into the profiles cache file.
            cypher.StoreEncrypted(FilePaths.CUSTOMERPROFILES, "not a profile list");
            // A new service built from the container's dependencies plays the part of the next app
            // start.
            var profiles = new CustomerProfileService(cypher, ServiceLocator.Current.GetInstance<IProvideHttpClient>(),
                ServiceLocator.Current.GetInstance<IProvideContracts>(), ServiceLocator.Current.GetInstance<ICustomerSubscriptionRequestProvider>());
            AppSession.Run(() => profiles.RefreshAsync(false, CancellationToken.None));
            // The resident profile exists only on the server, so finding it proves the refresh
            // went past the bad cache.
            Assert.Contains(profiles.GetProfiles(), x => x.Type == CustomerProfileType.Resident);
        }

        /// <summary>
        /// The e-mail linked and validated as the account job leaves it: on the server and in the
        /// phone's stored account state.
        /// </summary>
        private static Customer LinkMail(AppSession session, string mail)
        {
            // Single throws unless the store holds exactly one customer, so these tests expect one
            // customer per session.
            var me = session.Store.Customers.Values.Single();
            lock (session.Store)
            {
                me.Mail = mail;
                me.State = Backend.AccountState.MailValidated;
            }

            // Blocks until the phone-side account data is stored, so later taps find the mail
            // already validated.
            Task.Run(() => "MTICKET:USER_ACCOUNT".SetDataAsync(new SecureStorageKeys.UserAccountData { MailAddress = mail, State = MobileTicket.Forms.Services.AccountState.MailValidated })).Wait();
            return me;
        }
    }
}
