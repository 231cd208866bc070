// The start: does the host's part for the mod, as ScriptHookVDotNet does in the game, through the
// stand-in. The player (PLAYER_ZERO) sits in an ADDER with the engine running; then each line of
// standard input is one frame: words that name a GTA.Control are held, key:NAME presses that key,
// NAME=VALUE sets the answer of the native NAME or a property (Speed, CurrentGear, EngineRunning,
// WantedLevel, MissionFlag), vehicle=MODEL seats the player in a new vehicle and vehicle= takes him out.
// Each frame prints what it recorded, leaving out the lines that the previous frame recorded too.
using System;
using System.Collections.Generic;
using System.Globalization;
using Keys = System.Windows.Forms.Keys;
using GTA;
using GTA.Native;

namespace Example
{
    static class Program
    {
        static void Main()
        {
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            Host.Seat("ADDER").EngineRunning = true;
            EnhancedDrivingExperience.EnhancedDrivingExperience script = new EnhancedDrivingExperience.EnhancedDrivingExperience();
            HashSet<string> previous = new HashSet<string>();
            string line;
            for (int frame = 1; (line = Console.ReadLine()) != null; frame++)
            {
                Host.Record.Clear();
                List<Control> held = new List<Control>();
                List<Keys> keys = new List<Keys>();
                foreach (string word in line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    try
                    {
                        Read(word, held, keys);
                    }
                    catch (Exception e)
                    {
                        Console.Error.WriteLine(word + ": " + e.Message);
                    }
                }
                Host.Hold(held.ToArray());
                foreach (Keys key in keys)
                {
                    Host.KeyDown(script, key);
                }
                Host.Tick(script);
                Console.WriteLine("-- frame " + frame);
                foreach (string recorded in Host.Record)
                {
                    if (!previous.Contains(recorded))
                    {
                        Console.WriteLine(recorded);
                    }
                }
                previous = new HashSet<string>(Host.Record);
            }
        }

        static void Read(string word, List<Control> held, List<Keys> keys)
        {
            string[] pair = word.Split(new[] { '=' }, 2);
            Control control;
            Hash native;
            if (word.StartsWith("key:"))
            {
                keys.Add((Keys)Enum.Parse(typeof(Keys), word.Substring(4), true));
            }
            else if (pair.Length == 1 && Enum.TryParse(word, out control))
            {
                held.Add(control);
            }
            else if (pair.Length == 1)
            {
                Console.Error.WriteLine("not a control: " + word);
            }
            else if (pair[0] == "vehicle")
            {
                Host.Seat(pair[1]);
            }
            else if (Enum.TryParse(pair[0], out native))
            {
                Host.Answer(native, pair[1]);
            }
            else
            {
                Set(pair[0], pair[1]);
            }
        }

        static void Set(string name, string value)
        {
            Vehicle vehicle = Game.Player.Character.CurrentVehicle;
            switch (name)
            {
                case "Speed":
                    vehicle.Speed = float.Parse(value, CultureInfo.InvariantCulture);
                    break;
                case "CurrentGear":
                    vehicle.CurrentGear = int.Parse(value, CultureInfo.InvariantCulture);
                    break;
                case "EngineRunning":
                    vehicle.EngineRunning = bool.Parse(value);
                    break;
                case "WantedLevel":
                    Game.Player.WantedLevel = int.Parse(value, CultureInfo.InvariantCulture);
                    break;
                case "MissionFlag":
                    Game.MissionFlag = bool.Parse(value);
                    break;
                default:
                    Console.Error.WriteLine("not a native or property: " + name);
                    break;
            }
        }
    }
}
