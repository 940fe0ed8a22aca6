/*
 * Receives event messages through HTTP PUT and hands them to the event center registered in the
 * shared context. Each controller instance looks up the event center once, in its constructor.
 * When none is registered, the message is only logged and then dropped.
 */
using log4net;
using System.Reflection;
using System.Web.Http;
using System.Web.Http.Cors;
using Keysight.TestingLab.API.Services;
using Keysight.TestingLab.Common.Entities;
using Keysight.TestingLab.API.Logger;
using Keysight.TestingLab.API.Services.Events;
using Keysight.TestingLab.Common.Contexts;

namespace Keysight.TestingLab.API.Server.RestControllers
{
    [EnableCors(origins: "*", headers: "*", methods: "*")]
    public class EventCenterController : AbstractRestController
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private IEventCenter eventCenter;
        public EventCenterController() : base()
        {
            eventCenter = testingLabServiceContext.GetService<IEventCenter>();
        }
        [HttpPut]
        public void Put([FromBody] EventMessageContext message)
        {
            log.Info(message.Uuid + " " + message.Context);
            if(eventCenter != null)
            {
                eventCenter.MessageReceived(message);
            }
        }
    }
}
