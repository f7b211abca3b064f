using System;

namespace SiegeCastles.Host
{
    // The program's start: plays Unity's part for the game.
    public static class Program
    {
        public static int Main(string[] args)
        {
            Console.WriteLine("Siege Castles host");
            return 0;
        }
    }
}
