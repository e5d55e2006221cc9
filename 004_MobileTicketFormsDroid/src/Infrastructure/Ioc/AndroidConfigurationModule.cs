/*
 * Autofac module that registers the Android configuration object.
 */
using Autofac;

using MobileTicket.Forms.Droid.Infrastructure.Configuration;

namespace MobileTicket.Forms.Droid.Infrastructure.Ioc
{
    public class AndroidConfigurationModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            // A single shared instance answers every interface it implements, so all providers see
            // the same values.
            builder.RegisterType<AndroidConfiguration>().AsImplementedInterfaces().SingleInstance();

            base.Load(builder);
        }
    }
}
