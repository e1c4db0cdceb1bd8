/*
 * A flag that is set while a file of the given name exists in the given folder. A relative folder
 * lies under the program's base directory. Start creates the folder when missing and watches it;
 * the flag counts as unset until then, and onChanged gets the new state each time it changes,
 * including a file found there at Start.
 */
using System;
using System.IO;
namespace SOLNOTEC.Support
{
	public class SOLNOTECFileFlag : IDisposable
	{
		public Action<string, Exception> onException;
		public Action<bool> onChanged;

		private readonly string folder;
		private readonly string name;
		private FileSystemWatcher watcher;
		private volatile bool set;
		private object sync = new object();

		public SOLNOTECFileFlag(string folder, string name)
		{
			this.folder = Path.Combine(AppContext.BaseDirectory, folder);
			this.name = name;
		}

		/// <summary>
		/// True while the file exists, as last seen by Start or the watcher; false before Start.
		/// </summary>
		public bool isSet
		{
			get { return set; }
		}

		public void Start()
		{
			try
			{
				Directory.CreateDirectory(folder);
				watcher = new FileSystemWatcher(folder, name);
				watcher.Created += (sender, e) => check();
				watcher.Deleted += (sender, e) => check();
				watcher.Renamed += (sender, e) => check();
				watcher.EnableRaisingEvents = true;
				// The flag starts unset, so a file already there is reported as a change, which is why
				// handlers are attached before Start.
				check();
			}
			catch (Exception e)
			{
				onException?.Invoke(name, e);
			}
		}

		public void Dispose()
		{
			watcher?.Dispose();
		}

		/// <summary>
		/// Reads the flag again and calls onChanged when it differs from the last state.
		/// </summary>
		private void check()
		{
			bool now = File.Exists(Path.Combine(folder, name));
			lock (sync)
			{
				if (now == set)
					return;
				set = now;
			}
			onChanged?.Invoke(now);
		}
	}
}
