/*
 * Autofac module that registers FormsConfiguration once, shared under every interface it
 * implements.
 */
using Autofac;
using MobileTicket.Forms.Configuration;

namespace MobileTicket.Forms.Infrastructure.Ioc
{
    public class FormsConfigurationModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterType<FormsConfiguration>().AsImplementedInterfaces().SingleInstance();
            base.Load(builder);
        }
    }
}
