// Stands in for 004's AndroidServicesModule and AndroidConfigurationModule: registers the phone
// stand-in's services and configuration over the shared registrations.
using Autofac;

using MobileTicket.PhoneStandIn.Services;

namespace MobileTicket.PhoneStandIn
{
    public class PhoneModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterAssemblyTypes(ThisAssembly)
                .Where(x => x.IsPublic && x.Namespace == typeof(ToastMessageService).Namespace)
                .AsImplementedInterfaces()
                .SingleInstance();

            builder.RegisterType<PhoneConfiguration>().AsImplementedInterfaces().SingleInstance();
            // The Android head's own notification service: it needs nothing of Android but the tray.
            builder.RegisterType<MobileTicket.Forms.Droid.Services.AndroidNotificationService>().AsImplementedInterfaces().SingleInstance();

            base.Load(builder);
        }
    }
}
