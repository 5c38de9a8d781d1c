// Stand-in for the Android device's screen and keys: loads the app, points it at SYTENO_SERVICE_URL,
// starts its MainLauncher activity, then reads commands from standard input and prints the screen after each.
using System;
using Android.Host;

namespace DeviceConsole
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var url = Environment.GetEnvironmentVariable("SYTENO_SERVICE_URL");
            if (!string.IsNullOrEmpty(url))
                SyteNo.Constants.WebServiceUrl = url;

            Run(() => Device.Launch(typeof(SyteNo.Constants).Assembly));
            Console.Write(Device.Screen());

            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#"))
                    continue;
                Console.WriteLine("> " + line.Trim());
                Run(() => Device.Execute(line));
                Console.Write(Device.Screen());
            }
            return 0;
        }

        static void Run(Action action)
        {
            try
            {
                action();
            }
            catch (DeviceException ex)
            {
                Console.WriteLine("!! " + ex.Message);
            }
            catch (Exception ex)
            {
                Console.WriteLine("!! Fehler der App: " + ex);
            }
        }
    }
}
