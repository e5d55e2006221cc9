/*
 * Base view model whose initialization hook throws NotSupportedException on every call.
 */
using System;
using System.Threading.Tasks;

namespace MobileTicket.Forms.Services.Navigation
{
    public class ViewModelBase
    {
        internal Task InitializeAsync(object parameter)
        {
            throw new NotSupportedException();
        }
    }
}
