/*
 * Matches asynchronous replies to waiting handlers by a generated key. RegisterEvent stores a
 * handler under a new GUID string, which the caller sends with its request. MessageReceived later
 * removes the handler for the reply's Uuid and passes it the reply's Context string.
 */
using log4net;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Reflection;
using Keysight.TestingLab.Common.Contexts;

namespace Keysight.TestingLab.API.Services.Events
{
    public class EventCenter : IEventCenter
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Pending handlers, keyed by the uuid that RegisterEvent returns.
        /// </summary>
        private ConcurrentDictionary<string, ITestingLabCallableEvent> eventMap;

        public EventCenter()
        {
            eventMap = new ConcurrentDictionary<string, ITestingLabCallableEvent>();
        }



        public void MessageReceived(EventMessageContext response)
        {
            ITestingLabCallableEvent oldEvent;
            // Removing the handler before calling it back means each handler runs at most once. A
            // reply with an unknown or already used uuid does nothing.
            eventMap.TryRemove(response.Uuid, out oldEvent);

            if (oldEvent == null)
                return;

            oldEvent.Callback(response.Context);
        }

        public string RegisterEvent(ITestingLabCallableEvent eventHandler)
        {
            var uuid = System.Guid.NewGuid().ToString();

            log.Info("in RegisterEvent: before");
            eventMap[uuid] = eventHandler;
            log.Info("in RegisterEvent: after");

            return uuid;
        }
    }
}
