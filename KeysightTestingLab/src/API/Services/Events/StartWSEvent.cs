/*
 * Awaitable event whose reply is deserialized as a StartWSResponseContext.
 */
using Keysight.TestingLab.Common.Contexts;

namespace Keysight.TestingLab.API.Services.Events
{
    public class StartWSEvent : TestingLabEvent<StartWSResponseContext>
    {
        public StartWSEvent() : base()
        {

        }
    }
}
