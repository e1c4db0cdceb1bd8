// Stand-in for the host's console (Crestron.SimplSharp.CrestronConsole): a line goes to standard output.
using System;

namespace Crestron.SimplSharp
{
    public static class CrestronConsole
    {
        public static void PrintLine(string message)
        {
            Console.WriteLine(message);
        }
    }
}
