// Stand-in for the host's side of ScriptHookVDotNet and GTA V: what the game does around a script.
// It says which controls are held and which key is pressed this frame, sets the answers of natives,
// seats the player in a vehicle or takes him out, raises the script's events and keeps the record
// of every call the script makes into the host, one text line a call.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using GTA.Native;

namespace GTA
{
    public static class Host
    {
        internal static HashSet<Control> Held = new HashSet<Control>();
        internal static HashSet<Control> HeldBefore = new HashSet<Control>();
        internal static readonly HashSet<Keys> PressedKeys = new HashSet<Keys>();
        internal static readonly Dictionary<Hash, object> Answers = new Dictionary<Hash, object>();
        // A player switch (START_PLAYER_SWITCH) is in progress until the end of the frame that starts it.
        internal static bool Switching;

        public static List<string> Record { get; } = new List<string>();

        // A new game: the player (PLAYER_ZERO) on foot, nothing held, answered or recorded.
        public static void Reset()
        {
            Held = new HashSet<Control>();
            HeldBefore = new HashSet<Control>();
            PressedKeys.Clear();
            Answers.Clear();
            Switching = false;
            Record.Clear();
            Entity.LastHandle = 0;
            Game.Player = null;
            Game.MissionFlag = false;
        }

        // The controls held during the coming frames, until the next call.
        public static void Hold(params Control[] controls)
        {
            Held = new HashSet<Control>(controls);
        }

        public static void Answer(Hash native, object value)
        {
            Answers[native] = value;
        }

        // Seats the player in a new vehicle of that model; no model takes him out.
        public static Vehicle Seat(string model)
        {
            return Game.Player.Character.CurrentVehicle = string.IsNullOrEmpty(model) ? null : new Vehicle(new Model(model));
        }

        // A key press: Game.IsKeyPressed answers true for it until the end of the next frame.
        public static void KeyDown(Script script, Keys key)
        {
            PressedKeys.Add(key);
            script.RaiseKeyDown(new KeyEventArgs(key));
        }

        // One frame.
        public static void Tick(Script script)
        {
            script.RaiseTick();
            HeldBefore = Held;
            PressedKeys.Clear();
            Switching = false;
        }

        internal static void Add(string call, params object[] arguments)
        {
            Record.Add(arguments.Length == 0 ? call : call + " " + string.Join(", ", arguments.Select(Format)));
        }

        static string Format(object value)
        {
            switch (value)
            {
                case null:
                    return "0";
                case Entity entity:
                    return entity.Handle.ToString(CultureInfo.InvariantCulture);
                case Player player:
                    return "player";
                case string text:
                    return "\"" + text + "\"";
                case bool flag:
                    return flag ? "true" : "false";
                case IFormattable formattable:
                    return formattable.ToString(null, CultureInfo.InvariantCulture);
                default:
                    return value.ToString();
            }
        }
    }
}
