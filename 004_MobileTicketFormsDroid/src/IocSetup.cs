/*
 * Adds this assembly's Autofac modules after the base registrations, so the base dependencies are
 * registered first.
 */
using System.Reflection;
using Autofac;

namespace MobileTicket.Forms.Droid
{
	public class IocSetup : AppSetup
	{
		protected override void RegisterDependencies(ContainerBuilder cb)
		{
			base.RegisterDependencies(cb);
			cb.RegisterAssemblyModules(GetType().Assembly);
		}
	}
}
