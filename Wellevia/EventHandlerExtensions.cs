using System;

namespace Wellevia
{
	/// <summary>
	/// Raises events only when somebody listens to them.
	/// </summary>
	public static class EventHandlerExtensions
	{
		/// <summary>
		/// Extension calls work on a null delegate. Null means no subscribers, so nothing is
		/// raised.
		/// </summary>
		public static void RaiseSafe<T>(this EventHandler<T> handler, object sender, T e) where T : EventArgs
		{
			var copy = handler;
			if (copy != null) {
				copy(sender, e);
			}
		}

		public static void RaiseSafe(this EventHandler handler, object sender, EventArgs e)
		{
			var copy = handler;
			if (copy != null) {
				copy(sender, e);
			}
		}
	}
}
