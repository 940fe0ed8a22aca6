/*
 * Declares an event center that registers callable event handlers, returning a string for each
 * registration, and accepts incoming event message contexts.
 */
using Keysight.TestingLab.Common.Contexts;
using System;

namespace Keysight.TestingLab.API.Services.Events
{
    public interface IEventCenter
    {
        string RegisterEvent(ITestingLabCallableEvent eventHandler);

        void MessageReceived(EventMessageContext response);
    }

    public interface ITestingLabCallableEvent
    {
        void Callback(String response);
    }
}
