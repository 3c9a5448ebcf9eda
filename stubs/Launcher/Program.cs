// The launcher (plays Android's part): starts DraviTix.Droid's MainLauncher activity on the stand-in device and
// runs the text screen: one command a line from the keyboard or a piped script, the screen printed after each.
using System;
using System.Collections.Concurrent;
using System.Threading;
using Android.StandIn;

namespace Launcher
{
    static class Program
    {
        /// <summary>Commands: see README (tap N, type N text, pick N i, check N, select N, answer K, back, flyout, push key=value…, open URI, wait S, quit).</summary>
        static int Main(string[] args)
        {
            Console.OutputEncoding = System.Text.Encoding.UTF8;
            var device = AndroidDevice.Start(typeof(DraviTix.Droid.MainActivity).Assembly);
            device.WaitIdle(30);
            Console.Write(device.Run(""));

            var input = new BlockingCollection<string>();
            new Thread(() =>
            {
                string read;
                while ((read = Console.ReadLine()) != null)
                    input.Add(read);
                input.CompleteAdding();
            }) { IsBackground = true }.Start();

            bool prompt = !Console.IsInputRedirected;
            while (!device.IsFinished)
            {
                if (prompt)
                    Console.Write("> ");
                prompt = false;
                if (!input.TryTake(out var line, 200))
                {
                    if (input.IsCompleted)
                        break;
                    continue;
                }
                prompt = !Console.IsInputRedirected;
                if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#"))
                    continue;
                if (Console.IsInputRedirected)
                    Console.WriteLine("> " + line);
                Console.Write(device.Run(line));
            }
            if (!device.IsFinished)
                device.Stop();
            return 0;
        }
    }
}
