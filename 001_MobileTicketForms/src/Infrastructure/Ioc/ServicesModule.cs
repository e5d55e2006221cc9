/*
 * Registers every concrete class in a namespace starting with MobileTicket.Forms.Services,
 * including nested ones, as a singleton under all its interfaces.
 */
using System;
using Autofac;

#pragma warning disable 8618

namespace MobileTicket.Forms.Infrastructure.Ioc
{
    public class ServicesModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterAssemblyTypes(GetType().Assembly)
                .Where(x => x.Namespace != null && x.Namespace.StartsWith("MobileTicket.Forms.Services")
                        && !x.IsAbstract
                        && !x.IsInterface).AsImplementedInterfaces().SingleInstance();
            base.Load(builder);
        }
    }
}
