// The start: plays the Unity player's part for Insaat3D on the engine stand-in.
// dotnet run --project example [-- --platform Android|IPhonePlayer] [--dpi N] [--width W --height H]
using System;
using UnityEngine;

static class Program
{
    static void Main(string[] args)
    {
        RuntimePlatform platform = RuntimePlatform.WindowsWebPlayer;
        float dpi = 96;
        int width = 1024, height = 768;
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            switch (args[i])
            {
                case "--platform": platform = (RuntimePlatform)Enum.Parse(typeof(RuntimePlatform), args[i + 1]); break;
                case "--dpi": dpi = float.Parse(args[i + 1]); break;
                case "--width": width = int.Parse(args[i + 1]); break;
                case "--height": height = int.Parse(args[i + 1]); break;
            }
        }
        Host host = new Host(platform, dpi, width, height);
        Console.Write(host.Display());
        string line;
        while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            if (line.Trim().Length == 0) continue;
            try { host.Command(line.Trim()); }
            catch (Exception e) { Console.WriteLine("! " + e.Message); }
            Console.Write(host.Display());
        }
    }
}
