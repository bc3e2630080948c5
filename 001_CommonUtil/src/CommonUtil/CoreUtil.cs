using System;

namespace CommonUtil
{
	/// <summary>
	/// Helpers for the exceptions of asynchronous calls, whose real cause sits inside an
	/// AggregateException or as an inner exception.
	/// </summary>
	public static class CoreUtil
	{
		/// <summary>
		/// Returns the first exception of type T in ex, its inner exceptions and, for an
		/// AggregateException, all the exceptions it holds; null if there is none.
		/// </summary>
		public static T FindException<T>(Exception ex) where T : Exception
		{
			if (ex == null) return null;
			if (ex is T found) return found;
			if (ex is AggregateException aggregate)
			{
				foreach (Exception inner in aggregate.InnerExceptions)
				{
					T innerFound = FindException<T>(inner);
					if (innerFound != null) return innerFound;
				}
				return null;
			}
			return FindException<T>(ex.InnerException);
		}
	}
}
