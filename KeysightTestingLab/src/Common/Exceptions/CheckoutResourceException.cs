/*
 * An Exception subtype whose only constructor passes a message to the base class.
 */
using System;

namespace Keysight.TestingLab.Common.Exceptions
{
    public class CheckoutResourceException : Exception
    {
        public CheckoutResourceException(string message) : base(message)
        {
        }
    }
}
