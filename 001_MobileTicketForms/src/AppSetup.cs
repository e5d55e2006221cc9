/*
 * Builds an Autofac container from every module in the assembly that holds HomePageMapViewModel
 * and installs it as the global service locator.
 */
using Autofac;
using MobileTicket.Forms.Content.ViewModels.HomePageMap;
using System.Reflection;

namespace MobileTicket.Forms
{
    public class AppSetup
	{
		public IContainer InitializeContainer ()
		{
			var cb = new ContainerBuilder ();

			RegisterDependencies (cb);

			var container = cb.Build ();

			CommonServiceLocator.ServiceLocator.SetLocatorProvider (() => new Autofac.Extras.CommonServiceLocator.AutofacServiceLocator (container));

			return container;
		}

		/// <summary>
		/// Virtual so that a subclass can register more or different services before the container
		/// is built.
		/// </summary>
		protected virtual void RegisterDependencies (ContainerBuilder cb)
		{
			cb.RegisterAssemblyModules (typeof(HomePageMapViewModel).Assembly);
		}
	}
}
