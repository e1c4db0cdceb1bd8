/*
 * Decides whether debug logging is on by OR-ing four sources: the atStart argument, the last
 * polled result of alsoOn, and two file flags that Start creates. Every source change goes to
 * process, which recomputes the result under a lock, prints and records any change, starts the
 * logger when turning on and then raises onChanged. Start must be called for the flags and the
 * polling to exist, so before it only atStart counts. Dispose marks the switch, so that later poll
 * and flag callbacks do nothing, and releases the watchers and the logger.
 */
using System;
using System.Reflection;
using Crestron.SimplSharp;
using SOLNOTEC.Support;
namespace SOLNOTEC.License
{
	/// <summary>
	/// Turns a driver's debug logging on and off. It is on when constructed
	///  with <c>atStart</c>, when either of two <c>SOLNOTECFileFlag</c>s (one
	///  for the given assembly and one for engineering) is set, or when
	///  <c>alsoOn</c>, which is polled, returns true. While on, its
	///  <c>Logger</c> runs and shows its messages on the console.
	/// </summary>
	public class SOLNOTECDebugSwitch : IDisposable
	{
		public Action<bool> onChanged;
		public Action<string, Exception> onException;
		public Action<string> onConsole;
		public Func<bool> alsoOn;

		private SOLNOTECLogger logger = new SOLNOTECLogger();
		private bool switchedOn;
		private string version = R.noVersion;
		private Assembly assembly;
		private string module;
		private bool atStart;
		private SOLNOTECFileFlag driverFlag;
		private SOLNOTECFileFlag engineeringFlag;
		private SOLNOTECPolling polling;
		/// <summary>
		/// This is the last result of alsoOn, which pollAlsoOn compares against to detect a change.
		/// </summary>
		private bool forced;
		/// <summary>
		/// Set by Dispose and checked at the start of pollAlsoOn and process, so late timer or flag
		/// callbacks have no effect.
		/// </summary>
		private bool disposed;
		private object sync = new object();

		/// <summary>
		/// True if this <c>SOLNOTECDebugSwitch</c> is on.
		/// </summary>
		public bool isOn
		{
			get { return switchedOn; }
		}

		private void setOn(bool value)
		{
			switchedOn = value;
		}

		/// <summary>
		/// A switch for the given assembly whose console messages start with
		///  the given module name, on from the start if <c>atStart</c> is true.
		/// </summary>
		public SOLNOTECDebugSwitch(Assembly assembly, string module, bool atStart)
		{
			this.assembly = assembly;
			this.module = module;
			this.atStart = atStart;
			setOn(atStart);
			// A switch that is on from the start begins logging at once, without waiting for
			// Start.
			if (isOn)
				startLogging();
		}

		/// <summary>
		/// The logger that this switch starts when it turns on.
		/// </summary>
		public SOLNOTECLogger Logger
		{
			get { return logger; }
		}

		private void setLogger(SOLNOTECLogger value)
		{
			logger = value;
		}

		/// <summary>
		/// The version of the driver's assembly as found by <c>Start</c>, or a
		///  placeholder when it has none.
		/// </summary>
		public string driverVersion
		{
			get { return version; }
		}

		private void setDriverVersion(string value)
		{
			version = value;
		}

		/// <summary>
		/// Implements <c>IDisposable.Dispose</c>.
		/// </summary>
		public void Dispose()
		{
			onConsole?.Invoke(R.SOLNOTECDebugSwitch_Dispose);
			// disposed is set before the watchers are released, so callbacks arriving in the
			// meantime return early.
			disposed = true;
			polling?.Dispose();
			driverFlag?.Dispose();
			engineeringFlag?.Dispose();
			Logger?.Stop();
		}

