/*
 * Callback that carries a line of console text, raised by extensions for their owner to show.
 */
namespace SOLNOTEC.SDK.Definitions
{
    public delegate void sendString(string message);
}
