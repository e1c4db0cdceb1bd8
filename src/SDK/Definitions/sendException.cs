/*
 * Callback that carries an exception and the area where it was caught, raised by extensions for
 * their owner to report.
 */
using System;

namespace SOLNOTEC.SDK.Definitions
{
    public delegate void sendException(string area, Exception ex);
}
