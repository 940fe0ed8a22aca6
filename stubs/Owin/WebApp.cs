// Stand-in for the packages Microsoft.Owin.Hosting (WebApp.Start) and Microsoft.Owin.Host.HttpListener
// (OwinHttpListener), which are not served here. WebApp.Start creates the startup, calls its
// Configuration(IAppBuilder), and serves the handler that UseWebApi gave at the url with
// System.Net.HttpListener until the returned object is disposed.
using System;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Owin.Host.HttpListener;
using Owin;

namespace Microsoft.Owin.Hosting
{
    public static class WebApp
    {
        public static IDisposable Start<TStartup>(string url)
        {
            var builder = new AppBuilder();
            object startup = Activator.CreateInstance(typeof(TStartup));
            typeof(TStartup).GetMethod("Configuration").Invoke(startup, new object[] { builder });
            return new OwinHttpListener(builder.Handler, url);
        }

        private class AppBuilder : IAppBuilder
        {
            public HttpMessageHandler Handler { get; private set; }

            public IAppBuilder Use(object middleware)
            {
                // Each Use replaces the handler, so only the last middleware serves requests, and
                // anything but an HttpMessageHandler throws InvalidCastException; OWIN's own Use
                // instead adds each middleware to a chain.
                Handler = (HttpMessageHandler)middleware;
                return this;
            }
        }
    }
}

namespace Microsoft.Owin.Host.HttpListener
{
    public sealed class OwinHttpListener : IDisposable
    {
        private readonly System.Net.HttpListener listener = new System.Net.HttpListener();
        private readonly HttpMessageInvoker invoker;

        public OwinHttpListener(HttpMessageHandler handler, string url)
        {
            invoker = new HttpMessageInvoker(handler);
            listener.Prefixes.Add(url);
            listener.Start();
            Task.Run(Listen);
        }

        private async Task Listen()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync().ConfigureAwait(false);
                }
                catch (Exception)
                {
                    return; // the listener was closed
                }
                _ = Task.Run(() => Serve(context));
            }
        }

        private async Task Serve(HttpListenerContext context)
        {
            try
            {
                var request = new HttpRequestMessage(new HttpMethod(context.Request.HttpMethod), context.Request.Url);
                if (context.Request.HasEntityBody)
                    request.Content = new StreamContent(context.Request.InputStream);
                foreach (string name in context.Request.Headers)
                {
                    string[] values = context.Request.Headers.GetValues(name);
                    if (!request.Headers.TryAddWithoutValidation(name, values) && request.Content != null)
                        request.Content.Headers.TryAddWithoutValidation(name, values);
                }
                using (HttpResponseMessage response = await invoker.SendAsync(request, CancellationToken.None).ConfigureAwait(false))
                {
                    context.Response.StatusCode = (int)response.StatusCode;
                    if (response.Content != null)
                    {
                        byte[] body = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                        context.Response.ContentType = response.Content.Headers.ContentType?.ToString();
                        context.Response.ContentLength64 = body.Length;
                        context.Response.OutputStream.Write(body, 0, body.Length);
                    }
                }
            }
            finally
            {
                context.Response.Close();
            }
        }

        public void Dispose()
        {
            listener.Close();
            invoker.Dispose();
        }
    }
}
