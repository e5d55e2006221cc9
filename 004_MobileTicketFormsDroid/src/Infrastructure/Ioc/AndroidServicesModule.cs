/*
 * Autofac module that scans this assembly and registers each concrete class in the Android
 * Services namespaces as a singleton under its interfaces.
 */
using System;

using Autofac;

using MobileTicket.Forms.Droid.Services.NotificationPush;

namespace MobileTicket.Forms.Droid.Infrastructure.Ioc
{
    public class AndroidServicesModule : Module
    {
        /// <summary>
        /// The prefix test ignores case and also matches sub-namespaces such as NotificationPush.
        /// Static classes are abstract in metadata, so they are skipped.
        /// </summary>
        protected override void Load(ContainerBuilder builder)
        {
            // Register services
            builder.RegisterAssemblyTypes(this.GetType().Assembly)
                .Where(x => x.IsInterface == false
                            && x.IsAbstract == false
                            && x.IsClass == true
                            && !string.IsNullOrEmpty(x.Namespace)
                            && x != typeof(DeviceInstallationService)
                            && x.Namespace.StartsWith("MobileTicket.Forms.Droid.Services", StringComparison.OrdinalIgnoreCase))
                .AsImplementedInterfaces()
                .SingleInstance();

            // DeviceInstallationService is left out of the scan above, so it is registered once,
            // here, with an activation hook.
            builder.RegisterType<DeviceInstallationService>()
                .AsImplementedInterfaces()
                .SingleInstance()
                .OnActivated(a =>
                {
                    var service = new DeviceInstallationService();
                });

            base.Load(builder);
        }
    }
}
