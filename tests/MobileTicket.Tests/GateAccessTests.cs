/*
 * Drives the app's Bluetooth authentication service against a simulated adapter and the in-memory
 * backend in session.Store. PutInRange puts a simulated gate in the adapter's device list and
 * returns it, so its openings can be counted. OpenNearestGate scans as the gate page does and
 * reports the first door status and whether the Bluetooth challenge began. Stored and Store read
 * and replace the key pair and certificate kept in secure storage, which lets a fact swap in a
 * wrong key, a foreign certificate or an expired one. ExpireToken forces the next call to sign in
 * again, and each fact opens and disposes its own AppSession.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using braverix.acesscontrol.crypto;
using Braverix.MTicket.Shared.Transport;
using CommonServiceLocator;
using MobileTicket.Forms;
using MobileTicket.Forms.ExtensionMethods;
using MobileTicket.Forms.Infrastructure.Http;
using MobileTicket.Forms.Services;
using MobileTicket.PhoneStandIn;
using Plugin.BLE;
using Xunit;
using static MobileTicket.Tests.AppSession;

namespace MobileTicket.Tests
{
    /// <summary>
    /// Bluetooth gate access: the server opens a gate it can reach, else the phone opens it with
    /// the certificate challenge; the gate stand-in checks the certificate and the signature.
    /// </summary>
    public class GateAccessTests
    {
        [Fact]
        public void ParkAndRideGateTheServerCannotReachOpensThroughTheBluetoothChallenge()
        {
            using var session = new AppSession();
            var gate = PutInRange(BleAccessDeviceType.ParkAndRide, 3);

            // The tap on the filter starts the scan, and the fact waits for the door-open text.
            Assert.Contains("The door is open", session.Until("tap ParkAndRideFilter", "The door is open"));

            Assert.Equal(1, gate.Openings);
            Assert.Equal(0, session.Store.Access.Gates.Single(x => x.Type == 2 && x.Id == 3).Openings);
            // After the opening, showing the screen leads back to the home map.
            Assert.Contains("=== HomePageMapView ===", session.Until("show", "HomePageMapView"));
        }

        [Fact]
        public void ServerAnswerComesFirstAndBluetoothIsNotTriedAfterIt()
        {
            using var session = new AppSession();
            var gate = PutInRange(BleAccessDeviceType.ParkAndRide, 2);
            var serverGate = session.Store.Access.Gates.Single(x => x.Type == 2 && x.Id == 2);

            // With no activation yet, the server answers with a refusal: the status is Closed and
            // the Bluetooth challenge never began.
            var (refused, refusedOpening) = OpenNearestGate(BleAccessDeviceType.ParkAndRide);
            Assert.Equal(BLEDoorStatusChanged.BleDoorStatus.Closed, refused.Status);
            Assert.False(refusedOpening);

            // One activation valid for an hour is enough for the server to open the gate; it is
            // added under the store's lock.
            lock (session.Store)
            {
                session.Store.Customers.Values.Single().Activations.Add(new ProductActivationResult { ValidUntil = DateTimeOffset.UtcNow.AddHours(1) });
            }

            var (opened, openedOpening) = OpenNearestGate(BleAccessDeviceType.ParkAndRide);
            Assert.Equal(BLEDoorStatusChanged.BleDoorStatus.Opened, opened.Status);
            // Opened by the server: its gate record counts one opening, the Bluetooth gate none,
            // and no challenge began.
            Assert.False(openedOpening);
            Assert.Equal(1, serverGate.Openings);
            Assert.Equal(0, gate.Openings);
        }

        [Fact]
        public void GateRefusesABadSignatureAndACertificateNotSignedByItsCa()
        {
            using var session = new AppSession();
            var gate = PutInRange(BleAccessDeviceType.ParkAndRide, 3);
            // The key pair and certificate the app stored at sign-in; the fact replaces parts of
            // them below.
            var stored = Stored();
            var otherKey = SignatureProvider.GenerateKeyPair();

            // Only the private key is replaced. The certificate still names the stored public key
            // and passes, but the signature fails, giving code 02 after the challenge began.
            Store(new SecureStorageKeys.BLEAuthenticationData { PrivateKey = otherKey.PrivateKeyBase64, PublicKey = stored.PublicKey, CertificateB64 = stored.CertificateB64 });
            var (badSignature, opening) = OpenNearestGate(BleAccessDeviceType.ParkAndRide);
            Assert.True(opening);
            Assert.Equal(BLEDoorStatusChanged.BleDoorStatus.Closed, badSignature.Status);
            Assert.Equal("Access refused (code 02).", badSignature.ErrorMessage);

            var otherCa = SignatureProvider.GenerateKeyPair().PrivateKey;
            var customerId = (uint)session.Store.Customers.Keys.Single();
            // Same customer and public key, but signed by another CA, so the gate rejects the
            // certificate itself with code 01.
            var foreign = Certificate.Create(otherCa, customerId, Convert.FromBase64String(stored.PublicKey), DateTime.UtcNow.AddYears(1));
            Store(new SecureStorageKeys.BLEAuthenticationData { PrivateKey = stored.PrivateKey, PublicKey = stored.PublicKey, CertificateB64 = Convert.ToBase64String(foreign.ToByteArray()) });
            Assert.Equal("Access refused (code 01).", OpenNearestGate(BleAccessDeviceType.ParkAndRide).Status.ErrorMessage);

            // Neither refused attempt counted an opening on the gate.
            Assert.Equal(0, gate.Openings);
        }

        [Fact]
        public void ExpiredCertificateIsRenewedAtTheNextSignInAndThenOpensTheGate()
        {
            using var session = new AppSession();
            var gate = PutInRange(BleAccessDeviceType.ParkAndRide, 3);
            var stored = Stored();
            var customerId = (uint)session.Store.Customers.Keys.Single();
            // Signed by the session's real CA but expired two days ago; the gate refuses it with
            // the same code 01 as a foreign certificate.
            var expired = Certificate.Create(session.Store.Ca.PrivateKey, customerId, Convert.FromBase64String(stored.PublicKey), DateTime.UtcNow.AddDays(-2));
            Store(new SecureStorageKeys.BLEAuthenticationData { PrivateKey = stored.PrivateKey, PublicKey = stored.PublicKey, CertificateB64 = Convert.ToBase64String(expired.ToByteArray()) });

            Assert.Equal("Access refused (code 01).", OpenNearestGate(BleAccessDeviceType.ParkAndRide).Status.ErrorMessage);

            // With a stale token the next call signs in again. That sign-in replaces the expired
            // certificate with one for a new key pair, valid for more than eleven months.
            ExpireToken();
            Assert.Equal(BLEDoorStatusChanged.BleDoorStatus.Opened, OpenNearestGate(BleAccessDeviceType.ParkAndRide).Status.Status);
            var renewed = Stored();
            var certificate = new Certificate(Convert.FromBase64String(renewed.CertificateB64));
            Assert.NotEqual(stored.PublicKey, renewed.PublicKey);
            Assert.Equal(Convert.FromBase64String(renewed.PublicKey), certificate.PublicKey);
            Assert.True(certificate.IsValid(session.Store.Ca.PublicKey));
            Assert.True(certificate.ExpieryDate > DateTime.UtcNow.AddMonths(11));
            Assert.Equal(1, gate.Openings);

            // A certificate valid for more than a month is kept at the next sign-in.
            ExpireToken();
            // Asking for the HTTP client is enough to trigger the sign-in; the stored certificate
            // is left as it was.
            Assert.NotNull(Wait(ServiceLocator.Current.GetInstance<IProvideHttpClient>().GetClientAsync(CancellationToken.None)));
            Assert.Equal(renewed.CertificateB64, Stored().CertificateB64);
        }

        private static Gate PutInRange(BleAccessDeviceType type, ushort id)
        {
            // The returned gate counts its own openings, which the facts compare with the store's
            // gate record.
            var gate = new Gate(type, id);
            ((SimulatedAdapter)CrossBluetoothLE.Current.Adapter).Devices.Add(gate);
            return gate;
        }

        /// <summary>Scans as the gate access page does; the door status it reports, and whether the Bluetooth challenge began.</summary>
        private static (BLEDoorStatusChanged Status, bool Opening) OpenNearestGate(BleAccessDeviceType type)
        {
            var service = ServiceLocator.Current.GetInstance<IBLEAuthentificationService>();
            // TrySetResult keeps only the first status reported; later ones are ignored.
            var status = new TaskCompletionSource<BLEDoorStatusChanged>();
            var opening = false;
            EventHandler<BLEDoorStatusChanged> changed = (s, e) => status.TrySetResult(e);
            // Set by the BLEDoorOpening event, which marks the start of the Bluetooth challenge.
            EventHandler<EventArgs> began = (s, e) => opening = true;
            service.BLEDoorStatusChanged += changed;
            service.BLEDoorOpening += began;
            try
            {
                Assert.True(Wait(service.ScanForDoorsAsync(type)));
                // The tuple reads the flag only after the status has arrived, so an opening raised
                // before the status is counted.
                return (Wait(status.Task), opening);
            }
            finally
            {
                // Detached in finally, so these handlers do not stay on the service after the
                // call, even if the scan or the wait throws.
                service.BLEDoorStatusChanged -= changed;
                service.BLEDoorOpening -= began;
            }
        }

        /// <summary>
        /// Blocks on the secure storage read of the phone's key pair and certificate.
        /// </summary>
        private static SecureStorageKeys.BLEAuthenticationData Stored() =>
            Wait(SecureStorageKeys.BLEAuthenticationKey.GetDataAsync<SecureStorageKeys.BLEAuthenticationData>());

        private static void Store(SecureStorageKeys.BLEAuthenticationData data) => Wait(SecureStorageKeys.BLEAuthenticationKey.SetDataAsync(data));

        /// <summary>Makes the stored token stale, so the next call signs in again.</summary>
        private static void ExpireToken()
        {
            var token = Wait(SecureStorageKeys.TokenApiKey.GetDataAsync<SecureStorageKeys.TokenApiData>());
            // An expiry of now makes the token count as stale on its next use.
            token.ExpiresAt = DateTime.UtcNow;
            Wait(SecureStorageKeys.TokenApiKey.SetDataAsync(token));
        }
    }
}
