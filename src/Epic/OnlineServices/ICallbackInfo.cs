/*
 * Exposes a callback's client data and a result code that may be absent.
 */
namespace Epic.OnlineServices
{
    internal interface ICallbackInfo
    {
        object ClientData { get; }

        Result? GetResultCode();
    }
}
