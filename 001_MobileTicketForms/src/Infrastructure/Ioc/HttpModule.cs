/*
 * Registers HttpClientInstanceProvider as a single shared instance. All clients therefore share
 * one login semaphore, and the constructor's token removal runs once per container.
 */
using MobileTicket.Forms.Infrastructure.Http;
using Autofac;

namespace MobileTicket.Forms.Infrastructure.Ioc
{
    public class HttpModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterType<HttpClientInstanceProvider>()
                .AsImplementedInterfaces().SingleInstance();

            base.Load(builder);
        }
    }
}
