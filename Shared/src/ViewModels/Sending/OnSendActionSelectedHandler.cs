/*
 * Callback type receiving a header and the send option action selected for it.
 */
using Shared.Ordering.Auxiliary;
using Shared.Ordering.Headers.Base;

namespace Shared.ViewModels.Sending
{
    public delegate void OnSendActionSelectedHandler(Header header, OptionAction action);
}
