// The host's part, as Android would do it: start the launcher activity the app's manifest names
// on the stand-in device, let it settle, and print what the screen shows.
using System;
using Handheld;

namespace Start
{
    static class Program
    {
        static int Main()
        {
            Handset.Start();
            Console.Write(Handset.Dump());
            return 0;
        }
    }
}
