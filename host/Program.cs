using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.StandIn;

namespace Host
{
    /// <summary>
    /// Starts the game: dotnet run --project host -- [--data DIR] [--seed N] [--development]
    /// [--audio FILE.wav] [--server URL] [script]. Commands come from the script file or standard input.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            string data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".config", "unity3d",
                UnityEngine.Application.companyName, UnityEngine.Application.productName);
            int seed = 1;
            bool development = false;
            string audio = null, script = null;
            for (int i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--data": data = args[++i]; break;
                    case "--seed": seed = int.Parse(args[++i]); break;
                    case "--development": development = true; break;
                    case "--audio": audio = args[++i]; break;
                    case "--server": StartScene.ServerAddress = args[++i]; break;
                    default: script = args[i]; break;
                }
            }
            var host = new GameHost(data, seed, development);
            host.Start(audio != null);
            TextReader input = script != null ? new StreamReader(script) : Console.In;
            string line;
            while ((line = input.ReadLine()) != null && host.Run(line)) { }
            if (audio != null) Wav.Write(audio, Engine.TakeAudio());
            return 0;
        }
    }

    /// <summary>16-bit stereo PCM at the engine's output rate.</summary>
    public static class Wav
    {
        public static void Write(string path, float[] samples)
        {
            using var writer = new BinaryWriter(File.Create(path));
            int rate = UnityEngine.AudioSettings.outputSampleRate, channels = 2, bytes = samples.Length * 2;
            writer.Write("RIFF".ToCharArray());
            writer.Write(36 + bytes);
            writer.Write("WAVEfmt ".ToCharArray());
            writer.Write(16);
            writer.Write((short)1);
            writer.Write((short)channels);
            writer.Write(rate);
            writer.Write(rate * channels * 2);
            writer.Write((short)(channels * 2));
            writer.Write((short)16);
            writer.Write("data".ToCharArray());
            writer.Write(bytes);
            foreach (float s in samples) writer.Write((short)(Math.Clamp(s, -1f, 1f) * short.MaxValue));
        }
    }
}
