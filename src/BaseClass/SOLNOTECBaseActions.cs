/*
 * The base of a link to a device service: where it sends console text, exceptions, errors worth
 * showing, added and updated devices and the end of a discovery pass; the service address; whether
 * it is linked and online; and the temperature scale of its devices.
 */
using System;

namespace SOLNOTEC.BaseClass
{
	public class SOLNOTECBaseActions
	{
		public Action<string> onConsole;
		public Action<string, Exception> onException;
		public Action<string> onError;
		public Action<SOLNOTECBaseDevice> onAdd;
		public Action<SOLNOTECBaseDevice> onUpdate;
		public Action onEnd;

		public string Address { get; set; }
		public bool isLinked { get; set; }
		public bool isCentigrade { get; set; }

		/// <summary>
		/// True while the link can reach its devices; here, once it is linked.
		/// </summary>
		public virtual bool isOnline { get { return isLinked; } }

		/// <summary>
		/// Releases what the link holds; the base holds nothing.
		/// </summary>
		public virtual void Dispose() { }
	}
}
