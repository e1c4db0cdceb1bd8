/*
 * Passes the messages logged while it runs on to displayMessage; messages logged before Start or
 * after Stop are dropped.
 */
using System;
namespace SOLNOTEC.Support
{
	public class SOLNOTECLogger
	{
		public Action<string> displayMessage;

		private volatile bool running;

		public void Start()
		{
			running = true;
		}

		public void Stop()
		{
			running = false;
		}

		public void Log(string message)
		{
			if (running)
				displayMessage?.Invoke(message);
		}
	}
}
