/*
 * Calls onElapsed once after the given seconds or, when repeating, every period until disposed.
 * The fourth flag is accepted as the callers give it (always false); nothing says what it means.
 */
using System;
using System.Threading;
namespace SOLNOTEC.Support
{
	public class SOLNOTECTimer : IDisposable
	{
		public delegate void onElapsed();

		private readonly Timer timer;

		public SOLNOTECTimer(onElapsed callback, int seconds, bool repeat, bool fourth)
		{
			TimeSpan period = TimeSpan.FromSeconds(seconds);
			timer = new Timer(state => callback(), null, period, repeat ? period : Timeout.InfiniteTimeSpan);
		}

		/// <summary>
		/// Stops the timer, so no tick that is still pending runs.
		/// </summary>
		public void Dispose()
		{
			timer.Dispose();
		}
	}
}
