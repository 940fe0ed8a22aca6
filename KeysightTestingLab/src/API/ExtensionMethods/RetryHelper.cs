/*
 * Retries a synchronous call and sleeps between attempts. If every attempt fails, it throws one
 * AggregateException that holds all of their exceptions.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Keysight.TestingLab.API.ExtensionMethods
{
    public static class RetryHelper
    {
        internal static void Do(
        Action action,
        TimeSpan retryInterval,
        int retryCount = 3)
        {
            // The action is wrapped as a function that returns null, so the one retry loop serves
            // both overloads.
            Do<object>(() =>
            {
                action();
                return null;
            }, retryInterval, retryCount);
        }

        internal static T Do<T>(
        Func<T> action,
        TimeSpan retryInterval,
        int retryCount = 3)
        {
            var exceptions = new List<Exception>();
            // retryCount is the total number of attempts, not the number of extra tries. A count
            // of 0 or less runs nothing and throws an empty AggregateException.
            for (int retry = 0; retry < retryCount; retry++)
            {
                try
                {
                    // There is no sleep before the first attempt. With the default count of 3, the
                    // call can make three attempts with two sleeps.
                    if (retry > 0)
                        Thread.Sleep(retryInterval);
                    return action();
                }
                catch (Exception ex)
                {
                    exceptions.Add(ex);
                }
            }
            throw new AggregateException(exceptions);
        }

        /// <summary>
        /// The returned task holds the final failure, so a failure that no caller awaits does not
        /// end the process.
        /// </summary>
        internal static async Task RunAsyncWithRetry(this Action action, TimeSpan timeSpan, int retryCount)
        {
            // Task.Run keeps the blocking sleeps of Do off the caller's thread.
            await Task.Run(() =>
            {
                RetryHelper.Do(action, timeSpan, retryCount);
            }).ConfigureAwait(false);
        }
    }
}
