/*
 * What a media player is playing: nothing, audio with a known title, or a broadcast.
 */
namespace SOLNOTEC.BaseClass
{
	public enum SOLNOTECMediaKind { none, audio, broadcast }
}
