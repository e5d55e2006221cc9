using CommonServiceLocator;

namespace MobileTicket.Forms.Infrastructure.DependenceInjection
{
    /// <summary>
    /// Resolves from the Autofac container set as the service locator by AppSetup.
    /// </summary>
    public static class AutofacResolver
    {
        public static T Resolve<T>()
        {
            return ServiceLocator.Current.GetInstance<T>();
        }
    }
}
