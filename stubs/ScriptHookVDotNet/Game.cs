// Stand-in for GTA V's world as ScriptHookVDotNet shows it to a script: the player, his ped and
// vehicle, the controls of this frame and the on-screen UI. Plain: it is no game. What a script sets
// or shows is written to Host.Record; what it asks is answered from the state the host gives here.
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace GTA
{
    public static class Game
    {
        static Player player;

        public static Player Player
        {
            get { return player ?? (player = new Player()); }
            internal set { player = value; }
        }

        public static bool MissionFlag { get; set; }
        /// <summary>
        /// Always false in this stub; ScriptHookVDotNet asks the game whether the screen is faded
        /// out.
        /// </summary>
        public static bool IsScreenFadedOut { get { return false; } }

        public static bool IsControlPressed(int index, Control control)
        {
            // The index argument is ignored here, and every index reads the one held set; in the
            // game, each control index has its own control state.
            return Host.Held.Contains(control);
        }

        public static bool IsControlJustPressed(int index, Control control)
        {
            return Host.Held.Contains(control) && !Host.HeldBefore.Contains(control);
        }

        public static bool IsControlJustReleased(int index, Control control)
        {
            return !Host.Held.Contains(control) && Host.HeldBefore.Contains(control);
        }

        public static void DisableControlThisFrame(int index, Control control)
        {
            Host.Add("Game.DisableControlThisFrame", index, control);
        }

        public static bool IsKeyPressed(Keys key)
        {
            return Host.PressedKeys.Contains(key);
        }
    }

    public sealed class Player
    {
        public Ped Character { get; } = new Ped(new Model("PLAYER_ZERO"));
        public int WantedLevel { get; set; }
    }

    public abstract class Entity
    {
        internal static int LastHandle;
        internal readonly int Handle = ++LastHandle;
        internal readonly Dictionary<string, int> Decors = new Dictionary<string, int>();
    }

    public sealed class Ped : Entity
    {
        bool canFlyThroughWindscreen = true;

        internal Ped(Model model)
        {
            Model = model;
        }

        public Model Model { get; }
        public Vehicle CurrentVehicle { get; internal set; }
        /// <summary>
        /// Always true in this stub; in ScriptHookVDotNet it turns false once the ped is dead.
        /// </summary>
        public bool IsAlive { get { return true; } }
        public Tasks Task { get; } = new Tasks();

        public bool CanFlyThroughWindscreen
        {
            get { return canFlyThroughWindscreen; }
            set { canFlyThroughWindscreen = value; Host.Add("Ped.CanFlyThroughWindscreen =", value); }
        }

        public bool IsInVehicle()
        {
            return CurrentVehicle != null;
        }

        /// <summary>
        /// In this stub this is the same test as IsInVehicle; in the game, a ped that is still
        /// getting in or out counts as in a vehicle but not as sitting in it.
        /// </summary>
        public bool IsSittingInVehicle()
        {
            return CurrentVehicle != null;
        }
    }

    public sealed class Vehicle : Entity
    {
        bool isDriveable = true;
        internal bool Handbrake;
        internal readonly HashSet<int> WindowsDown = new HashSet<int>();

        internal Vehicle(Model model)
        {
            Model = model;
        }

        public Model Model { get; }
        public bool EngineRunning { get; set; }
        public float Speed { get; set; }
        public int CurrentGear { get; set; }
        public bool IsStopped { get { return Speed == 0; } }

        public bool IsDriveable
        {
            get { return isDriveable; }
            set { isDriveable = value; Host.Add("Vehicle.IsDriveable =", value); }
        }

        public bool HandbrakeOn
        {
            get { return Handbrake; }
            set { Handbrake = value; Host.Add("Vehicle.HandbrakeOn =", value); }
        }
    }

    public struct Model
    {
        static readonly Dictionary<int, string> names = new Dictionary<int, string>();

        public Model(string name)
        {
            Hash = HashOf(name);
            names[Hash] = name.ToUpperInvariant();
        }

        public int Hash { get; }

        // GTA's one-at-a-time hash of the lower-cased name.
        internal static int HashOf(string name)
        {
            uint hash = 0;
            foreach (char c in name.ToLowerInvariant())
            {
                hash += c;
                hash += hash << 10;
                hash ^= hash >> 6;
            }
            hash += hash << 3;
            hash ^= hash >> 11;
            hash += hash << 15;
            return unchecked((int)hash);
        }

        internal static string NameOf(int hash)
        {
            string name;
            names.TryGetValue(hash, out name);
            return name;
        }
    }

    public sealed class Tasks
    {
        public void ClearAll()
        {
            Host.Add("Task.ClearAll");
        }
    }

    public sealed class Blip
    {
    }

    public static class UI
    {
        public static void Notify(string message)
        {
            Host.Add("UI.Notify", message);
        }

        public static void ShowSubtitle(string message)
        {
            Host.Add("UI.ShowSubtitle", message);
        }

        public static void DrawTexture(string filename, int index, int level, int time, Point pos, Size size)
        {
            Host.Add("UI.DrawTexture", filename, index, level, time, pos, size);
        }
    }

    public sealed class UIText
    {
        readonly string caption;

        /// <summary>
        /// Position and scale are dropped and never recorded, so the tests cannot see layout; the
        /// game draws the text at that point and size.
        /// </summary>
        public UIText(string caption, Point position, float scale)
        {
            this.caption = caption;
        }

        public void Draw()
        {
            Host.Add("UIText.Draw", caption);
        }
    }
}

namespace GTA.Math
{
    public struct Vector3
    {
    }
}
