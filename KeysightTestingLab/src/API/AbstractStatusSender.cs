/*
 * Base for status senders: subclasses supply Stop, and Start by default only writes a console
 * line.
 */
using System;

namespace Keysight.TestingLab.API
{
    public abstract class AbstractStatusSender
    {
        public abstract void Stop();

        public virtual void Start()
        {
            Console.WriteLine("AbstractStatusSender Started");
        }
    }
}
