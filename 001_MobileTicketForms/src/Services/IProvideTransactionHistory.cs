/*
 * Pages customer transactions; by default it skips none and takes ten.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MobileTicket.Forms.Services
{
    public interface IProvideTransactionHistory
    {
        Task<IEnumerable<CustomerTransaction>> Get(int skip = 0, int take = 10);
    }
}
