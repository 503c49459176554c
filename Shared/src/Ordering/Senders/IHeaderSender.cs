/*
 * Contract for sending a Header asynchronously through Prepare, Send and Finish steps, with
 * cancellation reported by the Cancelling and Cancelled flags, and settable delegate callbacks for
 * status text, status and counter changes.
 */
using Shared.Delegates;
using Shared.Ordering.Headers.Base;
using System.Threading.Tasks;

namespace Shared.Ordering.Senders
{
    public interface IHeaderSender
    {
        Delegates.Delegates.OnStatusTextChangedDelegate OnStatusTextChanged { get; set; }
        Delegates.Delegates.OnStatusChangedDelegate OnStatusChanged { get; set; }
        Delegates.Delegates.OnCounterChangedDelegate OnCounterChanged { get; set; }
        Header Header { get; }
        bool Cancelled { get; }
        bool Cancelling { get; }

        Task<string> Send();
        Task<bool> Prepare();
        Task<string> Finish();
        Task Cancel();
    }
}
