// Stand-in for the phone's app start (the Android head's MainActivity): starts the Application named on the
// command line (default BrilaRio.App) on the phone stand-in and reads screen commands from standard input.
using System;

// The app package's version (Directory.Build.props generates no assembly info), as the launcher's Forms
// variables name it ("V 2.1"); the Essentials stand-in's AppInfo and VersionTracking report it.
[assembly: System.Reflection.AssemblyVersion("2.1.0.0")]

namespace PhoneHost
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            using (var phone = new Phone())
            {
                Console.Write(phone.Start(args.Length > 0 ? args[0] : "BrilaRio.App"));
                Console.WriteLine("(commands: " + Phone.Commands + ")");
                string line;
                while (phone.Crash == null && (line = Console.ReadLine()) != null && line.Trim() != "quit")
                {
                    if (phone.Asking && !line.StartsWith("alert "))
                        line = "alert " + line;
                    Console.WriteLine("> " + line);
                    Console.Write(phone.Do(line));
                }
                return phone.Crash == null ? 0 : 1;
            }
        }
    }
}
