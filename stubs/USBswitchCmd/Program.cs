// Stand-in for USBswitchCmd.exe, the USB relay tool of the terminal's Windows host. It switches a
// simulated relay, whose state it keeps in relay.state beside itself, and prints the state set.
using System;
using System.IO;

namespace USBswitchCmd
{
    static class Program
    {
        static int Main(string[] args)
        {
            if (args.Length != 1 || (args[0] != "1" && args[0] != "0"))
            {
                Console.WriteLine("Usage: USBswitchCmd 1|0");
                return 1;
            }
            string state = args[0] == "1" ? "ON" : "OFF";
            File.WriteAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "relay.state"), state);
            Console.WriteLine("Relay " + state);
            return 0;
        }
    }
}
