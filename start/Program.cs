// The start: builds the game's scenes on the engine stand-in and runs them. One command a line:
// Class.Method [args] (a click calls that handler), tap X Y, swipe X1 Y1 X2 Y2, wait SECONDS, key NAME, pause,
// resume, quit. After each line it prints what the screen shows.
using System;

namespace Start
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            using (var host = new Host())
            {
                host.Start();
                Console.Write(Host.Screen());
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    Console.WriteLine("> " + line);
                    bool more = host.Execute(line, Console.Out);
                    Console.Write(Host.Screen());
                    if (!more)
                        break;
                }
                host.Quit();
            }
            return 0;
        }
    }
}
