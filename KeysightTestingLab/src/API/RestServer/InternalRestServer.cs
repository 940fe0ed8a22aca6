/*
 * Hosts the Web API from ApplicationMasterStartup on localhost, either at a fixed Port or at the
 * first port in a range with no active TCP listener, and keeps it up until Stop is called. Start
 * checks the port, resets the event and passes RunWebServer or
 * RunWebServerByFindingAnAvailablePort to RetryHelper.RunAsyncWithRetry with a one-second interval
 * and a count of 5. RunWebServer starts the host, records the port in Port and
 * ConfigurationContext.ListeningPort, sets isRunning and blocks on the ManualResetEvent. Stop sets
 * that event, which disposes the host and clears isRunning; the event and the flag are the state
 * the two sides share.
 */
using System;
using Owin;
using System.Web.Http;
using Microsoft.Owin.Hosting;
using Keysight.TestingLab.Common.Contexts;
using System.Net;
using System.Threading;
using Keysight.TestingLab.API.ExtensionMethods;
using System.Diagnostics;
using System.Reflection;
using System.Net.NetworkInformation;
using log4net;

namespace Keysight.TestingLab.API.RestServer
{
    public class InternalRestServer : IRestServer
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private ConfigurationContext configuration;
        private bool isRunning;
        private ManualResetEvent mre = new ManualResetEvent(false);

        private readonly string baseAddressFormat = "http://localhost:{0}/";

        public InternalRestServer(ConfigurationContext configuration)
        {
            this.configuration = configuration;
            Trace.TraceInformation(typeof(Microsoft.Owin.Host.HttpListener.OwinHttpListener).FullName);
        }

        public bool IsRunning { get { return isRunning; } }

        /// <summary>
        /// Zero means a port is picked from a range; once the server is up, this holds the port
        /// actually in use.
        /// </summary>
        public int Port { get; set;  }

        public void Start()
        {
            // A second Start while the server runs does nothing.
            if (IsRunning)
            {
                return;
            }
            // A Stop of an earlier run left the event set; the new run waits for the next Stop.
            mre.Reset();

            if (Port != 0)
            {
                // The fixed port is checked once, here; later retries of RunWebServer do not check
                // it again.
                if(!CheckAvailableServerPort(Port))
                {
                    throw new InvalidOperationException("The specified Port:" + Port + " is not available");
                }

                ExtensionMethods.RetryHelper.RunAsyncWithRetry(RunWebServer, TimeSpan.FromSeconds(1), 5);
            }
            else
            {
                ExtensionMethods.RetryHelper.RunAsyncWithRetry(RunWebServerByFindingAnAvailablePort, TimeSpan.FromSeconds(1), 5);
            }
        }

        private void RunWebServerByFindingAnAvailablePort()
        {
            int port = FindAvailablePort();
            RunWebServer(port);
        }

        private int FindAvailablePort()
        {
            // Both bounds must be nonzero to be used; otherwise the range 10000 to 20000 is
            // searched.
            if (configuration.StartPort != 0 && configuration.EndPort != 0)
            {
                return GetAvailablePort(configuration.StartPort, configuration.EndPort);
            }
            else
            {
                return GetAvailablePort(10000, 20000);
            }
        }

        private void RunWebServer()
        {
            RunWebServer(this.Port);
        }

        private void RunWebServer(int port)
        {
            string baseAddress = string.Format(baseAddressFormat, port);
            log.Info("Trying to start internal web server using port: " + port);

            // Leaving this block disposes the host and frees the port before isRunning is set back
            // to false.
            using (WebApp.Start<ApplicationMasterStartup>(baseAddress))
            {
                // The flag is set only after WebApp.Start returns, so if starting throws,
                // isRunning stays false and the exception goes to the retry helper.
                SetRunningStatus(true);
                configuration.ListeningPort = port.ToString();
                Port = port;
                log.Info("Internal Web Server is started and listening port : " + port);
                // Blocks until Stop sets the event.
                mre.WaitOne();
            }
            SetRunningStatus(false);
        }

        private void SetRunningStatus(bool status)
        {
            isRunning = status;
        }

        public void Stop()
        {
            // Stop acts only once RunWebServer has set isRunning; before that, the event is left
            // unset.
            if (IsRunning)
            {
                mre.Set();
            }
        }

        private int GetAvailablePort(int startPort = 10000, int endPort = 20000)
        {
            if (startPort < 0) throw new ArgumentException("Start port number should not be negative.");
            if (endPort < 0) throw new ArgumentException("End port number should not be negative.");
            if (startPort > endPort) throw new ArgumentException("Start port number is greater than endPort.");

            // The end is exclusive: the range 10000 to 20000 tests 10000 through 19999, and equal
            // bounds test nothing and reach the throw.
            for (int p = startPort; p < endPort; ++p)
            {
                if (CheckAvailableServerPort(p))
                {
                    return p;
                }
            }

            throw new System.NotSupportedException($"Cannot find an available port in specified range {startPort} - {endPort}");
        }

        private bool CheckAvailableServerPort(int port)
        {
            bool isAvailable = true;
            // Evaluate current system tcp listeners. This is the same information provided
            // by the netstat command line application, just in .Net strongly-typed object
            // form.  We will look through the list, and if the port we would like to use
            // is occupied, we will set isAvailable to false.
            IPGlobalProperties ipGlobalProperties = IPGlobalProperties.GetIPGlobalProperties();
            IPEndPoint[] ipEndPoints = ipGlobalProperties.GetActiveTcpListeners();

            // A listener on any local address with this port counts as taken, and the result holds
            // only at the moment of the call.
            foreach (IPEndPoint endpoint in ipEndPoints)
            {
                if (endpoint.Port == port)
                {
                    isAvailable = false;
                    break;
                }
            }
            return isAvailable;
        }
    }
}
