// The start: does Unity's part and no more. Runs the player loop at 60 frames a second of simulated time and reads
// commands from standard input, one a line: N (run N frames), key names (pressed during the next frame),
// "hold K" / "release K", "quit" (or end of input).
using System;
using UnityEngine;

static class Program
{
    static int Main(string[] args)
    {
        Engine.FrameRate = 60;
        string line;
        while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
        {
            var words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) continue;
            int frames;
            if (words[0] == "quit") break;
            if (int.TryParse(words[0], out frames)) Engine.RunFrames(frames);
            else if (words[0] == "hold" || words[0] == "release")
            {
                for (int i = 1; i < words.Length; i++)
                    if (TryKey(words[i], out var key)) { if (words[0] == "hold") Input.Hold(key); else Input.Release(key); }
            }
            else
            {
                foreach (var w in words) if (TryKey(w, out var key)) Input.Press(key);
                Engine.Step();
            }
        }
        return 0;
    }

    static bool TryKey(string name, out KeyCode key)
    {
        if (Enum.TryParse(name, true, out key)) return true;
        Console.WriteLine("Unknown key: " + name);
        return false;
    }
}
