/*
 * What a media player is doing: stopped, playing, paused or buffering.
 */
namespace SOLNOTEC.BaseClass
{
	public enum SOLNOTECMediaPlayerState { stopped, playing, paused, buffering }
}
