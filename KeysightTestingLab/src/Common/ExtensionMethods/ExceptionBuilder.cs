/*
 * Guard extension methods that throw ArgumentNullException for a null object, or for a null or
 * empty string.
 */
using System;

namespace Keysight.TestingLab.Common.ExtensionMethods
{
    /// <summary>
    /// Helpers that throw ArgumentNullException, naming the parameter only when a name is given.
    /// </summary>
    public static class ExceptionBuilder
    {
        /// <summary>
        /// As an extension on Object it can be called on a null reference, for example
        /// value.ArgThrowOnNull(nameof(value)), because extension calls compile to static calls.
        /// </summary>
        public static void ArgThrowOnNull(this Object argument, string paramName = "")
        {
            if (argument == null)
            {
                if (!String.IsNullOrEmpty(paramName))
                {
                    throw new ArgumentNullException(paramName);
                }
                else
                {
                    throw new ArgumentNullException();
                }
            }
        }

        public static void StringArgThrowOnNullOrEmpty(this string argument, string paramName = "")
        {
            // An empty string is rejected as well, and it still raises ArgumentNullException
            // rather than ArgumentException.
            if (String.IsNullOrEmpty(argument))
            {
                if (!String.IsNullOrEmpty(paramName))
                {
                    throw new ArgumentNullException(paramName);
                }
                else
                {
                    throw new ArgumentNullException();
                }
            }
        }
    }
}
