// Stand-in for ScriptHookVDotNet's GTA.Native: calls of GTA V's native functions. Each call is
// written to Host.Record with its arguments. A query answers from the stand-in's own state where it
// holds it, else what the host set for that Hash (Host.Answer), else false / 0 / null.
using System;
using System.Globalization;

namespace GTA.Native
{
    public static class Function
    {
        public static void Call(Hash hash, params InputArgument[] arguments)
        {
            Call<object>(hash, arguments);
        }

        public static T Call<T>(Hash hash, params InputArgument[] arguments)
        {
            object[] values = Array.ConvertAll(arguments, argument => argument.Value);
            Host.Add(hash.ToString(), values);
            object answer = Answer(hash, values);
            if (answer == null || answer is T)
            {
                return (T)(answer ?? default(T));
            }
            if (typeof(T) == typeof(int) || typeof(T) == typeof(uint))
            {
                long number = Convert.ToInt64(answer, CultureInfo.InvariantCulture);
                return typeof(T) == typeof(int) ? (T)(object)unchecked((int)number) : (T)(object)unchecked((uint)number);
            }
            return (T)Convert.ChangeType(answer, typeof(T), CultureInfo.InvariantCulture);
        }

        static object Answer(Hash hash, object[] values)
        {
            Vehicle vehicle = Game.Player.Character.CurrentVehicle;
            Vehicle argument = values.Length > 0 ? values[0] as Vehicle : null;
            switch (hash)
            {
                // Always true here; the game answers true only once REQUEST_ANIM_DICT has finished
                // loading the dictionary.
                case Hash.HAS_ANIM_DICT_LOADED:
                    return true;
                // The ped argument is ignored by both sitting queries in this stub: only the
                // player's current vehicle counts, whichever ped is asked about.
                case Hash.IS_PED_SITTING_IN_VEHICLE:
                    return vehicle != null && values[1] == vehicle;
                case Hash.IS_PED_SITTING_IN_ANY_VEHICLE:
                    return vehicle != null;
                // Only a vehicle argument has a model in this stub, so a ped, such as the
                // player's, answers 0 here, where the game gives the ped's model hash.
                case Hash.GET_ENTITY_MODEL:
                    return argument == null ? 0 : argument.Model.Hash;
                case Hash.IS_VEHICLE_MODEL:
                    return argument != null && unchecked((uint)argument.Model.Hash) == Convert.ToUInt32(values[1]);
                // Gives back the upper-cased name that a Model was built from, or null for a hash
                // never built here; the game looks up the label in its own vehicle data instead.
                case Hash.GET_DISPLAY_NAME_FROM_VEHICLE_MODEL:
                    return Model.NameOf(unchecked((int)Convert.ToUInt32(values[0])));
                case Hash.GET_HASH_KEY:
                    return Model.HashOf((string)values[0]);
                case Hash.SET_VEHICLE_ENGINE_ON:
                    argument.EngineRunning = (bool)values[1];
                    return null;
                case Hash.SET_VEHICLE_HANDBRAKE:
                    argument.Handbrake = (bool)values[1];
                    return null;
                case Hash.ROLL_DOWN_WINDOW:
                    argument.WindowsDown.Add((int)values[1]);
                    return null;
                case Hash.ROLL_UP_WINDOW:
                    argument.WindowsDown.Remove((int)values[1]);
                    return null;
                case Hash.IS_VEHICLE_WINDOW_INTACT:
                    return argument != null && !argument.WindowsDown.Contains((int)values[1]);
                case Hash.START_PLAYER_SWITCH:
                    Host.Switching = true;
                    return null;
                case Hash.IS_PLAYER_SWITCH_IN_PROGRESS:
                    return Host.Switching;
                case Hash.DECOR_SET_INT:
                    ((Entity)values[0]).Decors[(string)values[1]] = (int)values[2];
                    return null;
                case Hash.DECOR_GET_INT:
                    int decor;
                    return values[0] is Entity && ((Entity)values[0]).Decors.TryGetValue((string)values[1], out decor) ? decor : 0;
                default:
                    object answer;
                    Host.Answers.TryGetValue(hash, out answer);
                    return answer;
            }
        }
    }

