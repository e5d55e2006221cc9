/*
 * Registers each class in this assembly whose full name ends in View or ViewModel as itself, with
 * a new instance per resolution.
 */
using System.Text.RegularExpressions;
using Autofac;

namespace MobileTicket.Forms.Infrastructure.Ioc
{
    public class CaliburnModule : Autofac.Module
    {
        /// <summary>
        /// Matches names such as "HomeView" or "MapViewModel", but not "ViewModels".
        /// </summary>
        private static readonly Regex ViewOrViewModelRegex = new Regex("View(Model)?$");
        
        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterAssemblyTypes(GetType().Assembly)
                .Where(x => !string.IsNullOrWhiteSpace(x.FullName) && x.IsClass && ViewOrViewModelRegex.IsMatch(x.FullName))
                .AsSelf().InstancePerDependency();
            base.Load(builder);
        }
    }
}
