namespace CommonUtil
{
    using System;

    public static class Retry
    {
        /// <summary>
        /// Runs an action with a wait and a retry count; the body is empty.
        /// </summary>
        public static void Do(
            Action action,
            TimeSpan retryInterval,
            int retryCount)
        {
        }

        /// <summary>
        /// Returns default(T) without ever calling the function.
        /// </summary>
        public static T Do<T>(
            Func<T> action,
            TimeSpan retryInterval,
            int retryCount)
        {
            return default(T);
        }
    }
}
