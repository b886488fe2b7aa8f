// Stand-in phone: starts the app, prints the screen after each typed line and sleeps the app on quit.
using System;

namespace Belvara.Phone
{
    public static class Program
    {
        public static void Main()
        {
            var phone = Phone.Start();
            Console.WriteLine(phone.Screen);
            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                Console.WriteLine("> " + line);
                Console.WriteLine(phone.Type(line));
            }
            phone.Sleep();
        }
    }
}
