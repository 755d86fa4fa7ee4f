using System;

namespace Host
{
    // The start: plays the Unity player's part and reads the player's commands from standard input.
    public static class Program
    {
        public static int Main(string[] args)
        {
            Session session = new Session();
            Console.Write(session.Execute("show"));
            string line;
            while (!session.Ended && (line = Console.ReadLine()) != null)
            {
                Console.Write(session.Execute(line));
            }
            return 0;
        }
    }
}
