/*
 * Gives native callback data the address where client data sits.
 */
namespace Epic.OnlineServices
{
    using System;

    internal interface ICallbackInfoInternal
    {
        IntPtr ClientDataAddress { get; }
    }
}
