/*
 * Defines the string keys used for stored app data, together with small property classes whose
 * names follow those keys and describe the data kept under them. The constants are compile-time
 * strings, so the alias constants further down hold exactly the same text as the entries they
 * point to and address the same stored item. The nested classes carry no behaviour except the
 * token refresh check and the list that notification IDs start with.
 */
namespace MobileTicket.Forms
{
    public static class SecureStorageKeys
    {
        public const string AppAlreadyStarted = "APP:ALREADY_STARTED";
        public const string Authentication = "API:AUTENTICATION";
        public const string TokenApi = "API:TOKEN";
        public const string TravelTicketUpdate = "MTICKET:TRAVEL_TICKET_UPDATE";
        public const string ContractsUpdate = "MTICKET:CONTRACT_UPDATE";
        public const string ParkingAssetsUpdate = "MTICKET:PARKING_ASSETS_UPDATE";
        public const string VehiclesUpdate = "MTICKET:VEHICLES_UPDATE";
        public const string TransactionHistoryUpdate = "MTICKET:TRANSACTION_HISTORY_UPDATE";
        public const string UserAccount = "MTICKET:USER_ACCOUNT";
        public const string CustomerDataKey = "MTICKET:CUSTOMER_DATA";
        public const string Notification = "MTICKET:NOTIFICATION";
        public const string ActivationsUpdate = "MTICKET:ACTIVATION_UPDATE";
        public const string BLEAuthentication = "MTICKET:BLE_AUTH_KEY";
        public const string NotificationProviderToken = "MTICKET:NOTIFICATION_PROVIDER_TOKEN";
        public const string NotificationPush = "MTICKET:NOTIFICATION_PUSH";
        public const string TransportStationsUpdate = "MTICKET:TRANSPORT_STATIONS_UPDATE";
        /// <summary>
        /// Alias names: each one equals an earlier constant, so reading with TokenApiKey and
        /// writing with TokenApi, for example, reach the same entry.
        /// </summary>
        public const string TokenApiKey = TokenApi;
        public const string ContractsUpdateKey = ContractsUpdate;
        public const string BLEAuthenticationKey = BLEAuthentication;
        public const string NOTIFICATION_PUSH = NotificationPush;
        public const string TRANSPORT_STATIONS_UPDATE = TransportStationsUpdate;

        public class AuthenticationData
        {
            public string Username { get; set; }

            public string Password { get; set; }
        }

        public class TokenApiData
        {
            public string AccessToken { get; set; }

            public System.DateTime ExpiresAt { get; set; }

            /// <summary>
            /// Returns true when fewer than 10 minutes remain before ExpiresAt. This also covers a
            /// token already past its expiry, since the remaining time is then negative. Example:
            /// ExpiresAt 25 minutes ahead gives 25 and false; 4 minutes ahead gives true.
            /// </summary>
            public bool ShouldRefresh()
            {
                // ExpiresAt is compared with UtcNow, so it has to hold a UTC time; a local time
                // would shift the result by the zone offset.
                var remaining = this.ExpiresAt.Subtract(System.DateTime.UtcNow).TotalMinutes;
                return remaining < 10;
            }
        }

        public class TravelTicketUpdateData
        {
            public int Version { get; set; }

            public System.DateTime LastUpdatedAt { get; set; }
        }

        public class ContractsUpdateData
        {
            public System.DateTime LastUpdatedAt { get; set; }
        }

        public class ParkingAssetsUpdateData
        {
            public int Version { get; set; }

            public System.DateTime LastUpdatedAt { get; set; }
        }
        public class VehicleUpdateData
        {
            public System.DateTime LastUpdatedAt { get; set; }
        }
        public class TransactionHistoryData
        {
            public System.DateTime LastUpdatedAt { get; set; }
        }

        public class UserAccountData
        {
            public MobileTicket.Forms.Services.AccountState State { get; set; }

            public string MailAddress { get; set; }
        }

        public class NotificationData
        {
            public System.Collections.Generic.List<int> UsedIds { get; set; }

            /// <summary>
            /// Starts with an empty list so callers can add used IDs to a fresh instance without a
            /// null check.
            /// </summary>
            public NotificationData()
            {
                this.UsedIds = new System.Collections.Generic.List<int>();
            }
        }

        public class ActivationsUpdateData
        {
            public System.DateTime AccountTransferedAt { get; set; }
        }

        public class CustomerData
        {
            public int CustomerId { get; set; }
            public bool ExpirementalFeaturesAllowed { get; set; }
            /// <summary>
            /// Null while no value has been set.
            /// </summary>
            public System.DateTimeOffset? LastRequestReview { get; set; }
            public bool RequestReview { get; set; }
        }

        public class NotificationPushData
        {
            public string DeviceToken { get; set; }
            public string[] Tags { get; set; }
        }

        public class TransportStationsUpdateData
        {
            public int Version { get; set; }

            public System.DateTime LastUpdatedAt { get; set; }
        }
        public class BLEAuthenticationData
        {
            public string PrivateKey { get; set; }
            public string PublicKey { get; set; }
            public string CertificateB64 { get; set; }
        }
    }
}
