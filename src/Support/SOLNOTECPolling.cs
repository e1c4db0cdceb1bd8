/*
 * Calls onTimedout every time the given seconds pass without Dispose, on a thread of its own that
 * runs below normal priority when lowPriority is set. An exception from onTimedout goes to
 * onException and polling goes on.
 */
using System;
using System.Threading;
namespace SOLNOTEC.Support
{
	public class SOLNOTECPolling : IDisposable
	{
		public Action<string, Exception> onException;
		public Action onTimedout;

		private readonly ManualResetEvent stopped = new ManualResetEvent(false);

		public bool lowPriority { get; set; }

		public void Start(int seconds)
		{
			new Thread(() => poll(seconds))
			{
				IsBackground = true,
				Priority = lowPriority ? ThreadPriority.BelowNormal : ThreadPriority.Normal
			}.Start();
		}

		public void Dispose()
		{
			stopped.Set();
		}

		private void poll(int seconds)
		{
			while (!stopped.WaitOne(TimeSpan.FromSeconds(seconds)))
			{
				try
				{
					onTimedout?.Invoke();
				}
				catch (Exception e)
				{
					onException?.Invoke("SOLNOTECPolling", e);
				}
			}
		}
	}
}
