/*
 * A media player: its state, what it plays (title, artist in show, album), which transport
 * buttons it offers, and the transport requests.
 */
namespace SOLNOTEC.BaseClass
{
	public class SOLNOTECMediaPlayerDevice : SOLNOTECBaseDevice
	{
		public SOLNOTECMediaPlayerState state { get; set; }
		public SOLNOTECMediaKind kind { get; set; }
		public bool canControl { get; set; }
		public bool hasPlay { get; set; }
		public bool hasPause { get; set; }
		public bool hasStop { get; set; }
		public bool hasNext { get; set; }
		public bool hasPrevious { get; set; }
		public string title { get; set; }
		public string show { get; set; }
		public string album { get; set; }

		public virtual void setPlay() { }
		public virtual void setPause() { }
		public virtual void setStop() { }
		public virtual void setNext() { }
		public virtual void setPrevious() { }
	}
}
