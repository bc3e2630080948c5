namespace CommonUtil
{
    using System;
    using System.Collections.Generic;
    using System.Threading;

    public static class Retry
    {
        /// <summary>
        /// Runs an action with a wait and a retry count.
        /// </summary>
        public static void Do(
            Action action,
            TimeSpan retryInterval,
            int retryCount)
        {
            Do<object>(() =>
            {
                action();
                return null;
            }, retryInterval, retryCount);
        }

        /// <summary>
        /// Calls the function up to retryCount times, waiting retryInterval before each new try,
        /// and returns its first result. When every try throws, an AggregateException holds them.
        /// </summary>
        public static T Do<T>(
            Func<T> action,
            TimeSpan retryInterval,
            int retryCount)
        {
            var exceptions = new List<Exception>();

            for (int retry = 0; retry < retryCount; retry++)
            {
                try
                {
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
    }
}
