/*
 * Registers two singleton secure storage services, each tied to one storage key through the
 * constructor parameter secureStorageKey. The customer-data key matches the entry that
 * HttpClientInstanceProvider writes directly, so both paths read and write the same stored record.
 */
using Autofac;
using MobileTicket.Forms.Services.SecureStorage;
using static MobileTicket.Forms.SecureStorageKeys;

namespace MobileTicket.Forms.Infrastructure.Ioc
{
    public class SecureStorageModule : Autofac.Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterType<SecureStorageServiceBase<AuthenticationData>>().AsImplementedInterfaces().SingleInstance()
                .WithParameter("secureStorageKey", "API:AUTENTICATION");
            builder.RegisterType<SecureStorageServiceBase<CustomerData>>().AsImplementedInterfaces().SingleInstance()
                .WithParameter("secureStorageKey", "MTICKET:CUSTOMER_DATA");
        }
    }
}
