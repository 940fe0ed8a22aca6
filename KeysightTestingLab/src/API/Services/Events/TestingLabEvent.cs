/*
 * Turns a one-time JSON reply into an awaitable result. Callback deserializes the reply string
 * into TOutput and raises MessageReceived. The handler attached in the constructor then completes
 * the task returned by GetTask.
 */
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;

namespace Keysight.TestingLab.API.Services.Events
{
    public abstract class TestingLabEvent<TOutput> : ITestingLabCallableEvent
    {
        protected TaskCompletionSource<TOutput> wrapper;

        public virtual Task<TOutput> GetTask()
        {
            return wrapper.Task;
        }

        protected event EventHandler<TOutput> MessageReceived;

        public TestingLabEvent() : base()
        {
            wrapper = new TaskCompletionSource<TOutput>();

            MessageReceived += TestingLabEvent_MessageReceived;
        }

        private void TestingLabEvent_MessageReceived(object sender, TOutput e)
        {
            // SetResult throws if the task has already completed, so Callback must run only once
            // per instance; EventCenter removes the handler before calling it.
            wrapper.SetResult(e);
        }

        public void Callback(string response)
        {
            var outputContext = JsonConvert.DeserializeObject<TOutput>(response);

            if(MessageReceived != null)
            {
                MessageReceived(this, outputContext);
            }
        }
    }
}