		/// <summary>
		/// Determines the driver's version, starts watching both flags and, if
		///  <c>alsoOn</c> is set, starts polling it.
		/// </summary>
		public void Start()
		{
			string name = assembly.GetName().Name;
			setDriverVersion(SOLNOTECLicenseFiles.driverVersion(assembly));
			// An empty version is shown as R.noVersion instead.
			if (driverVersion == string.Empty)
				setDriverVersion(R.noVersion);
			onConsole?.Invoke(R.SOLNOTECDebugSwitch_Start + name);
			if (atStart)
				CrestronConsole.PrintLine(module + R.dashSeparator + driverVersion + R.started);
			driverFlag = new SOLNOTECFileFlag(R.debug, name);
			engineeringFlag = new SOLNOTECFileFlag(R.debug, R.engineering);
			foreach (SOLNOTECFileFlag f in new SOLNOTECFileFlag[] { driverFlag, engineeringFlag })
			{
				// Handlers are attached before each flag starts, so no change is missed.
				f.onException = onFlagException;
				f.onChanged = onFlagChanged;
				f.Start();
			}
			// Without alsoOn there is nothing to poll, so forced stays false.
			if (alsoOn == null)
				return;
			polling = new SOLNOTECPolling
			{
				lowPriority = false,
				onException = onPollingException,
				onTimedout = pollAlsoOn
			};
			polling.Start(30);
			// The first poll runs immediately rather than after the first timer period.
			pollAlsoOn();
		}

		/// <summary>
		/// Records the result of <c>alsoOn</c> and reevaluates the state when
		///  it has changed.
		/// </summary>
		private void pollAlsoOn()
		{
			if (disposed)
				return;
			bool result = false;
			try
			{
				// An exception from alsoOn is reported and counts as false, as a missing alsoOn
				// does.
				result = alsoOn?.Invoke() ?? false;
			}
			catch (Exception e)
			{
				onException?.Invoke(R.SOLNOTECDebugSwitch_alsoOn, e);
			}
			// Only a change in the polled result reevaluates the switch.
			if (result == forced)
				return;
			forced = result;
			process();
		}

		/// <summary>
		/// Logs the given message.
		/// </summary>
		public void Log(string message)
		{
			Logger.Log(message);
		}

		/// <summary>
		/// Turns this switch on or off as its sources say, printing the change
		///  on the console, starting the logger when turning on and then
		///  calling <c>onChanged</c>.
		/// </summary>
		private void process()
		{
			onConsole?.Invoke(R.SOLNOTECDebugSwitch_Process);
			if (disposed)
				return;
			bool on;
			lock (sync)
			{
				// Because atStart is part of the OR, a switch constructed as on never turns off,
				// and flags not yet created count as unset.
				on = atStart || forced || (driverFlag?.isSet ?? false) ||
					(engineeringFlag?.isSet ?? false);
				// When nothing changes, nothing is printed and onChanged is not raised.
				if (on == isOn)
					return;
				CrestronConsole.PrintLine(module + R.dashSeparator + driverVersion + R.debugState +
					(on ? R.on : R.off));
				setOn(on);
				// Only turning on touches the logger; turning off leaves it running until Dispose
				// stops it.
				if (on)
					startLogging();
			}
			// onChanged runs outside the lock, so a handler does not hold up other threads that
			// are evaluating the switch.
			onChanged?.Invoke(on);
		}

		/// <summary>
		/// Starts the logger and has it show its messages on the console unless
		///  it already shows them elsewhere.
		/// </summary>
		private void startLogging()
		{
			Logger.Start();
			// An existing display handler is kept, and messages go to the console only when none
			// is set.
			if (Logger.displayMessage == null)
				Logger.displayMessage = display;
		}

		// ! onException ! //

		/// <summary>
		/// Passes a flag's exception on to <c>onException</c>.
		/// </summary>
		private void onFlagException(string name, Exception e)
		{
			onException?.Invoke(name, e);
		}

		// ! onChanged ! //

		/// <summary>
		/// Reevaluates the state when a flag has changed.
		/// </summary>
		private void onFlagChanged(bool on)
		{
			process();
		}

		// ! onException ! //

		/// <summary>
		/// Passes the polling's exception on to <c>onException</c>.
		/// </summary>
		private void onPollingException(string name, Exception e)
		{
			onException?.Invoke(name, e);
		}

		// ! Logger.displayMessage ! //

		/// <summary>
		/// Prints the given message on the console after the module name.
		/// </summary>
		private void display(string message)
		{
			CrestronConsole.PrintLine(module + R.dashSeparator + message);
		}
	}
}
