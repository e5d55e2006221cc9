using Autofac;

using MobileTicket.Forms;
using MobileTicket.PhoneStandIn;

namespace MobileTicket.Start
{
    /// <summary>
    /// The container setup of this start (IocSetup's part in 004): the shared registrations, then
    /// the phone stand-in's services over them.
    /// </summary>
    public class StartSetup : AppSetup
    {
        protected override void RegisterDependencies(ContainerBuilder cb)
        {
            base.RegisterDependencies(cb);
            cb.RegisterModule<PhoneModule>();
        }
    }
}
