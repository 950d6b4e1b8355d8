/*
 * The start: runs the game in the console. Reads commands from stdin, one a line (click PATH,
 * wait SECONDS, screen, quit), and prints the screen once at start and after each command.
 */
using System;

namespace BitcoinDealer.Player
{
    public static class Program
    {
        public static void Main()
        {
            Host.Start();
            Console.Write(Host.Screen());
            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                if (line.Trim().Length > 0)
                {
                    Console.Write(Host.Execute(line));
                }
            }
        }
    }
}
