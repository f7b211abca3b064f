using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using UnityEngine.StandIn;

namespace SiegeCastles.Host
{
    /// <summary>
    /// The program's start: `dotnet run --project host -- [--data DIR] [--frames N] [--link URL]`.
    /// Sets the data folder, boots the game on the Unity stand-in and runs frames until
    /// Application.Quit or N frames. Each line on standard input is a host line (GameHost.Do): a press, drag, typed text, key, or a tap on the button of that name.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            string dataFolder = Path.Combine(Directory.GetCurrentDirectory(), "data");
            int frames = 20000;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--data": dataFolder = args[i + 1]; break;
                    case "--frames": frames = int.Parse(args[i + 1]); break;
                    // The player opens the app through a link (a cold start: Application.absoluteURL).
                    case "--link": UnityEngine.Application.absoluteURL = args[i + 1]; break;
                    default: Console.Error.WriteLine($"unknown option {args[i]}"); return 2;
                }
            }

            var taps = new ConcurrentQueue<string>();
            if (Console.IsInputRedirected)
            {
                new Thread(() =>
                {
                    string line;
                    while ((line = Console.In.ReadLine()) != null)
                    {
                        if (line.Trim().Length > 0)
                        {
                            taps.Enqueue(line.Trim());
                        }
                    }
                }) { IsBackground = true }.Start();
                Thread.Sleep(100);
            }

            GameHost.Boot(dataFolder);
            for (int frame = 0; frame < frames && !Engine.QuitRequested; frame++)
            {
                if (taps.TryPeek(out string button) && GameHost.Do(button))
                {
                    taps.TryDequeue(out _);
                }
                Engine.Step();
            }
            // The player leaves the app, as a phone tells a Unity game: it loses focus (the game saves).
            Engine.SetApplicationFocus(false);
            Console.WriteLine($"Stopped after {UnityEngine.Time.frameCount} frames in state {GameHost.CurrentState}, scene {UnityEngine.SceneManagement.SceneManager.GetActiveScene().name}");
            return 0;
        }
    }
}
