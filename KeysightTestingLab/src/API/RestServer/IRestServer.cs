/*
 * Contract for a REST server with a settable port, a running flag and start and stop calls.
 */
namespace Keysight.TestingLab.API.RestServer
{
    public interface IRestServer
    {
        int Port { get; set; }

        bool IsRunning { get; }

        void Start();

        void Stop();
    }
}
