/*
 * Status sender used by both runners: Start writes a console line, and Stop does nothing.
 */
using System;

namespace Keysight.TestingLab.API
{
    /// <summary>
    /// ApplicationMaster status sender.
    /// </summary>
    class ApplicationMasterStatusSender : AbstractStatusSender
    {
        public override void Start()
        {
            Console.WriteLine("ApplicationMasterStatusSender Started");
        }

        public override void Stop()
        {
        }
    }
}
