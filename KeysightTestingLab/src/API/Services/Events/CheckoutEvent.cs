/*
 * Awaitable event whose reply is deserialized as a CheckoutResponse.
 */
using Keysight.TestingLab.Common.Contexts;

namespace Keysight.TestingLab.API.Services.Events
{
    public class CheckoutEvent : TestingLabEvent<CheckoutResponse>
    {
        public CheckoutEvent() : base()
        {

        }
    }
}
