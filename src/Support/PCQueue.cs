/*
 * A bounded queue with one consumer thread that hands the items to onDequeued in the order they
 * came. TryEnqueue refuses an item when the queue is full or stopped. An exception thrown by
 * onDequeued goes to onException and the thread goes on with the next item.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
namespace SOLNOTEC.Support
{
	public class PCQueue<T>
	{
		public Action<T> onDequeued;
		public Action<string, Exception> onException;

		private readonly string name;
		private readonly BlockingCollection<T> items;
		private readonly CancellationTokenSource stopped = new CancellationTokenSource();
		private readonly Thread thread;

		public PCQueue(string name, ThreadPriority priority, int capacity)
		{
			this.name = name;
			items = new BlockingCollection<T>(capacity);
			thread = new Thread(consume) { Name = name, Priority = priority, IsBackground = true };
			thread.Start();
		}

		/// <summary>
		/// Queues the item, or returns false when the queue is full or stopped.
		/// </summary>
		public bool TryEnqueue(T item)
		{
			try
			{
				return items.TryAdd(item);
			}
			catch (InvalidOperationException)
			{
				// Stop has been called.
				return false;
			}
		}

		/// <summary>
		/// Takes no more items. With wait, the items already queued are handed on and the call
		///  returns when the thread has ended; without, they are dropped and the item being
		///  handled is the last.
		/// </summary>
		public void Stop(bool wait)
		{
			items.CompleteAdding();
			if (!wait)
			{
				stopped.Cancel();
				return;
			}
			thread.Join();
		}

		private void consume()
		{
			try
			{
				foreach (T item in items.GetConsumingEnumerable(stopped.Token))
				{
					try
					{
						onDequeued?.Invoke(item);
					}
					catch (Exception e)
					{
						onException?.Invoke(name, e);
					}
				}
			}
			catch (OperationCanceledException)
			{
				// Stopped without waiting.
			}
		}
	}
}
