// Stands in for Autofac.Extras.CommonServiceLocator's AutofacServiceLocator: the service locator
// answers from the Autofac container it is given.
using System;
using System.Collections.Generic;
using System.Linq;
using Autofac;

namespace Autofac.Extras.CommonServiceLocator
{
    public class AutofacServiceLocator : global::CommonServiceLocator.ServiceLocatorImplBase
    {
        private readonly IComponentContext _container;

        /// <summary>
        /// Null is accepted here, unlike Autofac's class, which throws ArgumentNullException at
        /// construction.
        /// </summary>
        public AutofacServiceLocator(IComponentContext container)
        {
            _container = container;
        }

        protected override object DoGetInstance(Type serviceType, string key) =>
            key != null ? _container.ResolveNamed(key, serviceType) : _container.Resolve(serviceType);

        protected override IEnumerable<object> DoGetAllInstances(Type serviceType) =>
            ((System.Collections.IEnumerable)_container.Resolve(typeof(IEnumerable<>).MakeGenericType(serviceType))).Cast<object>().ToList();
    }
}
