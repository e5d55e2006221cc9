/*
 * Autofac module that registers AppCommonConfiguration once, shared under every interface it
 * implements.
 */
using Autofac;
using MobileTicket.Forms.Configuration;

namespace MobileTicket.Forms.Infrastructure.Ioc
{
    public class AppConfigurationModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterType<AppCommonConfiguration>().AsImplementedInterfaces().SingleInstance();
            base.Load(builder);
        }
    }
}