    public sealed class InputArgument
    {
        internal readonly object Value;

        InputArgument(object value)
        {
            Value = value;
        }

        public static implicit operator InputArgument(bool value) { return new InputArgument(value); }
        public static implicit operator InputArgument(int value) { return new InputArgument(value); }
        public static implicit operator InputArgument(uint value) { return new InputArgument(value); }
        public static implicit operator InputArgument(float value) { return new InputArgument(value); }
        public static implicit operator InputArgument(double value) { return new InputArgument(value); }
        public static implicit operator InputArgument(string value) { return new InputArgument(value); }
        public static implicit operator InputArgument(Entity value) { return new InputArgument(value); }
        public static implicit operator InputArgument(Player value) { return new InputArgument(value); }
    }

    // The natives that the mod calls, by name.
    public enum Hash
    {
        ADVANCE_CLOCK_TIME_TO,
        APPLY_DAMAGE_TO_PED,
        DECOR_GET_INT,
        DECOR_SET_INT,
        GET_CLOCK_HOURS,
        GET_CLOCK_MINUTES,
        GET_CLOCK_SECONDS,
        GET_DISPLAY_NAME_FROM_VEHICLE_MODEL,
        GET_ENTITY_ANIM_CURRENT_TIME,
        GET_ENTITY_ANIM_TOTAL_TIME,
        GET_ENTITY_MODEL,
        GET_HASH_KEY,
        HAS_ANIM_DICT_LOADED,
        HAS_ENTITY_BEEN_DAMAGED_BY_ANY_VEHICLE,
        HAS_ENTITY_COLLIDED_WITH_ANYTHING,
        IS_CUTSCENE_ACTIVE,
        IS_CUTSCENE_PLAYING,
        IS_ENTITY_PLAYING_ANIM,
        IS_PED_DOING_DRIVEBY,
        IS_PED_IN_ANY_BOAT,
        IS_PED_IN_ANY_HELI,
        IS_PED_IN_ANY_PLANE,
        IS_PED_IN_ANY_SUB,
        IS_PED_MALE,
        IS_PED_ON_ANY_BIKE,
        IS_PED_RUNNING_MOBILE_PHONE_TASK,
        IS_PED_SITTING_IN_ANY_VEHICLE,
        IS_PED_SITTING_IN_VEHICLE,
        IS_PED_WEARING_HELMET,
        IS_PLAYER_FREE_AIMING,
        IS_PLAYER_SWITCH_IN_PROGRESS,
        IS_THIS_MODEL_A_BICYCLE,
        IS_THIS_MODEL_A_QUADBIKE,
        IS_VEHICLE_MODEL,
        IS_VEHICLE_WINDOW_INTACT,
        KNOCK_PED_OFF_VEHICLE,
        REQUEST_ANIM_DICT,
        ROLL_DOWN_WINDOW,
        ROLL_UP_WINDOW,
        SET_ENTITY_HEALTH,
        SET_PED_CAN_BE_DRAGGED_OUT,
        SET_PED_CONFIG_FLAG,
        SET_PED_HELMET,
        SET_RANDOM_WEATHER_TYPE,
        SET_TIMECYCLE_MODIFIER,
        SET_VEHICLE_ENGINE_ON,
        SET_VEHICLE_HANDBRAKE,
        SET_VEHICLE_INDICATOR_LIGHTS,
        SHAKE_GAMEPLAY_CAM,
        START_PLAYER_SWITCH,
        STOP_ANIM_TASK,
        STOP_ENTITY_ANIM,
        TASK_LEAVE_VEHICLE,
        TASK_PLAY_ANIM,
        _ADD_TEXT_COMPONENT_STRING,
        _DISPLAY_HELP_TEXT_FROM_STRING_LABEL,
        _PLAY_AMBIENT_SPEECH_WITH_VOICE,
        _SET_SAVE_MENU_ACTIVE,
        _SET_TEXT_COMPONENT_FORMAT,
    }
}
