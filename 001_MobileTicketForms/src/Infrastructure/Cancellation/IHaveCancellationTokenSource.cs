using System.Threading;

namespace MobileTicket.Forms.Infrastructure.Cancellation
{
    /// <summary>
    /// A view model whose pending calls are cancelled through this source.
    /// </summary>
    public interface IHaveCancellationTokenSource
    {
        CancellationTokenSource CancellationTokenSource { get; }
    }
}
