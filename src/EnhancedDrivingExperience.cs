/*
 * Adds in-car behaviour to the player's vehicle: an ignition toggle, windows, indicators and
 * hazard lights, a seatbelt, a sticky handbrake with a lever pose, resting-arm and gearbox poses,
 * sleeping in a parked car, crash effects, and gear-change animations with sounds. Most of the
 * work happens in OnTick, which on each tick reads held modifier controls, checks settings from
 * the ini loaded once into config, plays animations through native calls and starts a new NAudio
 * player for each sound file under Scripts\EDE. State lives in instance fields (belt, handbrake,
 * hand-pose flags, tick counters, the cached model hash) that one block of the tick sets and later
 * blocks or later ticks read. A NativeUI menu, toggled from OnKeyDown and processed only while in
 * a vehicle, adds or removes the current model in VehicleList.xml. That list decides which
 * vehicles get shift mode 3 through a vehicle decorator, which in turn selects how gear animations
 * are triggered.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GTA;
using GTA.Native;
using GTA.Math;
using System.Windows.Forms;
using System.Drawing;
using System.Xml.Linq;
using NativeUI;
using NAudio.Wave;

namespace EnhancedDrivingExperience
{
    /// <summary>
    /// A game script whose base class raises Tick once per game tick and KeyDown/KeyUp on key
    /// events. Wait pauses this script while the game keeps running, so a long sequence such as
    /// sleeping (about 15 s) holds up every later block of the same tick until it finishes.
    /// </summary>
    public class EnhancedDrivingExperience : Script
    {
        /// <summary>
        /// Menu pool for the single main menu; OnTick calls ProcessMenus on it only while the
        /// player is in a vehicle, so on foot the menu is neither drawn nor responds to input.
        /// </summary>
        MenuPool modMenuPool;
        UIMenu mainMenu;
        /// <summary>
        /// Kept as fields so that OnMainMenuItemSelect can tell which item was chosen by comparing
        /// references.
        /// </summary>
        UIMenuItem AddVehicleInAutomaticGearboxList;
        UIMenuItem RemoveVehicleInAutomaticGearboxList;
        /// <summary>
        /// Loaded once when the script object is created. Every GetValue call below passes a
        /// default, and that default is used whenever the ini lacks the key.
        /// </summary>
        private ScriptSettings config = ScriptSettings.Load("Scripts\\EDE\\EDE.ini");
        /// <summary>
        /// Shared flags that persist across ticks. seatbelt is the belt state. handbrake is the
        /// sticky handbrake that the last block of OnTick copies to the vehicle. handIdle and
        /// handOnGearbox are the two relaxed-arm poses, and highPos chooses between the two
        /// resting-arm clips. windowStat records that the driver window is down. vehHashKnown
        /// guards the VehHash cache. sleeping marks the sleep sequence. The indicator flags mirror
        /// the lamps this script last switched.
        /// </summary>
        bool highPos = true, seatbelt = false, handbrakeKeyPressed = false, indicatorLeft, indicatorRight, indicatorSignal = false, handOnGearbox = false, handOnHandbrake = false, windowStat, handbrake, handIdle, hazardLights, collision = false, vehHashKnown = false, sleeping = false, engineStat, PedWitness = false, VehicleWitness = false;
        /// <summary>
        /// indicatorTicks and chimeTicks count ticks between repeated sounds. collisionTimer counts
        /// ticks since the last crash effect, up to 100. prevGear and neutralStat hold the last
        /// gear and the last mt_neutral decorator value, so that gear and neutral animations play
        /// once per change.
        /// </summary>
        int indicatorTicks = 0, chimeTicks = 0, collisionTimer = 1, prevGear = 0, neutralStat = 0;
        Ped Witness = null;
        Blip WitnessBlip = null;

        /// <summary>
        /// These always point at the most recently started sound; each playback reassigns them.
        /// Releasing an earlier player is left to the handler it was given when it started.
        /// </summary>
        WaveFileReader waveReader = null;
        WaveChannel32 waveChannel = null;
        DirectSoundOut soundOut = null;
        /// <summary>
        /// Read from the Global Volume Down setting (default 30) just before each sound, then
        /// divided by a per-sound divisor to give the channel volume. For example, 30 / 100 = 0.3
        /// for most sounds.
        /// </summary>
        float volumeDown;

        /// <summary>
        /// Model hash of the vehicle the player sits in, cached once per entry (see vehHashKnown).
        /// It feeds the quad bike and bicycle checks, the menu's list entries and the
        /// automatic-shift lookup.
        /// </summary>
        uint VehHash;
        /// <summary>
        /// Returns the game's hash of a model name as an int, so it can be compared with Model.Hash
        /// when the speech methods pick a voice.
        /// </summary>
        private int GetHashKey(string value)
        {
            // Computed on every call; the speech methods call it up to six times per line spoken.
            return Function.Call<int>(Hash.GET_HASH_KEY, value);
        }




        /// <summary>
        /// Hooks the three script events and builds the menu once: one pool, one main menu and two
        /// items, whose selection is routed to OnMainMenuItemSelect.
        /// </summary>
        public EnhancedDrivingExperience()
        {
            Tick += OnTick;
            KeyDown += OnKeyDown;
            KeyUp += OnKeyUp;

            modMenuPool = new MenuPool();
            mainMenu = new UIMenu("EDE MENU", "SELECT AN OPTION");
            // The menu must be in the pool for ProcessMenus in OnTick to draw it and pass it
            // input.
            modMenuPool.Add(mainMenu);
            AddVehicleInAutomaticGearboxList = new UIMenuItem("Add this car in list");
            mainMenu.AddItem(AddVehicleInAutomaticGearboxList);
            RemoveVehicleInAutomaticGearboxList = new UIMenuItem("Remove this car from list");
            mainMenu.AddItem(RemoveVehicleInAutomaticGearboxList);
            // Both items share this one handler, which tells them apart by reference.
            mainMenu.OnItemSelect += OnMainMenuItemSelect;

        }

        void Setup()
        {
            modMenuPool = new MenuPool();
            mainMenu = new UIMenu("EDE MENU", "SELECT AN OPTION");
            AddVehicleInAutomaticGearboxList = new UIMenuItem("Add this car in list");
            mainMenu.AddItem(AddVehicleInAutomaticGearboxList);
            RemoveVehicleInAutomaticGearboxList = new UIMenuItem("Remove this car from list");
            mainMenu.AddItem(RemoveVehicleInAutomaticGearboxList);
            mainMenu.OnItemSelect += OnMainMenuItemSelect;
        }

        /// <summary>
        /// Handles both menu items by editing VehicleList.xml. Its VehList root holds one element
        /// per listed model, named after the model's display name, with the model hash as its text.
        /// </summary>
        void OnMainMenuItemSelect(UIMenu sender, UIMenuItem item, int index)
        {
            if (item == AddVehicleInAutomaticGearboxList)
            {
                // Derived from the cached VehHash, so the name is that of the vehicle the cache
                // was last filled for, not looked up again from the current vehicle.
                string VehName = Function.Call<string>(Hash.GET_DISPLAY_NAME_FROM_VEHICLE_MODEL, VehHash);
                // Only ordinary cars qualify. The player must be seated and must not be in a boat,
                // helicopter or plane, on a motorbike, quad or bicycle, or free aiming. Otherwise
                // the selection does nothing and shows no message.
                if (Game.Player.Character.IsSittingInVehicle() && !Function.Call<bool>(Hash.IS_PED_IN_ANY_BOAT, Game.Player.Character) && !Function.Call<bool>(Hash.IS_PED_IN_ANY_HELI, Game.Player.Character) && !Function.Call<bool>(Hash.IS_PED_IN_ANY_PLANE, Game.Player.Character) && !Function.Call<bool>(Hash.IS_THIS_MODEL_A_QUADBIKE, VehHash) && !Function.Call<bool>(Hash.IS_THIS_MODEL_A_BICYCLE, VehHash) && !Function.Call<bool>(Hash.IS_PED_ON_ANY_BIKE, Game.Player.Character) && !Function.Call<bool>(Hash.IS_PLAYER_FREE_AIMING, Game.Player.Character) && !Function.Call<bool>(Hash.IS_PLAYER_FREE_AIMING, Game.Player))
                {
                    // The file is loaded fresh on each selection rather than kept in memory, so
                    // changes made to it outside the game are seen. If the file is missing,
                    // XDocument.Load throws.
                    XDocument VehicleList1 = XDocument.Load(@".\Scripts\EDE\VehicleList.xml");
                    // An existing element with this display name counts as already listed, so
                    // duplicates are refused by name, not by hash.
                    XElement chk = VehicleList1.Element("VehList").Element(VehName);
                    if (chk == null)
                    {
                        // The notification is shown before the file is written.
                        UI.Notify("Vehicle Added");
                        // Loaded again and given a new element whose text is the hash. For
                        // example, a model whose display name is ABC with hash 123 becomes
                        // <ABC>123</ABC> under VehList; then the file is saved.
                        XDocument VehicleList = XDocument.Load(@".\Scripts\EDE\VehicleList.xml");
                        VehicleList.Element("VehList").Add(new XElement(VehName, VehHash));
                        VehicleList.Save(@".\Scripts\EDE\VehicleList.xml");
                    }

                    else
                    {
                        // Nothing is written when the name is already present.
                        UI.Notify("Vehicle already exists in the list");
                    }
                }
            }
            if (item == RemoveVehicleInAutomaticGearboxList)

            {
                // Same vehicle filter as for adding, without the free-aiming checks.
                if (Game.Player.Character.IsSittingInVehicle() && !Function.Call<bool>(Hash.IS_PED_IN_ANY_BOAT, Game.Player.Character) && !Function.Call<bool>(Hash.IS_PED_IN_ANY_HELI, Game.Player.Character) && !Function.Call<bool>(Hash.IS_PED_IN_ANY_PLANE, Game.Player.Character) && !Function.Call<bool>(Hash.IS_THIS_MODEL_A_QUADBIKE, VehHash) && !Function.Call<bool>(Hash.IS_THIS_MODEL_A_BICYCLE, VehHash) && !Function.Call<bool>(Hash.IS_PED_ON_ANY_BIKE, Game.Player.Character))
                {
                    // Again derived from the cached hash, so the name matches what the add branch
                    // would have stored for this vehicle.
                    string VehName = Function.Call<string>(Hash.GET_DISPLAY_NAME_FROM_VEHICLE_MODEL, VehHash);
                    // Collects the text of every element anywhere in the file named after this
                    // display name, each read as uint. An element whose text is not a number makes
                    // the cast throw.
                    uint[] result = XDocument.Load(@".\Scripts\EDE\VehicleList.xml").Descendants(VehName).Select(n => (uint)n).ToArray();
                    for (int i = 0; i < result.Length; i++)
                    {
                        // Removal happens only when a stored hash matches the current vehicle's
                        // model. An entry with this name but a different hash is left in the file.
                        if (Function.Call<bool>(Hash.IS_VEHICLE_MODEL, Game.Player.Character.CurrentVehicle, result[i]))
                        {
                            XDocument VehicleList = XDocument.Load(@".\Scripts\EDE\VehicleList.xml");
                            // Removes the first element of that name directly under VehList and
                            // saves. With two matching entries, the loop runs twice and each pass
                            // reloads the file and removes the next one.
                            if (VehicleList.Element("VehList").Element(VehName) != null)
                            {
                                VehicleList.Element("VehList").Element(VehName).Remove();
                            }
                            VehicleList.Save(@".\Scripts\EDE\VehicleList.xml");
                        }

                    }

                }

            }

        }

        /// <summary>
        /// Plays the belt-on sequence and only then marks the belt fastened: a reach clip with
        /// seatbelt.wav, then 650 ms later the buckle clip with seatbeltBuk.wav, then 700 ms more
        /// before seatbelt becomes true. OnTick calls it directly, so the whole tick waits about
        /// 1.35 s plus dictionary loading.
        /// </summary>
        void SeatbeltOn()
        {
            // TASK_PLAY_ANIM needs the dictionary loaded first, so the next line polls every 10 ms
            // until it is. It keeps waiting for as long as the dictionary has not loaded.
            Function.Call(Hash.REQUEST_ANIM_DICT, "skydive@parachute@");
            while (!Function.Call<bool>(Hash.HAS_ANIM_DICT_LOADED, "skydive@parachute@")) Wait(10);
            // Clears any running task, including the resting-arm and gearbox clips started
            // elsewhere, before this clip plays.
            Game.Player.Character.Task.ClearAll();
            Function.Call(Hash.TASK_PLAY_ANIM, Game.Player.Character, "skydive@parachute@", "chute_off", 3.5f, -1.0, -1, 48, 0, 0, 0, 0);
            // A missing sound file only shows a subtitle; the animation and the belt state change
            // still go ahead.
            if (System.IO.File.Exists(@".\Scripts\EDE\seatbelt.wav"))
            {
                // Each sound gets its own reader, channel and DirectSoundOut. PadWithZeroes =
                // false lets the channel report its end when the file ends, so playback stops and
                // the release handler runs.
                waveReader = new WaveFileReader(@".\Scripts\EDE\seatbelt.wav");
                waveChannel = new WaveChannel32(waveReader) { PadWithZeroes = false };
                // Re-read for every sound, although the loaded settings do not change between
                // calls.
                volumeDown = config.GetValue<float>("Settings", "Global Volume Down", 30f);
                soundOut = new DirectSoundOut();
                soundOut.Init(waveChannel);
                // Belt sounds use a divisor of 50: with the default of 30, the volume is 0.6,
                // twice the 0.3 that most other sounds get.
                waveChannel.Volume = volumeDown / 50;
                // The handler captures this channel, so it disposes this sound's objects even
                // after the fields have been reassigned by a later sound.
                soundOut.PlaybackStopped += ReleaseWhenStopped(waveChannel);
                soundOut.Play();
            }
            else { UI.ShowSubtitle("seatbelt.wav is not found!"); }
            // Lets the reach clip run for 650 ms before it is stopped and the buckle step begins.
            Wait(650);
            Function.Call(Hash.STOP_ENTITY_ANIM, Game.Player.Character, "chute_off", "skydive@parachute@", 3);
            Function.Call(Hash.REQUEST_ANIM_DICT, "move_action@p_m_one@holster");
            while (!Function.Call<bool>(Hash.HAS_ANIM_DICT_LOADED, "move_action@p_m_one@holster")) Wait(10);
            // Cleared again so the buckle clip starts from a clean task state rather than layering
            // on the reach clip.
            Game.Player.Character.Task.ClearAll();
            Function.Call(Hash.TASK_PLAY_ANIM, Game.Player.Character, "move_action@p_m_one@holster", "1h_holster_unarmed", 1.0f, -1f, -1, 48, 0, 0, 0, 0);
            if (System.IO.File.Exists(@".\Scripts\EDE\seatbeltBuk.wav"))
            {
                waveReader = new WaveFileReader(@".\Scripts\EDE\seatbeltBuk.wav");
                waveChannel = new WaveChannel32(waveReader) { PadWithZeroes = false };
                volumeDown = config.GetValue<float>("Settings", "Global Volume Down", 30f);
                soundOut = new DirectSoundOut();
                soundOut.Init(waveChannel);
                // The buckle click uses a divisor of 70, so the default of 30 gives about 0.43.
                waveChannel.Volume = volumeDown / 70;
                soundOut.PlaybackStopped += ReleaseWhenStopped(waveChannel);
                soundOut.Play();
            }
            else { UI.ShowSubtitle("seatbeltBuk.wav is not found!"); }

            // The final 700 ms gives the buckle clip and click time to play before the state
            // flips.
            Wait(700);
            // Set only at the end of the sequence; the belted branches in OnTick and the crash
            // effects read it on the following ticks.
            seatbelt = true;
            UI.Notify("seatbeltOn");
        }

        /// <summary>
        /// Reverse of SeatbeltOn. The buckle clip and click come first; 700 ms later the chute_off
        /// clip plays at a lower blend-in with seatbelt.wav; after another 700 ms the clip is
        /// stopped and seatbelt is cleared, about 1.4 s in all.
        /// </summary>
        void SeatbeltOff()
        {
            Function.Call(Hash.REQUEST_ANIM_DICT, "move_action@p_m_one@holster");
            while (!Function.Call<bool>(Hash.HAS_ANIM_DICT_LOADED, "move_action@p_m_one@holster")) Wait(10);
            Game.Player.Character.Task.ClearAll();
            Function.Call(Hash.TASK_PLAY_ANIM, Game.Player.Character, "move_action@p_m_one@holster", "1h_holster_unarmed", 1.0f, -1f, -1, 48, 0, 0, 0, 0);
            if (System.IO.File.Exists(@".\Scripts\EDE\seatbeltBuk.wav"))
            {
                waveReader = new WaveFileReader(@".\Scripts\EDE\seatbeltBuk.wav");
                waveChannel = new WaveChannel32(waveReader) { PadWithZeroes = false };
                volumeDown = config.GetValue<float>("Settings", "Global Volume Down", 30f);
                soundOut = new DirectSoundOut();
                soundOut.Init(waveChannel);
                waveChannel.Volume = volumeDown / 70;
                soundOut.PlaybackStopped += ReleaseWhenStopped(waveChannel);
                soundOut.Play();
            }
            else { UI.ShowSubtitle("seatbeltBuk.wav is not found!"); }
            // Waits for the unbuckle clip and click before the pull-away step.
            Wait(700);
            Function.Call(Hash.REQUEST_ANIM_DICT, "skydive@parachute@");
            while (!Function.Call<bool>(Hash.HAS_ANIM_DICT_LOADED, "skydive@parachute@")) Wait(10);
            Game.Player.Character.Task.ClearAll();
            Function.Call(Hash.TASK_PLAY_ANIM, Game.Player.Character, "skydive@parachute@", "chute_off", 1.3f, -1.0, -1, 48, 0, 0, 0, 0);
            if (System.IO.File.Exists(@".\Scripts\EDE\seatbelt.wav"))
            {
                waveReader = new WaveFileReader(@".\Scripts\EDE\seatbelt.wav");
                waveChannel = new WaveChannel32(waveReader) { PadWithZeroes = false };
                volumeDown = config.GetValue<float>("Settings", "Global Volume Down", 30f);
                soundOut = new DirectSoundOut();
                soundOut.Init(waveChannel);
                // Same 50 divisor as the fastening sound, so both directions play at equal volume.
                waveChannel.Volume = volumeDown / 50;
                soundOut.PlaybackStopped += ReleaseWhenStopped(waveChannel);
                soundOut.Play();
            }
            else { UI.ShowSubtitle("seatbelt.wav is not found!"); }

            Wait(700);
            // The chute_off clip is stopped explicitly here, as in SeatbeltOn, rather than being
            // left to end on its own.
            Function.Call(Hash.STOP_ENTITY_ANIM, Game.Player.Character, "chute_off", "skydive@parachute@", 3);
            // Cleared here even when OnTick has already cleared it before calling this method on
            // an exit press.
            seatbelt = false;
            UI.Notify("seatbeltFalse");
        }

        /// <summary>
        /// Plays window.wav at divisor 100 (0.3 with the default setting). It is called after both
        /// rolling down and rolling up.
        /// </summary>
        void WindowSoundFX()
        {
            if (System.IO.File.Exists(@".\Scripts\EDE\window.wav"))
            {
                waveReader = new WaveFileReader(@".\Scripts\EDE\window.wav");
                waveChannel = new WaveChannel32(waveReader) { PadWithZeroes = false };
                volumeDown = config.GetValue<float>("Settings", "Global Volume Down", 30f);
                soundOut = new DirectSoundOut();
                soundOut.Init(waveChannel);
                waveChannel.Volume = volumeDown / 100;
                soundOut.PlaybackStopped += ReleaseWhenStopped(waveChannel);
                soundOut.Play();
            }
            else { UI.ShowSubtitle("window.wav is not found!"); }
        }

        // When playback ends, the output device, the channel and the file that its reader holds are let go
        EventHandler<StoppedEventArgs> ReleaseWhenStopped(WaveChannel32 channel)
        {
            // The player is taken from the event sender rather than the soundOut field, because by
            // the time playback ends that field may already point at a newer player.
            return (output, stopped) => { ((DirectSoundOut)output).Dispose(); channel.Dispose(); };
        }

        /// <summary>
        /// Plays a line from the ACTIVITY_LEAVING context after waking. The models PLAYER_ZERO,
        /// PLAYER_ONE and PLAYER_TWO get the MICHAEL_NORMAL, FRANKLIN_NORMAL and TREVOR_NORMAL
        /// voices. Any other male ped uses TREVOR_NORMAL, and any other ped gets the JULIAT voice
        /// with the VEHICLE_JUMP context.
        /// </summary>
        void SleepSpeech()
        {
            // Three separate ifs. A ped has one model, so at most one of them matches, and the
            // fourth check below covers every other model.
            if (Game.Player.Character.Model.Hash == GetHashKey("PLAYER_TWO")) { Function.Call(Hash._PLAY_AMBIENT_SPEECH_WITH_VOICE, Game.Player.Character, "ACTIVITY_LEAVING", "TREVOR_NORMAL", "SPEECH_PARAMS_FORCE", 0); }
            if (Game.Player.Character.Model.Hash == GetHashKey("PLAYER_ONE")) { Function.Call(Hash._PLAY_AMBIENT_SPEECH_WITH_VOICE, Game.Player.Character, "ACTIVITY_LEAVING", "FRANKLIN_NORMAL", "SPEECH_PARAMS_FORCE", 0); }
            if (Game.Player.Character.Model.Hash == GetHashKey("PLAYER_ZERO")) { Function.Call(Hash._PLAY_AMBIENT_SPEECH_WITH_VOICE, Game.Player.Character, "ACTIVITY_LEAVING", "MICHAEL_NORMAL", "SPEECH_PARAMS_FORCE", 0); }
            if (Game.Player.Character.Model.Hash != GetHashKey("PLAYER_ZERO") && Game.Player.Character.Model.Hash != GetHashKey("PLAYER_ONE") && Game.Player.Character.Model.Hash != GetHashKey("PLAYER_TWO"))
            {
                // The fallback for models outside the three is chosen by IS_PED_MALE.
                if (Function.Call<bool>(Hash.IS_PED_MALE, Game.Player.Character)) { Function.Call(Hash._PLAY_AMBIENT_SPEECH_WITH_VOICE, Game.Player.Character, "ACTIVITY_LEAVING", "TREVOR_NORMAL", "SPEECH_PARAMS_FORCE", 0); }
                else { Function.Call(Hash._PLAY_AMBIENT_SPEECH_WITH_VOICE, Game.Player.Character, "VEHICLE_JUMP", "JULIAT", "SPEECH_PARAMS_FORCE", 0); }
            }
        }

        /// <summary>
        /// Crash reaction line in the CRASH_GENERIC_INTERRUPT context. It uses the same
        /// model-to-voice mapping as SleepSpeech but with the _ANGRY voices; other male peds get
        /// TREVOR_ANGRY and other peds JULIAT. OnTick calls it only while the player is alive.
        /// </summary>
        void Speech()
        {
            if (Game.Player.Character.Model.Hash == GetHashKey("PLAYER_TWO"))
            {
                Function.Call(Hash._PLAY_AMBIENT_SPEECH_WITH_VOICE, Game.Player.Character, "CRASH_GENERIC_INTERRUPT", "TREVOR_ANGRY", "SPEECH_PARAMS_FORCE", 0);
            }
            if (Game.Player.Character.Model.Hash == GetHashKey("PLAYER_ONE"))
            {
                Function.Call(Hash._PLAY_AMBIENT_SPEECH_WITH_VOICE, Game.Player.Character, "CRASH_GENERIC_INTERRUPT", "FRANKLIN_ANGRY", "SPEECH_PARAMS_FORCE", 0);
            }
            if (Game.Player.Character.Model.Hash == GetHashKey("PLAYER_ZERO"))
            {
                Function.Call(Hash._PLAY_AMBIENT_SPEECH_WITH_VOICE, Game.Player.Character, "CRASH_GENERIC_INTERRUPT", "MICHAEL_ANGRY", "SPEECH_PARAMS_FORCE", 0);
            }
            if (Game.Player.Character.Model.Hash != GetHashKey("PLAYER_ZERO") && Game.Player.Character.Model.Hash != GetHashKey("PLAYER_ONE") && Game.Player.Character.Model.Hash != GetHashKey("PLAYER_TWO"))
            {
                if (Function.Call<bool>(Hash.IS_PED_MALE, Game.Player.Character))
                {
                    Function.Call(Hash._PLAY_AMBIENT_SPEECH_WITH_VOICE, Game.Player.Character, "CRASH_GENERIC_INTERRUPT", "TREVOR_ANGRY", "SPEECH_PARAMS_FORCE", 0);
                }
                else
                {
                    Function.Call(Hash._PLAY_AMBIENT_SPEECH_WITH_VOICE, Game.Player.Character, "CRASH_GENERIC_INTERRUPT", "JULIAT", "SPEECH_PARAMS_FORCE", 0);
                }
            }
        }

        /// <summary>
        /// Plays a hand-to-gearbox clip and gear.wav when the vehicle's mt_neutral decorator
        /// differs from the value seen last time, then stores the new value in neutralStat so the
        /// effect fires once per change. OnTick calls it from the gear-animation blocks, in some
        /// modes on every tick.
        /// </summary>
        void Neutral()
        {
            // Apart from the vehicle-type, drive-by and aiming filters, the trigger is the
            // decorator comparison. This class reads mt_neutral but never writes it.
            if (Function.Call<bool>(Hash.IS_PED_SITTING_IN_VEHICLE, Game.Player.Character, Game.Player.Character.CurrentVehicle) && !Function.Call<bool>(Hash.IS_PED_IN_ANY_BOAT, Game.Player.Character) && !Function.Call<bool>(Hash.IS_PED_IN_ANY_HELI, Game.Player.Character) && !Function.Call<bool>(Hash.IS_PED_IN_ANY_PLANE, Game.Player.Character) && Function.Call<int>(Hash.DECOR_GET_INT, Game.Player.Character.CurrentVehicle, "mt_neutral") != neutralStat && !Function.Call<bool>(Hash.IS_THIS_MODEL_A_QUADBIKE, VehHash) && !Function.Call<bool>(Hash.IS_THIS_MODEL_A_BICYCLE, VehHash) && !Function.Call<bool>(Hash.IS_PED_ON_ANY_BIKE, Game.Player.Character) && !Function.Call<bool>(Hash.IS_PED_IN_ANY_SUB, Game.Player.Character) && !Function.Call<bool>(Hash.IS_PED_DOING_DRIVEBY, Game.Player.Character) && !Function.Call<bool>(Hash.IS_PLAYER_FREE_AIMING, Game.Player) && Game.Player.Character.CurrentVehicle != null)
            {
                Function.Call(Hash.REQUEST_ANIM_DICT, "cellphone@in_car@low@ds");
                // Clearing tasks here also ends any resting-arm or gearbox clip, which the
                // per-tick pose blocks restart later if their flags are still set.
                Game.Player.Character.Task.ClearAll();
                Function.Call(Hash.TASK_PLAY_ANIM, Game.Player.Character, "cellphone@in_car@low@ds", "cellphone_text_out", 1.0f, -1.5f, -1, 48, 0, 0, 0, 0);
                // gear.wav starts 400 ms after the clip, then a further 100 ms passes before the
                // decorator is read again.
                Wait(400);
                if (System.IO.File.Exists(@".\Scripts\EDE\gear.wav"))
                {
                    waveReader = new WaveFileReader(@".\Scripts\EDE\gear.wav");
                    waveChannel = new WaveChannel32(waveReader) { PadWithZeroes = false };
                    volumeDown = config.GetValue<float>("Settings", "Global Volume Down", 30f);
                    soundOut = new DirectSoundOut();
                    soundOut.Init(waveChannel);
                    waveChannel.Volume = volumeDown / 100;
                    soundOut.PlaybackStopped += ReleaseWhenStopped(waveChannel);
                    soundOut.Play();
                }
                else { UI.ShowSubtitle("gear.wav is not found!"); }
                Wait(100);
                // Re-reading after the 500 ms of waits means a change made during them is absorbed
                // into this one animation rather than animated separately.
                neutralStat = Function.Call<int>(Hash.DECOR_GET_INT, Game.Player.Character.CurrentVehicle, "mt_neutral");
            }
        }

        /// <summary>
        /// Plays a gear-change clip and sound when CurrentGear differs from prevGear, with three
        /// branches by vehicle type. Cars play gear.wav on any change; motorbikes and quad bikes
        /// play bikeGear.wav only for gears above 0. Each branch stores the current gear in
        /// prevGear so a change is animated once.
        /// </summary>
        void GearShift()
        {
            // The car branch needs the engine running and fires on any gear difference, including
            // a change into gear 0.
            if (Function.Call<bool>(Hash.IS_PED_SITTING_IN_ANY_VEHICLE, Game.Player.Character) && !Function.Call<bool>(Hash.IS_PED_IN_ANY_BOAT, Game.Player.Character) && !Function.Call<bool>(Hash.IS_PED_IN_ANY_HELI, Game.Player.Character) && !Function.Call<bool>(Hash.IS_PED_IN_ANY_PLANE, Game.Player.Character) && !Function.Call<bool>(Hash.IS_THIS_MODEL_A_QUADBIKE, VehHash) && !Function.Call<bool>(Hash.IS_THIS_MODEL_A_BICYCLE, VehHash) && !Function.Call<bool>(Hash.IS_PED_ON_ANY_BIKE, Game.Player.Character) && !Function.Call<bool>(Hash.IS_PED_IN_ANY_SUB, Game.Player.Character) && Game.Player.Character.CurrentVehicle.EngineRunning && Game.Player.Character.CurrentVehicle.CurrentGear != prevGear && !Function.Call<bool>(Hash.IS_PLAYER_FREE_AIMING, Game.Player.Character) && !Function.Call<bool>(Hash.IS_PLAYER_FREE_AIMING, Game.Player) && Game.Player.Character.CurrentVehicle != null)
            {
                Function.Call(Hash.REQUEST_ANIM_DICT, "cellphone@in_car@low@ds");
                Game.Player.Character.Task.ClearAll();
                Function.Call(Hash.TASK_PLAY_ANIM, Game.Player.Character, "cellphone@in_car@low@ds", "cellphone_text_out", 1.0f, -1.5f, -1, 48, 0, 0, 0, 0);
                // The sound is timed 400 ms into the clip; together with the 100 ms that follows,
                // this call blocks the tick for about half a second.
                Wait(400);
                if (System.IO.File.Exists(@".\Scripts\EDE\gear.wav"))
                {
                    waveReader = new WaveFileReader(@".\Scripts\EDE\gear.wav");
                    waveChannel = new WaveChannel32(waveReader) { PadWithZeroes = false };
                    volumeDown = config.GetValue<float>("Settings", "Global Volume Down", 30f);
                    soundOut = new DirectSoundOut();
                    soundOut.Init(waveChannel);
                    waveChannel.Volume = volumeDown / 100;
                    soundOut.PlaybackStopped += ReleaseWhenStopped(waveChannel);
                    soundOut.Play();
                }
                else { UI.ShowSubtitle("gear.wav is not found!"); }
                Wait(100);
                // After the waits, checks that the player is still seated before reading the gear.
                // If the player has left, prevGear keeps its old value.
                if (Function.Call<bool>(Hash.IS_PED_SITTING_IN_ANY_VEHICLE, Game.Player.Character) && Game.Player.Character.CurrentVehicle != null)
                    prevGear = Game.Player.Character.CurrentVehicle.CurrentGear;
            }
            // Motorbike branch. It needs a gear above 0, so a change into gear 0 neither animates
            // nor updates prevGear. For example, going from 2 to 0 leaves prevGear at 2, and the
            // next change into 1 animates.
            if (Function.Call<bool>(Hash.IS_PED_ON_ANY_BIKE, Game.Player.Character) && Game.Player.Character.CurrentVehicle.EngineRunning && Function.Call<bool>(Hash.IS_PED_SITTING_IN_VEHICLE, Game.Player.Character, Game.Player.Character.CurrentVehicle) && !Function.Call<bool>(Hash.IS_PED_IN_ANY_BOAT, Game.Player.Character) && !Function.Call<bool>(Hash.IS_PED_IN_ANY_HELI, Game.Player.Character) && !Function.Call<bool>(Hash.IS_PED_IN_ANY_PLANE, Game.Player.Character) && !Function.Call<bool>(Hash.IS_THIS_MODEL_A_QUADBIKE, VehHash) && !Function.Call<bool>(Hash.IS_THIS_MODEL_A_BICYCLE, VehHash) && !Function.Call<bool>(Hash.IS_PED_IN_ANY_SUB, Game.Player.Character) && Game.Player.Character.CurrentVehicle.CurrentGear != prevGear && Game.Player.Character.CurrentVehicle.CurrentGear > 0 && !Function.Call<bool>(Hash.IS_PLAYER_FREE_AIMING, Game.Player.Character) && !Function.Call<bool>(Hash.IS_PLAYER_FREE_AIMING, Game.Player) && Game.Player.Character.CurrentVehicle != null)
            {
                Function.Call(Hash.REQUEST_ANIM_DICT, "veh@bike@police@front@base");
                Game.Player.Character.Task.ClearAll();
                Function.Call(Hash.TASK_PLAY_ANIM, Game.Player.Character, "veh@bike@police@front@base", "start_engine", 8.0f, -1.5f, -1, 48, 0, 0, 0, 0);
                // Only 200 ms before the sound here, compared with 400 ms in the car branch.
                Wait(200);
                if (System.IO.File.Exists(@".\Scripts\EDE\bikeGear.wav"))
                {
                    waveReader = new WaveFileReader(@".\Scripts\EDE\bikeGear.wav");
                    waveChannel = new WaveChannel32(waveReader) { PadWithZeroes = false };
                    volumeDown = config.GetValue<float>("Settings", "Global Volume Down", 30f);
                    soundOut = new DirectSoundOut();
                    soundOut.Init(waveChannel);
                    waveChannel.Volume = volumeDown / 100;
                    soundOut.PlaybackStopped += ReleaseWhenStopped(waveChannel);
                    soundOut.Play();
                }
                else { UI.ShowSubtitle("bikeGear.wav is not found!"); }
                // Stored right after the sound starts; there is no second wait and no re-check in
                // this branch.
                prevGear = Game.Player.Character.CurrentVehicle.CurrentGear;
            }
            // Quad bike branch. It mirrors the motorbike one but is selected by the cached model
            // hash, and it excludes anything IS_PED_ON_ANY_BIKE reports.
            if (Function.Call<bool>(Hash.IS_THIS_MODEL_A_QUADBIKE, VehHash) && Game.Player.Character.CurrentVehicle.EngineRunning && Function.Call<bool>(Hash.IS_PED_SITTING_IN_VEHICLE, Game.Player.Character, Game.Player.Character.CurrentVehicle) && !Function.Call<bool>(Hash.IS_PED_IN_ANY_BOAT, Game.Player.Character) && !Function.Call<bool>(Hash.IS_PED_IN_ANY_HELI, Game.Player.Character) && !Function.Call<bool>(Hash.IS_PED_IN_ANY_PLANE, Game.Player.Character) && !Function.Call<bool>(Hash.IS_THIS_MODEL_A_BICYCLE, VehHash) && !Function.Call<bool>(Hash.IS_PED_ON_ANY_BIKE, Game.Player.Character) && !Function.Call<bool>(Hash.IS_PED_IN_ANY_SUB, Game.Player.Character) && Game.Player.Character.CurrentVehicle.CurrentGear != prevGear && Game.Player.Character.CurrentVehicle.CurrentGear > 0 && !Function.Call<bool>(Hash.IS_PLAYER_FREE_AIMING, Game.Player.Character) && !Function.Call<bool>(Hash.IS_PLAYER_FREE_AIMING, Game.Player) && Game.Player.Character.CurrentVehicle != null)
            {
                Function.Call(Hash.REQUEST_ANIM_DICT, "veh@bike@police@front@base");
                Game.Player.Character.Task.ClearAll();
                Function.Call(Hash.TASK_PLAY_ANIM, Game.Player.Character, "veh@bike@police@front@base", "start_engine", 8.0f, -1.5f, -1, 48, 0, 0, 0, 0);
                Wait(200);
                if (System.IO.File.Exists(@".\Scripts\EDE\bikeGear.wav"))
                {
                    waveReader = new WaveFileReader(@".\Scripts\EDE\bikeGear.wav");
                    waveChannel = new WaveChannel32(waveReader) { PadWithZeroes = false };
                    volumeDown = config.GetValue<float>("Settings", "Global Volume Down", 30f);
                    soundOut = new DirectSoundOut();
                    soundOut.Init(waveChannel);
                    waveChannel.Volume = volumeDown / 100;
                    soundOut.PlaybackStopped += ReleaseWhenStopped(waveChannel);
                    soundOut.Play();
                }
                else { UI.ShowSubtitle("bikeGear.wav is not found!"); }
                prevGear = Game.Player.Character.CurrentVehicle.CurrentGear;
            }
        }
        /// <summary>
        /// Shows text in the game's help box by adding it as a single STRING component and
        /// displaying it. The ~INPUT_...~ tokens in the strings passed in are shown by the game as
        /// the bound control for that input.
        /// </summary>
        internal static void ShowIgnitionHint(string text)
        {
            Function.Call(Hash._SET_TEXT_COMPONENT_FORMAT, "STRING");
            Function.Call(Hash._ADD_TEXT_COMPONENT_STRING, text);
            Function.Call(Hash._DISPLAY_HELP_TEXT_FROM_STRING_LABEL, 0, 0, 1, -1);
        }
        /// <summary>
        /// Same help-box display; called while the shuffle modifier is held.
        /// </summary>
        internal static void ShowShuffleHint(string text)
        {
            Function.Call(Hash._SET_TEXT_COMPONENT_FORMAT, "STRING");
            Function.Call(Hash._ADD_TEXT_COMPONENT_STRING, text);
            Function.Call(Hash._DISPLAY_HELP_TEXT_FROM_STRING_LABEL, 0, 0, 1, -1);
        }
        /// <summary>
        /// Same help-box display; called while the lights modifier (Context) is held.
        /// </summary>
        internal static void ShowLightsHint(string text)
        {
            Function.Call(Hash._SET_TEXT_COMPONENT_FORMAT, "STRING");
            Function.Call(Hash._ADD_TEXT_COMPONENT_STRING, text);
            Function.Call(Hash._DISPLAY_HELP_TEXT_FROM_STRING_LABEL, 0, 0, 1, -1);
        }
        /// <summary>
        /// Same help-box display; called while the sleep modifier is held.
        /// </summary>
        internal static void ShowSleepHint(string text)
        {
            Function.Call(Hash._SET_TEXT_COMPONENT_FORMAT, "STRING");
            Function.Call(Hash._ADD_TEXT_COMPONENT_STRING, text);
            Function.Call(Hash._DISPLAY_HELP_TEXT_FROM_STRING_LABEL, 0, 0, 1, -1);
        }
        /// <summary>
        /// Same help-box display; called while the sticky-handbrake modifier is held.
        /// </summary>
        internal static void ShowHandbrakeHint(string text)
        {
            Function.Call(Hash._SET_TEXT_COMPONENT_FORMAT, "STRING");
            Function.Call(Hash._ADD_TEXT_COMPONENT_STRING, text);
            Function.Call(Hash._DISPLAY_HELP_TEXT_FROM_STRING_LABEL, 0, 0, 1, -1);
        }
        /// <summary>
        /// Same help-box display; called while the relaxed-driving modifier is held.
        /// </summary>
        internal static void ShowRelaxedDrivingHint(string text)
        {
            Function.Call(Hash._SET_TEXT_COMPONENT_FORMAT, "STRING");
            Function.Call(Hash._ADD_TEXT_COMPONENT_STRING, text);
            Function.Call(Hash._DISPLAY_HELP_TEXT_FROM_STRING_LABEL, 0, 0, 1, -1);
        }
        void OnKeyUp(object sender, KeyEventArgs e)
        {

        }
        /// <summary>
        /// Runs every tick as a fixed sequence of mostly independent feature blocks, each gated by
        /// its ini switch and usually by a held modifier control. Several blocks call Wait, which
        /// delays every block after them. Order matters in places: the VehHash cache is refreshed
        /// only after the input blocks, the leave-vehicle reset follows it, and the handbrake flag
        /// is pushed to the vehicle last so every earlier change applies in the same tick.
        /// </summary>
        void OnTick(object sender, EventArgs e)
        {
            // Releasing the exit control while in a vehicle marks that vehicle undriveable. It
            // becomes driveable again when the ignition toggle below starts the engine.
            if (Game.IsControlJustReleased(0, GTA.Control.VehicleExit))
            {
                if (Game.Player.Character.IsInVehicle())
                {
                    Game.Player.Character.CurrentVehicle.IsDriveable = false;

                }
            }

            // Read by every handbrake branch below; it starts false on each tick.
            bool getaway = false;

            //ignition with the engine as toggle
            if (Game.IsControlPressed(0, GTA.Control.VehiclePushbikeFrontBrake) && Game.Player.Character.IsSittingInVehicle() && Game.Player.Character.CurrentVehicle != null)
            {
                // The hint is on by default. Its three tokens name the controls used while this
                // modifier is held: accelerate for the engine, and phone down and phone up for the
                // windows.
                if (config.GetValue<bool>("Settings", "HINT_TOGGLE", true))
                {
                    ShowIgnitionHint("~INPUT_VEH_ACCELERATE~,~INPUT_CELLPHONE_DOWN~,~INPUT_CELLPHONE_UP~");
                }
                // Disabling these for this frame keeps the game from acting on them (accelerating,
                // phone navigation) while they serve as ignition and window keys.
                Game.DisableControlThisFrame(0, GTA.Control.VehicleAccelerate);
                Game.DisableControlThisFrame(0, GTA.Control.CellphoneUp);
                Game.DisableControlThisFrame(0, GTA.Control.CellphoneDown);

                if (config.GetValue<bool>("Settings", "EngineControl", true))
                {
                    //Toggle engine
                    if (Game.IsControlJustPressed(0, GTA.Control.VehicleAccelerate) && Game.Player.Character.IsSittingInVehicle() && !Function.Call<bool>(Hash.IS_THIS_MODEL_A_BICYCLE, VehHash) && !Function.Call<bool>(Hash.IS_PED_IN_ANY_SUB, Game.Player.Character) && !Function.Call<bool>(Hash.IS_PLAYER_FREE_AIMING, Game.Player) && !Function.Call<bool>(Hash.IS_PED_DOING_DRIVEBY, Game.Player.Character) && !Function.Call<bool>(Hash.IS_PED_RUNNING_MOBILE_PHONE_TASK, Game.Player.Character))
                    {


                        // Starting the engine also makes the vehicle driveable, and stopping it
                        // makes it undriveable, so the car stays put until the toggle is used
                        // again. The condition above keeps the toggle away from bicycles,
                        // submarines, aiming, drive-bys and phone use.
                        if (!Game.Player.Character.CurrentVehicle.EngineRunning)
                        {
                            Function.Call(Hash.SET_VEHICLE_ENGINE_ON, Game.Player.Character.CurrentVehicle, true, false);
                            Game.Player.Character.CurrentVehicle.IsDriveable = true;
                        }

                        else if (Game.Player.Character.CurrentVehicle.EngineRunning)
                        {
                            Function.Call(Hash.SET_VEHICLE_ENGINE_ON, Game.Player.Character.CurrentVehicle, false, false);
                            Game.Player.Character.CurrentVehicle.IsDriveable = false;
                        }
                        // Waits 300 ms after the engine state changes, then clears tasks and plays
                        // engine.wav for both starting and stopping.
                        Wait(300);
                        Game.Player.Character.Task.ClearAll();
                        if (System.IO.File.Exists(@".\Scripts\EDE\engine.wav"))
                        {
                            waveReader = new WaveFileReader(@".\Scripts\EDE\engine.wav");
                            waveChannel = new WaveChannel32(waveReader) { PadWithZeroes = false };
                            volumeDown = config.GetValue<float>("Settings", "Global Volume Down", 30f);
                            soundOut = new DirectSoundOut();
                            soundOut.Init(waveChannel);
                            // Divisor 100, so the default setting gives 0.3.
                            waveChannel.Volume = volumeDown / 100;
                            soundOut.PlaybackStopped += ReleaseWhenStopped(waveChannel);
                            soundOut.Play();
                        }
                        else { UI.ShowSubtitle("engine.wav is not found!"); }

                    }
                }

                //Roll windows down
                if (config.GetValue<bool>("SETTINGS", "WindowsControl", true))
                {
                    // Rolls the window down only when window 0 reports intact (still up) and the
                    // arm is not resting on the window. The phone is not in use, and the vehicle
                    // is not a boat, aircraft, bike, quad, bicycle or submarine.
                    if (Game.IsControlJustPressed(0, GTA.Control.CellphoneDown) && !handIdle && Game.Player.Character.IsSittingInVehicle() && Function.Call<bool>(Hash.IS_VEHICLE_WINDOW_INTACT, Game.Player.Character.CurrentVehicle, 0) && !Function.Call<bool>(Hash.IS_PED_IN_ANY_BOAT, Game.Player.Character) && !Function.Call<bool>(Hash.IS_PED_IN_ANY_HELI, Game.Player.Character) && !Function.Call<bool>(Hash.IS_PED_IN_ANY_PLANE, Game.Player.Character) && !Function.Call<bool>(Hash.IS_THIS_MODEL_A_QUADBIKE, VehHash) && !Function.Call<bool>(Hash.IS_THIS_MODEL_A_BICYCLE, VehHash) && !Function.Call<bool>(Hash.IS_PED_ON_ANY_BIKE, Game.Player.Character) && !Function.Call<bool>(Hash.IS_PED_IN_ANY_SUB, Game.Player.Character) && !Function.Call<bool>(Hash.IS_PED_RUNNING_MOBILE_PHONE_TASK, Game.Player.Character) && !Function.Call<bool>(Hash.IS_PLAYER_FREE_AIMING, Game.Player) && !Function.Call<bool>(Hash.IS_PED_DOING_DRIVEBY, Game.Player.Character) && Game.Player.Character.CurrentVehicle != null)
                    {
                        Function.Call(Hash.REQUEST_ANIM_DICT, "amb@code_human_in_car_mp_actions@arse_pick@bodhi@rds@base");
                        while (!Function.Call<bool>(Hash.HAS_ANIM_DICT_LOADED, "amb@code_human_in_car_mp_actions@arse_pick@bodhi@rds@base")) Wait(10);
                        Game.Player.Character.Task.ClearAll();
                        // The same reach clip is used for both directions; the 700 ms wait below
                        // lets it play before the window moves.
                        Function.Call(Hash.TASK_PLAY_ANIM, Game.Player.Character, "amb@code_human_in_car_mp_actions@arse_pick@bodhi@rds@base", "enter", 3.1f, -3f, -1, 48, 0, 0, 0, 0);
                        Wait(700);
                        // bothSideWindowsOpen (default false) adds window 1 to window 0.
                        if (!config.GetValue<bool>("SETTINGS", "bothSideWindowsOpen", false)) { Function.Call(Hash.ROLL_DOWN_WINDOW, Game.Player.Character.CurrentVehicle, 0); }
                        else { Function.Call(Hash.ROLL_DOWN_WINDOW, Game.Player.Character.CurrentVehicle, 0); Function.Call(Hash.ROLL_DOWN_WINDOW, Game.Player.Character.CurrentVehicle, 1); }
                        WindowSoundFX();
                        // Records the window as down; the resting-arm toggle requires this before
                        // it will rest the arm.
                        windowStat = true;
                    }

                    //Roll windows up
                    if (Game.IsControlJustPressed(0, GTA.Control.CellphoneUp) && !handIdle && Game.Player.Character.IsSittingInVehicle() && !Function.Call<bool>(Hash.IS_VEHICLE_WINDOW_INTACT, Game.Player.Character.CurrentVehicle, 0) && !Function.Call<bool>(Hash.IS_PED_IN_ANY_BOAT, Game.Player.Character) && !Function.Call<bool>(Hash.IS_PED_IN_ANY_HELI, Game.Player.Character) && !Function.Call<bool>(Hash.IS_PED_IN_ANY_PLANE, Game.Player.Character) && !Function.Call<bool>(Hash.IS_THIS_MODEL_A_QUADBIKE, VehHash) && !Function.Call<bool>(Hash.IS_THIS_MODEL_A_BICYCLE, VehHash) && !Function.Call<bool>(Hash.IS_PED_ON_ANY_BIKE, Game.Player.Character) && !Function.Call<bool>(Hash.IS_PED_IN_ANY_SUB, Game.Player.Character) && !Function.Call<bool>(Hash.IS_PED_RUNNING_MOBILE_PHONE_TASK, Game.Player.Character) && !Function.Call<bool>(Hash.IS_PLAYER_FREE_AIMING, Game.Player) && !Function.Call<bool>(Hash.IS_PED_DOING_DRIVEBY, Game.Player.Character) && Game.Player.Character.CurrentVehicle != null)
                    {
                        // Mirror of the roll-down case, triggered by phone up when window 0
                        // reports not intact.
                        Function.Call(Hash.REQUEST_ANIM_DICT, "amb@code_human_in_car_mp_actions@arse_pick@bodhi@rds@base");
                        while (!Function.Call<bool>(Hash.HAS_ANIM_DICT_LOADED, "amb@code_human_in_car_mp_actions@arse_pick@bodhi@rds@base")) Wait(10);
                        Game.Player.Character.Task.ClearAll();
                        Function.Call(Hash.TASK_PLAY_ANIM, Game.Player.Character, "amb@code_human_in_car_mp_actions@arse_pick@bodhi@rds@base", "enter", 3.1f, -3f, -1, 48, 0, 0, 0, 0);
                        Wait(700);
                        // The same setting decides whether one or both windows go up, matching
                        // what rolling down opened.
                        if (!config.GetValue<bool>("SETTINGS", "bothSideWindowsOpen", false)) { Function.Call(Hash.ROLL_UP_WINDOW, Game.Player.Character.CurrentVehicle, 0); }
                        else { Function.Call(Hash.ROLL_UP_WINDOW, Game.Player.Character.CurrentVehicle, 0); Function.Call(Hash.ROLL_UP_WINDOW, Game.Player.Character.CurrentVehicle, 1); }
                        WindowSoundFX();
                        // Cleared here, but the per-tick check further down sets it true again on
                        // any tick where window 0 still reports not intact.
                        windowStat = false;

                    }
                }
            }

            // SHUFFLE MODE
            if (config.GetValue<bool>("Settings", "SHUFFLE_SIT_EXIT", true) && Game.IsControlPressed(0, GTA.Control.VehicleSubAscend) && Game.Player.Character.IsSittingInVehicle() && !Function.Call<bool>(Hash.IS_PED_IN_ANY_BOAT, Game.Player.Character) && !Function.Call<bool>(Hash.IS_PED_IN_ANY_HELI, Game.Player.Character) && !Function.Call<bool>(Hash.IS_PED_IN_ANY_PLANE, Game.Player.Character) && !Function.Call<bool>(Hash.IS_THIS_MODEL_A_QUADBIKE, VehHash) && !Function.Call<bool>(Hash.IS_THIS_MODEL_A_BICYCLE, VehHash) && !Function.Call<bool>(Hash.IS_PED_ON_ANY_BIKE, Game.Player.Character) && Game.Player.Character.CurrentVehicle != null)
            {
                // Shuffle mode: while VehicleSubAscend is held in an ordinary car, a hint appears.
                // Pressing exit starts TASK_LEAVE_VEHICLE with flag value 262144 instead of the
                // plain exit.
                if (config.GetValue<bool>("Settings", "HINT_TOGGLE", true))
                {
                    ShowShuffleHint("Press ~INPUT_VEH_EXIT~ to exit from passengers side door");
                }
                if (Game.IsControlJustPressed(0, GTA.Control.VehicleExit))
                {
                    Function.Call(Hash.TASK_LEAVE_VEHICLE, Game.Player.Character, Game.Player.Character.CurrentVehicle, 262144);
                }
            }

            //Vehicle lights
            if (config.GetValue<bool>("SETTINGS", "VehicleLightsControl", true) && Game.IsControlPressed(0, GTA.Control.Context) && !Function.Call<bool>(Hash.IS_PED_RUNNING_MOBILE_PHONE_TASK, Game.Player.Character) && Game.Player.Character.IsSittingInVehicle() && Game.Player.Character.CurrentVehicle != null)
            {
                // Lights and belt modifier. While Context is held in a vehicle and the phone is
                // not in use, the phone arrows and duck drive the indicators, hazards and seatbelt
                // instead of their usual actions.
                if (config.GetValue<bool>("Settings", "HINT_TOGGLE", true))
                {
                    ShowLightsHint("~INPUT_VEH_DUCK~ ~INPUT_CELLPHONE_LEFT~ ~INPUT_CELLPHONE_RIGHT~ ~INPUT_CELLPHONE_UP~");
                }
                // These stay disabled for this frame so the arrows and duck act only as light and
                // belt keys while Context is held.
                Game.DisableControlThisFrame(0, GTA.Control.CellphoneDown);
                Game.DisableControlThisFrame(0, GTA.Control.CellphoneUp);
                Game.DisableControlThisFrame(0, GTA.Control.CellphoneLeft);
                Game.DisableControlThisFrame(0, GTA.Control.CellphoneRight);
                Game.DisableControlThisFrame(0, GTA.Control.Duck);
                // Left indicator
                if (Game.IsControlJustPressed(0, GTA.Control.CellphoneLeft) && Game.Player.Character.IsSittingInVehicle() && Game.Player.Character.CurrentVehicle.EngineRunning && !Function.Call<bool>(Hash.IS_THIS_MODEL_A_QUADBIKE, VehHash) && !Function.Call<bool>(Hash.IS_THIS_MODEL_A_BICYCLE, VehHash) && !Function.Call<bool>(Hash.IS_PED_ON_ANY_BIKE, Game.Player.Character) && !Function.Call<bool>(Hash.IS_PED_IN_ANY_SUB, Game.Player.Character) && !Function.Call<bool>(Hash.IS_PLAYER_FREE_AIMING, Game.Player.Character) && !Function.Call<bool>(Hash.IS_PLAYER_FREE_AIMING, Game.Player))
                {
                    // Both hand poses are dropped because the stalk clip replaces them; the pose
                    // blocks further down then stop their clips.
                    handIdle = false;
                    handOnGearbox = false;
                    Function.Call(Hash.REQUEST_ANIM_DICT, "veh@driveby@first_person@passenger_right_handed@throw");
                    while (!Function.Call<bool>(Hash.HAS_ANIM_DICT_LOADED, "veh@driveby@first_person@passenger_right_handed@throw")) Wait(10);
                    Game.Player.Character.Task.ClearAll();
                    // The same throw outro clip and seatbeltBuk.wav click serve as the stalk
                    // animation and sound for all three light actions.
                    Function.Call(Hash.TASK_PLAY_ANIM, Game.Player.Character, "veh@driveby@first_person@passenger_right_handed@throw", "outro_90l", 1.5f, -4.10f, -1, 48, 0, 0, 0, 0);
                    if (System.IO.File.Exists(@".\Scripts\EDE\seatbeltBuk.wav"))
                    {
                        waveReader = new WaveFileReader(@".\Scripts\EDE\seatbeltBuk.wav");
                        waveChannel = new WaveChannel32(waveReader) { PadWithZeroes = false };
                        volumeDown = config.GetValue<float>("Settings", "Global Volume Down", 30f);
                        soundOut = new DirectSoundOut();
                        soundOut.Init(waveChannel);
                        waveChannel.Volume = volumeDown / 100;
                        soundOut.PlaybackStopped += ReleaseWhenStopped(waveChannel);
                        soundOut.Play();
                    }
                    else { UI.ShowSubtitle("seatbeltBUK.wav is not found!"); }

                    // Left is a toggle. If left is already on, both lamps go off and every
                    // indicator flag is cleared; otherwise index 1 is lit and index 0 turned off.
                    // For example, with hazards on (left, right and hazardLights all true),
                    // pressing left turns both lamps off but leaves hazardLights true. The next
                    // hazard press then takes its off branch and does not relight the lamps.
                    if (indicatorLeft)
                    {
                        Function.Call(Hash.SET_VEHICLE_INDICATOR_LIGHTS, Game.Player.Character.CurrentVehicle, 0, false);
                        Function.Call(Hash.SET_VEHICLE_INDICATOR_LIGHTS, Game.Player.Character.CurrentVehicle, 1, false);
                        indicatorLeft = false;
                        indicatorRight = false;
                        indicatorSignal = false;
                    }

                    else
                    {
                        Function.Call(Hash.SET_VEHICLE_INDICATOR_LIGHTS, Game.Player.Character.CurrentVehicle, 0, false);
                        Function.Call(Hash.SET_VEHICLE_INDICATOR_LIGHTS, Game.Player.Character.CurrentVehicle, 1, true);
                        indicatorLeft = true;
                        // indicatorSignal drives the repeating tick sound further down in OnTick.
                        indicatorSignal = true;
                        indicatorRight = false;
                    }
                }
                // Right indicator
                if (Game.IsControlJustPressed(0, GTA.Control.CellphoneRight) && Game.Player.Character.IsSittingInVehicle() && Game.Player.Character.CurrentVehicle.EngineRunning && !Function.Call<bool>(Hash.IS_THIS_MODEL_A_QUADBIKE, VehHash) && !Function.Call<bool>(Hash.IS_THIS_MODEL_A_BICYCLE, VehHash) && !Function.Call<bool>(Hash.IS_PED_ON_ANY_BIKE, Game.Player.Character) && !Function.Call<bool>(Hash.IS_PED_IN_ANY_SUB, Game.Player.Character) && !Function.Call<bool>(Hash.IS_PLAYER_FREE_AIMING, Game.Player.Character) && !Function.Call<bool>(Hash.IS_PLAYER_FREE_AIMING, Game.Player) && Game.Player.Character.CurrentVehicle != null)
                {
                    // The right indicator needs the engine running, like the left one and the
                    // hazards.
                    handIdle = false;
                    handOnGearbox = false;
                    Function.Call(Hash.REQUEST_ANIM_DICT, "veh@driveby@first_person@passenger_right_handed@throw");
                    while (!Function.Call<bool>(Hash.HAS_ANIM_DICT_LOADED, "veh@driveby@first_person@passenger_right_handed@throw")) Wait(10);
                    Game.Player.Character.Task.ClearAll();
                    Function.Call(Hash.TASK_PLAY_ANIM, Game.Player.Character, "veh@driveby@first_person@passenger_right_handed@throw", "outro_90l", 1.5f, -4.10f, -1, 48, 0, 0, 0, 0);
                    if (System.IO.File.Exists(@".\Scripts\EDE\seatbeltBuk.wav"))
                    {
                        waveReader = new WaveFileReader(@".\Scripts\EDE\seatbeltBuk.wav");
                        waveChannel = new WaveChannel32(waveReader) { PadWithZeroes = false };
                        volumeDown = config.GetValue<float>("Settings", "Global Volume Down", 30f);
                        soundOut = new DirectSoundOut();
                        soundOut.Init(waveChannel);
                        waveChannel.Volume = volumeDown / 100;
                        soundOut.PlaybackStopped += ReleaseWhenStopped(waveChannel);
                        soundOut.Play();
                    }
                    else { UI.ShowSubtitle("seatbeltBUK.wav is not found!"); }

                    // Mirror of the left case with the indices swapped: right lights index 0 and
                    // clears index 1.
                    if (indicatorRight)
                    {
                        Function.Call(Hash.SET_VEHICLE_INDICATOR_LIGHTS, Game.Player.Character.CurrentVehicle, 0, false);
                        Function.Call(Hash.SET_VEHICLE_INDICATOR_LIGHTS, Game.Player.Character.CurrentVehicle, 1, false);
                        indicatorLeft = false;
                        indicatorRight = false;
                        indicatorSignal = false;
                    }

                    else
                    {
                        Function.Call(Hash.SET_VEHICLE_INDICATOR_LIGHTS, Game.Player.Character.CurrentVehicle, 1, false);
                        Function.Call(Hash.SET_VEHICLE_INDICATOR_LIGHTS, Game.Player.Character.CurrentVehicle, 0, true);
                        indicatorLeft = false;
                        indicatorRight = true;
                        indicatorSignal = true;
                    }
                }
                // Hazard lights
                if (Game.IsControlJustPressed(0, GTA.Control.CellphoneUp) && Game.Player.Character.IsSittingInVehicle() && Game.Player.Character.CurrentVehicle.EngineRunning && !Function.Call<bool>(Hash.IS_THIS_MODEL_A_QUADBIKE, VehHash) && !Function.Call<bool>(Hash.IS_THIS_MODEL_A_BICYCLE, VehHash) && !Function.Call<bool>(Hash.IS_PED_ON_ANY_BIKE, Game.Player.Character) && !Function.Call<bool>(Hash.IS_PED_IN_ANY_SUB, Game.Player.Character) && !Function.Call<bool>(Hash.IS_PLAYER_FREE_AIMING, Game.Player.Character) && !Function.Call<bool>(Hash.IS_PLAYER_FREE_AIMING, Game.Player) && Game.Player.Character.CurrentVehicle != null)
                {
                    // Hazard lights, triggered by phone up under the same modifier.
                    handIdle = false;
                    handOnGearbox = false;
                    Function.Call(Hash.REQUEST_ANIM_DICT, "veh@driveby@first_person@passenger_right_handed@throw");
                    while (!Function.Call<bool>(Hash.HAS_ANIM_DICT_LOADED, "veh@driveby@first_person@passenger_right_handed@throw")) Wait(10);
                    Game.Player.Character.Task.ClearAll();
                    Function.Call(Hash.TASK_PLAY_ANIM, Game.Player.Character, "veh@driveby@first_person@passenger_right_handed@throw", "outro_90l", 1.5f, -4.10f, -1, 48, 0, 0, 0, 0);
                    // Unlike the indicators, the hazard action waits 300 ms and clears the clip
                    // before the click.
                    Wait(300);
                    Game.Player.Character.Task.ClearAll();
                    if (System.IO.File.Exists(@".\Scripts\EDE\seatbeltBuk.wav"))
                    {
                        waveReader = new WaveFileReader(@".\Scripts\EDE\seatbeltBuk.wav");
                        waveChannel = new WaveChannel32(waveReader) { PadWithZeroes = false };
                        volumeDown = config.GetValue<float>("Settings", "Global Volume Down", 30f);
                        soundOut = new DirectSoundOut();
                        soundOut.Init(waveChannel);
                        waveChannel.Volume = volumeDown / 100;
                        soundOut.PlaybackStopped += ReleaseWhenStopped(waveChannel);
                        soundOut.Play();
                    }
                    else { UI.ShowSubtitle("seatbeltBUK.wav is not found!"); }

                    // Turning hazards on lights both indices and also marks left and right as on.
                    // A later left or right press therefore switches everything off.
                    if (hazardLights)
                    {
                        Function.Call(Hash.SET_VEHICLE_INDICATOR_LIGHTS, Game.Player.Character.CurrentVehicle, 0, false);
                        Function.Call(Hash.SET_VEHICLE_INDICATOR_LIGHTS, Game.Player.Character.CurrentVehicle, 1, false);
                        indicatorLeft = false;
                        indicatorRight = false;
                        hazardLights = false;
                        indicatorSignal = false;
                    }

                    else
                    {
                        // Both lamps are set in the same tick, so they start flashing together.
                        Function.Call(Hash.SET_VEHICLE_INDICATOR_LIGHTS, Game.Player.Character.CurrentVehicle, 0, true);
                        Function.Call(Hash.SET_VEHICLE_INDICATOR_LIGHTS, Game.Player.Character.CurrentVehicle, 1, true);
                        indicatorLeft = true;
                        indicatorRight = true;
                        hazardLights = true;
                        indicatorSignal = true;
                    }
                }
                //Seatbelt toggle
                if (config.GetValue<bool>("SETTINGS", "SeatbeltControl", true))
                {
                    // The belt toggle needs the arm off the window (handIdle false), the player
                    // seated in an ordinary car, and no free aiming. Duck then fastens or
                    // unfastens depending on the current belt state.
                    if (!handIdle && Game.Player.Character.IsSittingInVehicle() && !Function.Call<bool>(Hash.IS_PED_ON_ANY_BIKE, Game.Player.Character) && !Function.Call<bool>(Hash.IS_PED_IN_ANY_BOAT, Game.Player.Character) && !Function.Call<bool>(Hash.IS_PED_IN_ANY_HELI, Game.Player.Character) && !Function.Call<bool>(Hash.IS_PED_IN_ANY_PLANE, Game.Player.Character) && !Function.Call<bool>(Hash.IS_THIS_MODEL_A_QUADBIKE, VehHash) && !Function.Call<bool>(Hash.IS_THIS_MODEL_A_BICYCLE, VehHash) && !Function.Call<bool>(Hash.IS_PED_ON_ANY_BIKE, Game.Player.Character) && !Function.Call<bool>(Hash.IS_PED_IN_ANY_SUB, Game.Player.Character) && !Function.Call<bool>(Hash.IS_PLAYER_FREE_AIMING, Game.Player.Character) && !Function.Call<bool>(Hash.IS_PLAYER_FREE_AIMING, Game.Player) && Game.Player.Character.CurrentVehicle != null)
                    {
                        if (Game.IsControlJustPressed(0, GTA.Control.VehicleDuck))
                        {
                            if (!seatbelt)
                            {
                                // Blocks this tick for about 1.35 s while the sequence runs.
                                SeatbeltOn();
                            }

                            else
                            {
                                // Blocks for about 1.4 s; the belt flag changes only at the end.
                                SeatbeltOff();
                            }
                        }
                    }

                }

            }

            // Applied on every tick, not just when the belt changes. With the belt on, ped config
            // flag 32 is set false, the ped cannot be dragged out, and the exit control is
            // disabled for this frame.
            if (config.GetValue<bool>("SETTINGS", "SeatbeltControl", true) && seatbelt)
            {
                Function.Call(Hash.SET_PED_CONFIG_FLAG, Game.Player.Character, 32, false);
                Function.Call(Hash.SET_PED_CAN_BE_DRAGGED_OUT, Game.Player.Character, false);
                Game.DisableControlThisFrame(0, GTA.Control.VehicleExit);

                // Checks the exit control after it has been disabled this frame. When a press is
                // reported, the belt is released through SeatbeltOff instead of the ped leaving.
                if (Game.IsControlJustPressed(0, GTA.Control.VehicleExit))
                {
                    seatbelt = false;
                    SeatbeltOff();
                }
            }

            else if (config.GetValue<bool>("SETTINGS", "SeatbeltControl", true) && Game.Player.Character.IsInVehicle() && !seatbelt && !Function.Call<bool>(Hash.IS_THIS_MODEL_A_QUADBIKE, VehHash) && !Function.Call<bool>(Hash.IS_THIS_MODEL_A_BICYCLE, VehHash) && !Function.Call<bool>(Hash.IS_PED_ON_ANY_BIKE, Game.Player.Character) && !Function.Call<bool>(Hash.IS_PED_IN_ANY_SUB, Game.Player.Character))
            {
                // Unbelted in a car: the config flag and dragging out are restored to true on each
                // tick, reversing the belted settings.
                Function.Call(Hash.SET_PED_CONFIG_FLAG, Game.Player.Character, 32, true);
                Function.Call(Hash.SET_PED_CAN_BE_DRAGGED_OUT, Game.Player.Character, true);
                // The reminder icon is drawn on every tick while unbelted. It is skipped if
                // ICON_DRAW is off, the screen is faded out, or the vehicle is a bike, boat,
                // aircraft, quad or bicycle.
                if (config.GetValue<bool>("SETTINGS", "ICON_DRAW", true) && !Function.Call<bool>(Hash.IS_PED_ON_ANY_BIKE, Game.Player.Character) && !Function.Call<bool>(Hash.IS_PED_IN_ANY_BOAT, Game.Player.Character) && !Function.Call<bool>(Hash.IS_PED_IN_ANY_HELI, Game.Player.Character) && !Function.Call<bool>(Hash.IS_PED_IN_ANY_PLANE, Game.Player.Character) && !Function.Call<bool>(Hash.IS_THIS_MODEL_A_QUADBIKE, VehHash) && !Function.Call<bool>(Hash.IS_THIS_MODEL_A_BICYCLE, VehHash) && !Game.IsScreenFadedOut)
                {
                    // Position and size come from the ini as floats and are truncated to whole
                    // pixels. The defaults place a 50 by 50 icon at (190, 640).
                    int x = (int)config.GetValue<float>("Settings", "x", 190f);
                    int y = (int)config.GetValue<float>("Settings", "y", 640f);
                    int w = (int)config.GetValue<float>("Settings", "Width", 50f);
                    int h = (int)config.GetValue<float>("Settings", "Height", 50f);
                    // Each call draws chime.png for 1500 ms at texture index 0 and level 1.
                    // Redrawing on every tick keeps it on screen while the condition holds.
                    GTA.UI.DrawTexture(".\\Scripts\\EDE\\chime.png", 0, 1, 1500, new Point(x, y), new Size(w, h));
                }
            }


            //SLEEP
            if (config.GetValue<bool>("Settings", "SLEEP_MODE", true) && Game.IsControlPressed(0, GTA.Control.CellphoneDown) && !Function.Call<bool>(Hash.IS_PED_RUNNING_MOBILE_PHONE_TASK, Game.Player.Character) && Game.Player.Character.IsSittingInVehicle() && !Function.Call<bool>(Hash.IS_PED_IN_ANY_BOAT, Game.Player.Character) && !Function.Call<bool>(Hash.IS_PED_IN_ANY_HELI, Game.Player.Character) && !Function.Call<bool>(Hash.IS_PED_IN_ANY_PLANE, Game.Player.Character) && !Function.Call<bool>(Hash.IS_THIS_MODEL_A_QUADBIKE, VehHash) && !Function.Call<bool>(Hash.IS_THIS_MODEL_A_BICYCLE, VehHash) && !Function.Call<bool>(Hash.IS_PED_ON_ANY_BIKE, Game.Player.Character) && !Function.Call<bool>(Hash.IS_PED_IN_ANY_SUB, Game.Player.Character) && !Function.Call<bool>(Hash.IS_PLAYER_FREE_AIMING, Game.Player.Character) && !Function.Call<bool>(Hash.IS_PLAYER_FREE_AIMING, Game.Player) && Game.Player.Character.CurrentVehicle.IsStopped && Game.Player.Character.IsAlive && !Function.Call<bool>(Hash.IS_CUTSCENE_PLAYING) && Game.Player.Character.CurrentVehicle != null && Game.Player.Character != null)
            {
                // Sleep mode. With CellphoneDown held in a stopped vehicle, the player alive and
                // no cutscene playing, a hint appears. The phone arrows are disabled for this
                // frame so phone up can trigger sleep.
                if (config.GetValue<bool>("Settings", "HINT_TOGGLE", true))
                {
                    ShowSleepHint("Press ~INPUT_CELLPHONE_UP~ to fall asleep");
                }
                Game.DisableControlThisFrame(0, GTA.Control.CellphoneDown);
                Game.DisableControlThisFrame(0, GTA.Control.CellphoneUp);
                Game.DisableControlThisFrame(0, GTA.Control.CellphoneRight);
                Game.DisableControlThisFrame(0, GTA.Control.CellphoneLeft);
                // sleeping stays true for the whole sequence and is cleared at its end.
                if (!sleeping && Game.IsControlJustPressed(0, GTA.Control.CellphoneUp))
                {
                    // Refused during a mission or with any wanted level; a notification is shown
                    // instead.
                    if (!Game.MissionFlag && Game.Player.WantedLevel == 0)
                    {
                        // Both hand poses are cleared so their per-tick clips do not fight the
                        // sleep clip.
                        sleeping = true;
                        handIdle = false;
                        handOnGearbox = false;
                        // The sequence waits about 15.3 s in total: 300 ms, then 4 s of the sleep
                        // clip, 1 s after starting the player switch, 5 s, and 5 s more before the
                        // wake-up line.
                        Wait(300);
                        Function.Call(Hash.SET_PED_HELMET, Game.Player.Character, false);
                        Function.Call(Hash.REQUEST_ANIM_DICT, "switch@michael@sleep_in_car");
                        while (!Function.Call<bool>(Hash.HAS_ANIM_DICT_LOADED, "switch@michael@sleep_in_car")) Wait(10);
                        Game.Player.Character.Task.ClearAll();
                        // Flag 50 here, where most one-shot clips in this file pass 48.
                        Function.Call(Hash.TASK_PLAY_ANIM, Game.Player.Character, "switch@michael@sleep_in_car", "base_premier_michael", 1f, -1f, -1, 50, 0, 0, 0, 0);
                        Wait(4000);
                        // Starts a player switch from the player's ped to the same ped, with flag
                        // value 1024 and switch type 1.
                        Function.Call(Hash.START_PLAYER_SWITCH, Game.Player.Character, Game.Player.Character, 1024, 1);
                        Wait(1000);
                        //controling time
                        if (Function.Call<bool>(Hash.IS_PLAYER_SWITCH_IN_PROGRESS))
                        {
                            // The time skip, health and weather change apply only if the switch is
                            // still running one second later; otherwise the sleep plays without
                            // them.
                            int hours = Function.Call<int>(Hash.GET_CLOCK_HOURS);
                            int min = Function.Call<int>(Hash.GET_CLOCK_MINUTES);
                            int sec = Function.Call<int>(Hash.GET_CLOCK_SECONDS);
                            int hoursToSleep = (int)config.GetValue<float>("Settings", "hours_to_sleep", 4f);
                            // Adds hours_to_sleep (default 4, read as a float and truncated) to
                            // the current hour and keeps the minutes and seconds. For example,
                            // 10:30:00 gives a target of 14:30:00.
                            Function.Call(Hash.ADVANCE_CLOCK_TIME_TO, hours + hoursToSleep, min, sec);
                            // Sets health to 200 after sleeping.
                            Function.Call(Hash.SET_ENTITY_HEALTH, Game.Player.Character, 200);
                            // A new random weather type is chosen as part of the time skip.
                            Function.Call(Hash.SET_RANDOM_WEATHER_TYPE);

                            if (config.GetValue<bool>("SETTINGS", "SAVE_MODE", true))
                            {
                                // SAVE_MODE (default true) opens the game's save menu during the
                                // switch.
                                Function.Call(Hash._SET_SAVE_MENU_ACTIVE, true);

                            }
                        }
                        Wait(5000);
                        // The sleep clip is stopped 5 s after the time skip.
                        Function.Call(Hash.STOP_ENTITY_ANIM, Game.Player.Character, "base_premier_michael", "switch@michael@sleep_in_car", 1);
                        // A timecycle modifier is applied after the clip stops, followed by a
                        // final 5 s wait and the wake-up line.
                        Function.Call(Hash.SET_TIMECYCLE_MODIFIER, "FRANKLIN_BIG_01");
                        Wait(5000);
                        SleepSpeech();
                        sleeping = false;
                    }
                    else
                    {
                        // Shown on each press of phone up while the sleep modifier is held and the
                        // conditions are not met.
                        UI.Notify("Cant sleep on the mission or while wanted by police");
                    }
                }

            }


            // Handbrake handling has three cases. Holding phone left and pressing the handbrake
            // toggles a sticky handbrake. Pressing the handbrake alone starts the hand-on-lever
            // pose. Releasing it while handbrakeKeyPressed is set plays the release sound and
            // clears the handbrake.
            if (config.GetValue<bool>("SETTINGS", "HandbrakeControl", true))
            {
                if (Game.IsControlPressed(0, GTA.Control.CellphoneLeft) && Game.Player.Character.IsSittingInVehicle() && !Function.Call<bool>(Hash.IS_PED_IN_ANY_BOAT, Game.Player.Character) && !Function.Call<bool>(Hash.IS_PED_IN_ANY_HELI, Game.Player.Character) && !Function.Call<bool>(Hash.IS_PED_IN_ANY_PLANE, Game.Player.Character) && !Function.Call<bool>(Hash.IS_THIS_MODEL_A_QUADBIKE, VehHash) && !Function.Call<bool>(Hash.IS_THIS_MODEL_A_BICYCLE, VehHash) && !Function.Call<bool>(Hash.IS_PED_ON_ANY_BIKE, Game.Player.Character) && !Function.Call<bool>(Hash.IS_PED_IN_ANY_SUB, Game.Player.Character) && !Function.Call<bool>(Hash.IS_PLAYER_FREE_AIMING, Game.Player.Character) && !Function.Call<bool>(Hash.IS_PLAYER_FREE_AIMING, Game.Player) && !getaway && Game.Player.Character.CurrentVehicle != null)
                {
                    // While the modifier is held, the game's handbrake, the pushbike brakes and
                    // the other phone arrows are disabled for this frame, so the press below only
                    // toggles the sticky state.
                    Game.DisableControlThisFrame(0, GTA.Control.VehicleHandbrake);
                    Game.DisableControlThisFrame(0, GTA.Control.VehiclePushbikeFrontBrake);
                    Game.DisableControlThisFrame(0, GTA.Control.VehiclePushbikeRearBrake);
                    Game.DisableControlThisFrame(0, GTA.Control.CellphoneRight);
                    Game.DisableControlThisFrame(0, GTA.Control.CellphoneUp);
                    Game.DisableControlThisFrame(0, GTA.Control.CellphoneDown);

                    if (config.GetValue<bool>("Settings", "HINT_TOGGLE", true))
                    {
                        ShowHandbrakeHint("~INPUT_VEH_HANDBRAKE~ handbrake");
                    }
                    // Reads the handbrake control after disabling it this frame; a reported press
                    // starts the lever clip.
                    if (Game.IsControlJustPressed(0, GTA.Control.VehicleHandbrake) && !getaway)
                    {
                        Function.Call(Hash.REQUEST_ANIM_DICT, "weapon@w_sp_jerrycan");
                        while (!Function.Call<bool>(Hash.HAS_ANIM_DICT_LOADED, "weapon@w_sp_jerrycan")) Wait(10);
                        Function.Call(Hash.TASK_PLAY_ANIM, Game.Player.Character, "weapon@w_sp_jerrycan", "unholster", 4.0f, -1f, -1, 48, 0, 0, 0, 0);
                        // The ratchet sound follows 390 ms after the lever clip starts.
                        Wait(390);
                        if (System.IO.File.Exists(@".\Scripts\EDE\handbrake.wav"))
                        {
                            waveReader = new WaveFileReader(@".\Scripts\EDE\handbrake.wav");
                            waveChannel = new WaveChannel32(waveReader) { PadWithZeroes = false };
                            volumeDown = config.GetValue<float>("Settings", "Global Volume Down", 30f);
                            soundOut = new DirectSoundOut();
                            soundOut.Init(waveChannel);
                            waveChannel.Volume = volumeDown / 100;
                            soundOut.PlaybackStopped += ReleaseWhenStopped(waveChannel);
                            soundOut.Play();
                        }
                        else { UI.ShowSubtitle("handbrake.wav is not found!"); }
                        // Flips both the vehicle's handbrake and the handbrake flag. The last
                        // block of OnTick applies the flag on every tick, so the handbrake stays
                        // set after the key is released.
                        if (handbrake)
                        {
                            Function.Call(Hash.SET_VEHICLE_HANDBRAKE, Game.Player.Character.CurrentVehicle, false);
                            handbrake = false;
                        }
                        else
                        {
                            Function.Call(Hash.SET_VEHICLE_HANDBRAKE, Game.Player.Character.CurrentVehicle, true);
                            handbrake = true;
                        }
                    }
                }

                // Ordinary handbrake press. The game's handbrake is disabled for this frame, the
                // hand poses are dropped and the lever clip starts; handOnHandbrake then drives
                // the per-tick block below.
                if (!handbrakeKeyPressed && Game.IsControlJustPressed(0, GTA.Control.VehicleHandbrake) && Game.Player.Character.IsSittingInVehicle() && !Function.Call<bool>(Hash.IS_PED_ON_ANY_BIKE, Game.Player.Character) && !Function.Call<bool>(Hash.IS_PED_IN_ANY_BOAT, Game.Player.Character) && !Function.Call<bool>(Hash.IS_PED_IN_ANY_HELI, Game.Player.Character) && !Function.Call<bool>(Hash.IS_PED_IN_ANY_PLANE, Game.Player.Character) && !Function.Call<bool>(Hash.IS_PLAYER_FREE_AIMING, Game.Player.Character) && !Function.Call<bool>(Hash.IS_PLAYER_FREE_AIMING, Game.Player) && !getaway && Game.Player.Character.CurrentVehicle != null)
                {
                    Game.DisableControlThisFrame(0, GTA.Control.VehicleHandbrake);

                    handIdle = false;
                    handOnGearbox = false;
                    Game.Player.Character.Task.ClearAll();
                    Function.Call(Hash.REQUEST_ANIM_DICT, "weapon@w_sp_jerrycan");
                    // Starts the unholster clip and stops the holster clip from the same
                    // dictionary, so the lever pose replaces any release clip.
                    Function.Call(Hash.TASK_PLAY_ANIM, Game.Player.Character, "weapon@w_sp_jerrycan", "unholster", 3.1f, -3.1f, -1, 50, 0, 0, 0, 0);
                    Function.Call(Hash.STOP_ANIM_TASK, Game.Player.Character, "weapon@w_sp_jerrycan", "holster", 25);
                    if (System.IO.File.Exists(@".\Scripts\EDE\handbrake.wav"))
                    {
                        waveReader = new WaveFileReader(@".\Scripts\EDE\handbrake.wav");
                        waveChannel = new WaveChannel32(waveReader) { PadWithZeroes = false };
                        volumeDown = config.GetValue<float>("Settings", "Global Volume Down", 30f);
                        soundOut = new DirectSoundOut();
                        soundOut.Init(waveChannel);
                        waveChannel.Volume = volumeDown / 100;
                        soundOut.PlaybackStopped += ReleaseWhenStopped(waveChannel);
                        soundOut.Play();
                    }
                    else { UI.ShowSubtitle("handbrake.wav is not found!"); }
                    // From here on, the per-tick lever block keeps the pose and can engage the
                    // handbrake.
                    handOnHandbrake = true;
                }
                // Release branch, triggered when the handbrake control is let go.
                // handbrakeKeyPressed reaches this point in a tick only if handbrake was true at
                // the end of the previous tick, because the final block clears it whenever
                // handbrake is false.
                if (handbrakeKeyPressed && Game.IsControlJustReleased(0, GTA.Control.VehicleHandbrake) && Game.Player.Character.IsSittingInVehicle() && !Function.Call<bool>(Hash.IS_PED_IN_ANY_BOAT, Game.Player.Character) && !Function.Call<bool>(Hash.IS_PED_IN_ANY_HELI, Game.Player.Character) && !Function.Call<bool>(Hash.IS_PED_IN_ANY_PLANE, Game.Player.Character) && !Function.Call<bool>(Hash.IS_THIS_MODEL_A_QUADBIKE, VehHash) && !Function.Call<bool>(Hash.IS_THIS_MODEL_A_BICYCLE, VehHash) && !Function.Call<bool>(Hash.IS_PED_ON_ANY_BIKE, Game.Player.Character) && !Function.Call<bool>(Hash.IS_PED_IN_ANY_SUB, Game.Player.Character) && !Function.Call<bool>(Hash.IS_PLAYER_FREE_AIMING, Game.Player.Character) && !Function.Call<bool>(Hash.IS_PLAYER_FREE_AIMING, Game.Player) && !getaway && Game.Player.Character.CurrentVehicle != null)
                {
                    // Waits 500 ms before playing bikeGear.wav as the release sound.
                    Wait(500);
                    if (System.IO.File.Exists(@".\Scripts\EDE\bikeGear.wav"))
                    {
                        waveReader = new WaveFileReader(@".\Scripts\EDE\bikeGear.wav");
                        waveChannel = new WaveChannel32(waveReader) { PadWithZeroes = false };
                        volumeDown = config.GetValue<float>("Settings", "Global Volume Down", 30f);
                        soundOut = new DirectSoundOut();
                        soundOut.Init(waveChannel);
                        waveChannel.Volume = volumeDown / 100;
                        soundOut.PlaybackStopped += ReleaseWhenStopped(waveChannel);
                        soundOut.Play();
                    }
                    else { UI.ShowSubtitle("bikeGear.wav is not found!"); }
                    // Clears the sticky flag and both lever flags, so the final block switches the
                    // vehicle's handbrake off in this same tick.
                    handbrake = false;
                    handOnHandbrake = false;
                    handbrakeKeyPressed = false;

                }

            }

            // Per-tick lever pose. While handOnHandbrake is set, the unholster clip is restarted
            // whenever it is not playing, and handbrakeKeyPressed is set.
            if (config.GetValue<bool>("Settings", "HandbrakeControl", true))
            {
                if (handOnHandbrake && Game.Player.Character.IsSittingInVehicle() && !Function.Call<bool>(Hash.IS_PED_IN_ANY_BOAT, Game.Player.Character) && !Function.Call<bool>(Hash.IS_PED_IN_ANY_HELI, Game.Player.Character) && !Function.Call<bool>(Hash.IS_PED_IN_ANY_PLANE, Game.Player.Character) && !Function.Call<bool>(Hash.IS_THIS_MODEL_A_QUADBIKE, VehHash) && !Function.Call<bool>(Hash.IS_THIS_MODEL_A_BICYCLE, VehHash) && !Function.Call<bool>(Hash.IS_PED_ON_ANY_BIKE, Game.Player.Character) && !Function.Call<bool>(Hash.IS_PLAYER_FREE_AIMING, Game.Player.Character) && !Function.Call<bool>(Hash.IS_PLAYER_FREE_AIMING, Game.Player) && Game.Player.Character.CurrentVehicle != null)

                {
                    if (!Function.Call<bool>(Hash.IS_ENTITY_PLAYING_ANIM, Game.Player.Character, "weapon@w_sp_jerrycan", "unholster", 3))
                    {
                        Function.Call(Hash.REQUEST_ANIM_DICT, "weapon@w_sp_jerrycan");
                        while (!Function.Call<bool>(Hash.HAS_ANIM_DICT_LOADED, "weapon@w_sp_jerrycan")) Wait(10);
                        Function.Call(Hash.TASK_PLAY_ANIM, Game.Player.Character, "weapon@w_sp_jerrycan", "unholster", 8.1f, -3.1f, -1, 50, 0, 0, 0, 0);
                    }
                    handbrakeKeyPressed = true;
                    float currentTime = Function.Call<float>(Hash.GET_ENTITY_ANIM_CURRENT_TIME, Game.Player.Character, "weapon@w_sp_jerrycan", "unholster");
                    float maxTime = Function.Call<float>(Hash.GET_ENTITY_ANIM_TOTAL_TIME, Game.Player.Character, "weapon@w_sp_jerrycan", "unholster");
                    // handbrake turns on only on a tick where the clip's reported current time
                    // equals its total time exactly.
                    if (maxTime == currentTime) { handbrake = true; }
                }
                // Hand off the lever. If the holster clip is playing, the handbrake flag,
                // handbrakeKeyPressed and the vehicle's handbrake are all released. The unholster
                // clip is stopped on every tick in this state.
                if (!handOnHandbrake && Game.Player.Character.IsSittingInVehicle() && !Function.Call<bool>(Hash.IS_PED_IN_ANY_BOAT, Game.Player.Character) && !Function.Call<bool>(Hash.IS_PED_IN_ANY_HELI, Game.Player.Character) && !Function.Call<bool>(Hash.IS_PED_IN_ANY_PLANE, Game.Player.Character) && !Function.Call<bool>(Hash.IS_THIS_MODEL_A_QUADBIKE, VehHash) && !Function.Call<bool>(Hash.IS_THIS_MODEL_A_BICYCLE, VehHash) && !Function.Call<bool>(Hash.IS_PED_ON_ANY_BIKE, Game.Player.Character) && !Function.Call<bool>(Hash.IS_PLAYER_FREE_AIMING, Game.Player.Character) && !Function.Call<bool>(Hash.IS_PLAYER_FREE_AIMING, Game.Player) && Game.Player.Character.CurrentVehicle != null)
                {
                    if (Function.Call<bool>(Hash.IS_ENTITY_PLAYING_ANIM, Game.Player.Character, "weapon@w_sp_jerrycan", "holster", 3))
                    {
                        handbrake = false;
                        handbrakeKeyPressed = false;
                        Game.Player.Character.CurrentVehicle.HandbrakeOn = false;
                    }
                    Function.Call(Hash.STOP_ENTITY_ANIM, Game.Player.Character, "unholster", "weapon@w_sp_jerrycan", 3);
                }

            }


            // Relaxed driving modifier. With phone right held in an ordinary car, the other arrows
            // choose the arm pose: left picks the high or low window clip, up rests or lifts the
            // arm, and down puts the hand on the gearbox or takes it off.
            if (config.GetValue<bool>("SETTINGS", "RelaxedDrivingStyle", true) && Game.IsControlPressed(0, GTA.Control.CellphoneRight) && !Function.Call<bool>(Hash.IS_PED_RUNNING_MOBILE_PHONE_TASK, Game.Player.Character) && !Function.Call<bool>(Hash.IS_PED_ON_ANY_BIKE, Game.Player.Character) && !Function.Call<bool>(Hash.IS_PED_IN_ANY_BOAT, Game.Player.Character) && !Function.Call<bool>(Hash.IS_PED_IN_ANY_HELI, Game.Player.Character) && !Function.Call<bool>(Hash.IS_PED_IN_ANY_PLANE, Game.Player.Character) && Function.Call<bool>(Hash.IS_PED_SITTING_IN_VEHICLE, Game.Player.Character, Game.Player.Character.CurrentVehicle) && !Function.Call<bool>(Hash.IS_THIS_MODEL_A_QUADBIKE, VehHash) && !Function.Call<bool>(Hash.IS_THIS_MODEL_A_BICYCLE, VehHash) && !Function.Call<bool>(Hash.IS_PED_IN_ANY_SUB, Game.Player.Character) && Game.Player.Character.CurrentVehicle != null)
            {
                // All four phone arrows are disabled for this frame so they act only as pose keys.
                Game.DisableControlThisFrame(0, GTA.Control.CellphoneRight);
                Game.DisableControlThisFrame(0, GTA.Control.CellphoneLeft);
                Game.DisableControlThisFrame(0, GTA.Control.CellphoneUp);
                Game.DisableControlThisFrame(0, GTA.Control.CellphoneDown);
                if (config.GetValue<bool>("Settings", "HINT_TOGGLE", true))
                {
                    ShowRelaxedDrivingHint("~INPUT_CELLPHONE_LEFT~ ~INPUT_CELLPHONE_UP~ ~INPUT_CELLPHONE_DOWN~");
                }
                // The choice of window clip can change only while the hand is not on the gearbox.
                // The new choice shows the next time the resting clip is restarted.
                if (!handOnGearbox)
                {
                    if (Game.IsControlJustPressed(0, GTA.Control.CellphoneLeft))
                    {
                        if (highPos)
                        {

                            highPos = false;

                        }

                        else
                        {

                            highPos = true;
                        }
                    }
                }


                if (!handOnGearbox && Game.IsControlJustPressed(0, GTA.Control.CellphoneUp) && !Function.Call<bool>(Hash.IS_PED_IN_ANY_BOAT, Game.Player.Character) && !Function.Call<bool>(Hash.IS_PED_IN_ANY_HELI, Game.Player.Character) && !Function.Call<bool>(Hash.IS_PED_IN_ANY_PLANE, Game.Player.Character) && !Function.Call<bool>(Hash.IS_THIS_MODEL_A_QUADBIKE, VehHash) && !Function.Call<bool>(Hash.IS_THIS_MODEL_A_BICYCLE, VehHash) && !Function.Call<bool>(Hash.IS_PED_ON_ANY_BIKE, Game.Player.Character) && !Function.Call<bool>(Hash.IS_PED_IN_ANY_SUB, Game.Player.Character) && Function.Call<bool>(Hash.IS_PED_SITTING_IN_VEHICLE, Game.Player.Character, Game.Player.Character.CurrentVehicle) && Game.Player.Character.CurrentVehicle != null)
                {
                    // Resting the arm needs the window down (windowStat) and the arm not already
                    // resting. Otherwise, including when the window is up, tasks are cleared and
                    // handIdle becomes false.
                    if (!handIdle && windowStat)
                    {
                        // highPos true uses steer_lean_left_low_lowdoor and false uses
                        // sit_low_lowdoor. Either clip is started only if it is not already
                        // playing.
                        if (highPos)
                        {
                            if (!Function.Call<bool>(Hash.IS_ENTITY_PLAYING_ANIM, Game.Player.Character, "anim@veh@lowrider@std@ds@arm@base", "steer_lean_left_low_lowdoor", 3))
                            {
                                Function.Call(Hash.REQUEST_ANIM_DICT, "anim@veh@lowrider@std@ds@arm@base");
                                while (!Function.Call<bool>(Hash.HAS_ANIM_DICT_LOADED, "anim@veh@lowrider@std@ds@arm@base")) Wait(10);
                                Function.Call(Hash.TASK_PLAY_ANIM, Game.Player.Character, "anim@veh@lowrider@std@ds@arm@base", "steer_lean_left_low_lowdoor", 3.1f, -3.1f, -1, 50, 0, 0, 0, 0);
                            }
                        }

                        else
                        {
                            if (!Function.Call<bool>(Hash.IS_ENTITY_PLAYING_ANIM, Game.Player.Character, "anim@veh@lowrider@std@ds@arm@base", "sit_low_lowdoor", 3))
                            {
                                Function.Call(Hash.REQUEST_ANIM_DICT, "anim@veh@lowrider@std@ds@arm@base");
                                while (!Function.Call<bool>(Hash.HAS_ANIM_DICT_LOADED, "anim@veh@lowrider@std@ds@arm@base")) Wait(10);
                                Function.Call(Hash.TASK_PLAY_ANIM, Game.Player.Character, "anim@veh@lowrider@std@ds@arm@base", "sit_low_lowdoor", 3.1f, -3.1f, -1, 50, 0, 0, 0, 0);
                            }
                        }
                        // Set even when the clip was already playing, so the per-tick resting
                        // block takes over from the next check onward.
                        handIdle = true;
                    }
                    else
                    {
                        // Lifting the arm clears all tasks, not only the resting clip.
                        Game.Player.Character.Task.ClearAll();
                        handIdle = false;
                    }
                }
                // Up requires the hand off the gearbox and down requires the arm off the window,
                // so handIdle and handOnGearbox are never true together.
                if (!handIdle && Game.IsControlJustPressed(0, GTA.Control.CellphoneDown) && !Function.Call<bool>(Hash.IS_PED_IN_ANY_BOAT, Game.Player.Character) && !Function.Call<bool>(Hash.IS_PED_IN_ANY_HELI, Game.Player.Character) && !Function.Call<bool>(Hash.IS_PED_IN_ANY_PLANE, Game.Player.Character) && !Function.Call<bool>(Hash.IS_THIS_MODEL_A_QUADBIKE, VehHash) && !Function.Call<bool>(Hash.IS_THIS_MODEL_A_BICYCLE, VehHash) && !Function.Call<bool>(Hash.IS_PED_ON_ANY_BIKE, Game.Player.Character) && !Function.Call<bool>(Hash.IS_PED_IN_ANY_SUB, Game.Player.Character) && Function.Call<bool>(Hash.IS_PED_SITTING_IN_VEHICLE, Game.Player.Character, Game.Player.Character.CurrentVehicle) && !Function.Call<bool>(Hash.IS_PLAYER_FREE_AIMING, Game.Player.Character) && !Function.Call<bool>(Hash.IS_PLAYER_FREE_AIMING, Game.Player) && Game.Player.Character.CurrentVehicle != null)
                {
                    if (handOnGearbox)
                    {
                        handOnGearbox = false;
                    }
                    else
                    {
                        handOnGearbox = true;
                    }
                }

            }

            //Headlight switch
            if (Game.IsControlJustPressed(0, GTA.Control.VehicleHeadlight) && Game.Player.Character.IsSittingInVehicle() && !Function.Call<bool>(Hash.IS_THIS_MODEL_A_QUADBIKE, VehHash) && !Function.Call<bool>(Hash.IS_THIS_MODEL_A_BICYCLE, VehHash) && !Function.Call<bool>(Hash.IS_PED_ON_ANY_BIKE, Game.Player.Character) && !Function.Call<bool>(Hash.IS_PED_IN_ANY_SUB, Game.Player.Character) && Game.Player.Character.CurrentVehicle.EngineRunning && !Function.Call<bool>(Hash.IS_PLAYER_FREE_AIMING, Game.Player.Character) && !Function.Call<bool>(Hash.IS_PLAYER_FREE_AIMING, Game.Player) && Game.Player.Character.CurrentVehicle != null)
            {
                // Adds a clip and indicator.wav to the game's headlight control. The control is
                // not disabled, so the game still handles the press; this block also needs the
                // engine running.
                Function.Call(Hash.REQUEST_ANIM_DICT, "weapons@pistol@");
                while (!Function.Call<bool>(Hash.HAS_ANIM_DICT_LOADED, "weapons@pistol@")) Wait(10);
                Game.Player.Character.Task.ClearAll();
                Function.Call(Hash.TASK_PLAY_ANIM, Game.Player.Character, "weapons@pistol@", "walk", 33.1f, -2.1f, -1, 48, 0, 0, 0, 0);
                // Clears the clip after 300 ms, then plays the click.
                Wait(300);
                Game.Player.Character.Task.ClearAll();
                if (System.IO.File.Exists(@".\Scripts\EDE\indicator.wav"))
                {
                    waveReader = new WaveFileReader(@".\Scripts\EDE\indicator.wav");
                    waveChannel = new WaveChannel32(waveReader) { PadWithZeroes = false };
                    volumeDown = config.GetValue<float>("Settings", "Global Volume Down", 30f);
                    soundOut = new DirectSoundOut();
                    soundOut.Init(waveChannel);
                    waveChannel.Volume = volumeDown / 100;
                    soundOut.PlaybackStopped += ReleaseWhenStopped(waveChannel);
                    soundOut.Play();
                }
                else { UI.ShowSubtitle("indicator.wav is not found!"); }
            }

            // Menus are processed only inside a vehicle. On foot, a menu left visible is neither
            // drawn nor handles input.
            if (modMenuPool != null && Game.Player.Character.IsInVehicle())
            {
                modMenuPool.ProcessMenus();
            }

            // Fills the model-hash cache on the first tick the player is seated. This runs after
            // the input blocks above, so during that first tick they still see the previous
            // vehicle's hash.
            if (Game.Player.Character.IsSittingInVehicle() && !vehHashKnown)
            {
                VehHash = Function.Call<uint>(Hash.GET_ENTITY_MODEL, Game.Player.Character.CurrentVehicle);
                vehHashKnown = true;
            }

            // On leaving the vehicle, resets the belt, both hand poses, the lever flag and the
            // hash cache, so the next vehicle starts unbelted and gets its own hash.
            if (!Game.Player.Character.IsInVehicle() || Game.Player.Character.CurrentVehicle == null)
            {
                seatbelt = false;
                handIdle = false;
                handOnGearbox = false;
                handOnHandbrake = false;
                vehHashKnown = false;
            }

            //Crash effects
            if (config.GetValue<bool>("Settings", "COLLISION_SYSTEM", true) && Game.Player.Character.CurrentVehicle != null)
            {
                // Cooldown. collisionTimer rises by one per tick while collision stays true. After
                // a crash sets it to 1, further crash effects are blocked for 99 ticks; at 100,
                // collision goes false and the next crash can fire. It counts only while the
                // player has a vehicle and starts at 1, so the same block applies when the script
                // first runs.
                if (collisionTimer >= 100)
                {
                    collisionTimer = 100;
                    collision = false;
                }
                if (collisionTimer < 100)
                {
                    collision = true;
                    collisionTimer++;
                }
                // A car crash needs both a collision and damage from a vehicle, outside cutscenes
                // and off cooldown. Motorbikes, quads and bicycles go to the branch further down.
                if (Game.Player.Character.IsSittingInVehicle() && !Function.Call<bool>(Hash.IS_PED_ON_ANY_BIKE, Game.Player.Character) && !Function.Call<bool>(Hash.IS_THIS_MODEL_A_QUADBIKE, VehHash) && !Function.Call<bool>(Hash.IS_THIS_MODEL_A_BICYCLE, VehHash) && Function.Call<bool>(Hash.HAS_ENTITY_COLLIDED_WITH_ANYTHING, Game.Player.Character.CurrentVehicle) && Function.Call<bool>(Hash.HAS_ENTITY_BEEN_DAMAGED_BY_ANY_VEHICLE, Game.Player.Character.CurrentVehicle) && !Function.Call<bool>(Hash.IS_CUTSCENE_ACTIVE) && !collision && Game.Player.Character.CurrentVehicle != null)
                {
                    // Unbelted: above 10 and below 20 speed units the driver takes 1 damage and
                    // can fly through the windscreen; above 50 they take 90 damage. At exactly 10
                    // or below, or from 20 to 50, nothing happens and the cooldown is not
                    // restarted.
                    if (!seatbelt)
                    {
                        if (Game.Player.Character.CurrentVehicle.Speed > 10f && Game.Player.Character.CurrentVehicle.Speed < 20f)
                        {
                            if (Game.Player.Character.IsAlive)
                            {
                                // Speech is given only to a living player; the damage below
                                // applies either way.
                                Speech();
                            }
                            if (config.GetValue<bool>("Settings", "SHAKE_CAMERA_CRASH_EFFECT", true))
                            {
                                // Camera shake of 0.2 for the light unbelted crash, compared with
                                // 0.1 when belted and 1.0 for heavy crashes.
                                Function.Call(Hash.SHAKE_GAMEPLAY_CAM, "SMALL_EXPLOSION_SHAKE", 0.2f);
                            }
                            if (config.GetValue<bool>("Settings", "SHUNT_CRASH_ANIMATION", true) && Game.Player.Character.IsAlive)
                            {
                                Function.Call(Hash.REQUEST_ANIM_DICT, "veh@low@front_ds@base");
                                while (!Function.Call<bool>(Hash.HAS_ANIM_DICT_LOADED, "veh@low@front_ds@base")) Wait(10);
                                // The shunt clip plays for 700 ms and is then stopped; its
                                // dictionary load and the wait hold up the rest of this tick.
                                Function.Call(Hash.TASK_PLAY_ANIM, Game.Player.Character, "veh@low@front_ds@base", "shunt_from_front", 3.1f, -12.1f, -1, 48, 0, 0, 0, 0);
                                Wait(700);
                                Function.Call(Hash.STOP_ENTITY_ANIM, Game.Player.Character, "shunt_from_front", "veh@low@front_ds@base", 3);
                            }
                            Function.Call(Hash.APPLY_DAMAGE_TO_PED, Game.Player.Character, 1, false);
                            // Only this light unbelted case turns windscreen ejection on. The
                            // light belted case turns it off, and neither heavy case changes it.
                            Game.Player.Character.CanFlyThroughWindscreen = true;
                            // Restarting the timer blocks further crash effects for the next 99
                            // ticks.
                            collisionTimer = 1;
                        }
                        if (Game.Player.Character.CurrentVehicle.Speed > 50f)
                        {
                            if (config.GetValue<bool>("Settings", "SHAKE_CAMERA_CRASH_EFFECT", true))
                            {
                                Function.Call(Hash.SHAKE_GAMEPLAY_CAM, "SMALL_EXPLOSION_SHAKE", 1f);
                            }
                            // In the heavy case, damage is applied before the speech and clip, so
                            // the IsAlive checks that follow see its result.
                            Function.Call(Hash.APPLY_DAMAGE_TO_PED, Game.Player.Character, 90, false);
                            if (Game.Player.Character.IsAlive)
                            {
                                Speech();
                            }
                            if (config.GetValue<bool>("Settings", "SHUNT_CRASH_ANIMATION", true) && Game.Player.Character.IsAlive)
                            {
                                Function.Call(Hash.REQUEST_ANIM_DICT, "veh@low@front_ds@base");
                                while (!Function.Call<bool>(Hash.HAS_ANIM_DICT_LOADED, "veh@low@front_ds@base")) Wait(10);
                                Function.Call(Hash.TASK_PLAY_ANIM, Game.Player.Character, "veh@low@front_ds@base", "shunt_from_front", 3.1f, -12.1f, -1, 48, 0, 0, 0, 0);
                                Wait(700);
                                Function.Call(Hash.STOP_ENTITY_ANIM, Game.Player.Character, "shunt_from_front", "veh@low@front_ds@base", 3);
                            }
                            collisionTimer = 1;
                        }
                    }
                    else if (seatbelt)
                    {
                        // Belted: same speed bands, with a shake of 0.1 instead of 0.2 in the
                        // light band and windscreen ejection turned off. The heavy band still
                        // applies 90 damage.
                        if (Game.Player.Character.CurrentVehicle.Speed > 10f && Game.Player.Character.CurrentVehicle.Speed < 20f)
                        {
                            if (Game.Player.Character.IsAlive)
                            {
                                Speech();
                            }
                            if (config.GetValue<bool>("Settings", "SHAKE_CAMERA_CRASH_EFFECT", true))
                            {
                                Function.Call(Hash.SHAKE_GAMEPLAY_CAM, "SMALL_EXPLOSION_SHAKE", 0.1f);
                            }
                            Function.Call(Hash.APPLY_DAMAGE_TO_PED, Game.Player.Character, 1, false);
                            Game.Player.Character.CanFlyThroughWindscreen = false;
                            // Set before the clip here, not after it as in the unbelted branch;
                            // the cooldown result is the same.
                            collisionTimer = 1;
                            if (config.GetValue<bool>("Settings", "SHUNT_CRASH_ANIMATION", true) && Game.Player.Character.IsAlive)
                            {
                                Function.Call(Hash.REQUEST_ANIM_DICT, "veh@low@front_ds@base");
                                while (!Function.Call<bool>(Hash.HAS_ANIM_DICT_LOADED, "veh@low@front_ds@base")) Wait(10);
                                Function.Call(Hash.TASK_PLAY_ANIM, Game.Player.Character, "veh@low@front_ds@base", "shunt_from_front", 3.1f, -12.1f, -1, 48, 0, 0, 0, 0);
                                Wait(700);
                                Function.Call(Hash.STOP_ENTITY_ANIM, Game.Player.Character, "shunt_from_front", "veh@low@front_ds@base", 3);
                            }
                        }
                        else if (Game.Player.Character.CurrentVehicle.Speed > 50f)
                        {
                            if (config.GetValue<bool>("Settings", "SHAKE_CAMERA_CRASH_EFFECT", true))
                            {
                                Function.Call(Hash.SHAKE_GAMEPLAY_CAM, "SMALL_EXPLOSION_SHAKE", 1f);
                            }
                            // The belt does not reduce heavy-crash damage: it is 90, as when
                            // unbelted.
                            Function.Call(Hash.APPLY_DAMAGE_TO_PED, Game.Player.Character, 90, false);
                            if (Game.Player.Character.IsAlive)
                            {
                                Speech();
                            }
                            if (config.GetValue<bool>("Settings", "SHUNT_CRASH_ANIMATION", true) && Game.Player.Character.IsAlive)
                            {
                                Function.Call(Hash.REQUEST_ANIM_DICT, "veh@low@front_ds@base");
                                while (!Function.Call<bool>(Hash.HAS_ANIM_DICT_LOADED, "veh@low@front_ds@base")) Wait(10);
                                Function.Call(Hash.TASK_PLAY_ANIM, Game.Player.Character, "veh@low@front_ds@base", "shunt_from_front", 3.1f, -12.1f, -1, 48, 0, 0, 0, 0);
                                Wait(700);
                                Function.Call(Hash.STOP_ENTITY_ANIM, Game.Player.Character, "shunt_from_front", "veh@low@front_ds@base", 3);
                            }
                            collisionTimer = 1;
                        }
                    }
                }
                else if (Function.Call<bool>(Hash.IS_PED_ON_ANY_BIKE, Game.Player.Character) || Function.Call<bool>(Hash.IS_THIS_MODEL_A_QUADBIKE, VehHash) || Function.Call<bool>(Hash.IS_THIS_MODEL_A_BICYCLE, VehHash))
                {
                    UI.Notify("OnTheBikeChecked");
                    if (Function.Call<bool>(Hash.HAS_ENTITY_COLLIDED_WITH_ANYTHING, Game.Player.Character.CurrentVehicle) && !Function.Call<bool>(Hash.IS_CUTSCENE_ACTIVE) && !collision && Game.Player.Character.CurrentVehicle != null)
                    {
                        UI.ShowSubtitle("CollisionChecked");
                        // Bike crashes need only a collision, not vehicle damage. With or without
                        // a helmet the outcome is the same: above 3 and below 40 the rider takes 1
                        // damage and is knocked off, and above 40 takes 100 damage and is knocked
                        // off. At exactly 40, nothing happens.
                        if (!Function.Call<bool>(Hash.IS_PED_WEARING_HELMET, Game.Player.Character))
                        {
                            if (Game.Player.Character.CurrentVehicle.Speed > 3f && Game.Player.Character.CurrentVehicle.Speed < 40f)
                            {
                                if (Game.Player.Character.IsAlive)
                                {
                                    Speech();
                                }
                                if (config.GetValue<bool>("Settings", "SHAKE_CAMERA_CRASH_EFFECT", true))
                                {
                                    Function.Call(Hash.SHAKE_GAMEPLAY_CAM, "HAND_SHAKE", 1f);
                                }
                                Function.Call(Hash.APPLY_DAMAGE_TO_PED, Game.Player.Character, 1, false);
                                // Knocking the rider off follows the damage in both speed bands.
                                Function.Call(Hash.KNOCK_PED_OFF_VEHICLE, Game.Player.Character);
                                collisionTimer = 1;
                            }
                            else if (Game.Player.Character.CurrentVehicle.Speed > 40f)
                            {
                                if (Game.Player.Character.IsAlive)
                                {
                                    Speech();
                                }
                                if (config.GetValue<bool>("Settings", "SHAKE_CAMERA_CRASH_EFFECT", true))
                                {
                                    Function.Call(Hash.SHAKE_GAMEPLAY_CAM, "SMALL_EXPLOSION_SHAKE", 1f);
                                }
                                Function.Call(Hash.APPLY_DAMAGE_TO_PED, Game.Player.Character, 100, false);
                                Function.Call(Hash.KNOCK_PED_OFF_VEHICLE, Game.Player.Character);
                                collisionTimer = 1;
                            }
                        }
                        else if (Function.Call<bool>(Hash.IS_PED_WEARING_HELMET, Game.Player.Character))
                        {
                            // The helmet branch repeats the no-helmet values exactly.
                            if (Game.Player.Character.CurrentVehicle.Speed > 3f && Game.Player.Character.CurrentVehicle.Speed < 40f && Game.Player.Character.CurrentVehicle != null)
                            {
                                if (Game.Player.Character.IsAlive)
                                {
                                    Speech();
                                }
                                if (config.GetValue<bool>("Settings", "SHAKE_CAMERA_CRASH_EFFECT", true))
                                {
                                    Function.Call(Hash.SHAKE_GAMEPLAY_CAM, "HAND_SHAKE", 1f);
                                }
                                Function.Call(Hash.APPLY_DAMAGE_TO_PED, Game.Player.Character, 1, false);
                                Function.Call(Hash.KNOCK_PED_OFF_VEHICLE, Game.Player.Character);
                                collisionTimer = 1;
                            }
                            else if (Game.Player.Character.CurrentVehicle.Speed > 40f && Game.Player.Character.CurrentVehicle != null)
                            {
                                if (Game.Player.Character.IsAlive)
                                {
                                    Speech();
                                }
                                if (config.GetValue<bool>("Settings", "SHAKE_CAMERA_CRASH_EFFECT", true))
                                {
                                    Function.Call(Hash.SHAKE_GAMEPLAY_CAM, "SMALL_EXPLOSION_SHAKE", 1f);
                                }
                                Function.Call(Hash.APPLY_DAMAGE_TO_PED, Game.Player.Character, 100, false);
                                Function.Call(Hash.KNOCK_PED_OFF_VEHICLE, Game.Player.Character);
                                collisionTimer = 1;
                            }
                        }
                    }
                }
            }

            //Automatic shifting for listed vehicles
            if (config.GetValue<bool>("Settings", "IM_USING_MANUAL_TRANSMISSION_MOD_BY_KORVEL", true) && Function.Call<bool>(Hash.IS_PED_SITTING_IN_ANY_VEHICLE, Game.Player.Character) && !Function.Call<bool>(Hash.IS_PED_IN_ANY_BOAT, Game.Player.Character) && !Function.Call<bool>(Hash.IS_PED_IN_ANY_HELI, Game.Player.Character) && !Function.Call<bool>(Hash.IS_PED_IN_ANY_PLANE, Game.Player.Character) && !Function.Call<bool>(Hash.IS_THIS_MODEL_A_QUADBIKE, VehHash) && !Function.Call<bool>(Hash.IS_THIS_MODEL_A_BICYCLE, VehHash) && !Function.Call<bool>(Hash.IS_PED_ON_ANY_BIKE, Game.Player.Character) && !Function.Call<bool>(Hash.IS_PED_IN_ANY_SUB, Game.Player.Character) && Game.Player.Character.CurrentVehicle.EngineRunning && Game.Player.Character.CurrentVehicle != null)
            {
                // Shift-mode list. On each tick with the engine running in an ordinary car, this
                // block sets the vehicle's shift-mode decorator.
                string VehName = Function.Call<string>(Hash.GET_DISPLAY_NAME_FROM_VEHICLE_MODEL, VehHash);
                if (System.IO.File.Exists(@".\Scripts\EDE\VehicleList.xml"))
                {
                    // Sets mt_set_shiftmode to 2 on every tick first, so a vehicle drops back to
                    // mode 2 as soon as its model is removed from the list.
                    Function.Call(Hash.DECOR_SET_INT, Game.Player.Character.CurrentVehicle, "mt_set_shiftmode", 2);
                    // VehicleList.xml is read from disk on every tick while this block runs.
                    // Entries are looked up by display name and then confirmed by hash against the
                    // current vehicle, so a listed name with another hash does not raise the mode.
                    uint[] result = XDocument.Load(@".\Scripts\EDE\VehicleList.xml").Descendants(VehName).Select(n => (uint)n).ToArray();
                    for (int j = 0; j < result.Length; j++)
                    {
                        if (Function.Call<bool>(Hash.IS_VEHICLE_MODEL, Game.Player.Character.CurrentVehicle, result[j]))
                        {
                            if (Function.Call<bool>(Hash.IS_PED_SITTING_IN_ANY_VEHICLE, Game.Player.Character) && !Function.Call<bool>(Hash.IS_THIS_MODEL_A_QUADBIKE, VehHash) && !Function.Call<bool>(Hash.IS_THIS_MODEL_A_BICYCLE, VehHash) && !Function.Call<bool>(Hash.IS_PED_ON_ANY_BIKE, Game.Player.Character))
                            {
                                // Raised to 3 for a listed model; the gear-animation block below
                                // reads the mode back through mt_get_shiftmode.
                                Function.Call(Hash.DECOR_SET_INT, Game.Player.Character.CurrentVehicle, "mt_set_shiftmode", 3);
                            }
                        }
                    }
                }
                else { UI.ShowSubtitle("VehicleList.xml not found!"); }
            }

            // Gear animations when the transmission setting is on. The mode is read back from the
            // mt_get_shiftmode decorator and decides how GearShift and Neutral are triggered.
            if (config.GetValue<bool>("SETTINGS", "IM_USING_MANUAL_TRANSMISSION_MOD_BY_KORVEL", true))
            {
                if (config.GetValue<bool>("SETTINGS", "GearShiftAnimation", true) && Function.Call<bool>(Hash.IS_PED_SITTING_IN_VEHICLE, Game.Player.Character, Game.Player.Character.CurrentVehicle) && Game.Player.Character.CurrentVehicle != null)
                {
                    // For any mode other than 3, gear and neutral animations fire on changes of
                    // the gear or of the mt_neutral decorator.
                    if (Function.Call<int>(Hash.DECOR_GET_INT, Game.Player.Character.CurrentVehicle, "mt_get_shiftmode") != 3)
                    {
                        if (Function.Call<bool>(Hash.IS_PED_SITTING_IN_ANY_VEHICLE, Game.Player.Character) && Game.Player.Character.CurrentVehicle != null)
                        {
                            // GearShift checks prevGear again itself; this outer check only avoids
                            // the call when nothing changed.
                            if (prevGear != Game.Player.Character.CurrentVehicle.CurrentGear)
                            {
                                GearShift();
                            }
                            if (Function.Call<int>(Hash.DECOR_GET_INT, Game.Player.Character.CurrentVehicle, "mt_neutral") != neutralStat)
                            {
                                Neutral();
                            }
                        }
                    }
                    else
                    {
                        // In mode 3, GearShift is called only in gears 0 and 1, and its own
                        // prevGear check must also see a change. For example, with prevGear 0,
                        // shifting to 1 animates and sets prevGear to 1; shifts to 2 and 3 are not
                        // animated; a return to 1 is not animated because prevGear is still 1; a
                        // drop into 0 animates.
                        if (Game.Player.Character.CurrentVehicle.CurrentGear == 1 || Game.Player.Character.CurrentVehicle.CurrentGear == 0)
                        {
                            GearShift();
                        }
                        // Neutral is called on every tick in mode 3 and does nothing unless
                        // mt_neutral differs from neutralStat.
                        Neutral();
                    }
                }
            }

            // Without the transmission setting, both are called on every tick. Each compares
            // against its own stored value (prevGear, neutralStat), so clips still play once per
            // change.
            if (!config.GetValue<bool>("SETTINGS", "IM_USING_MANUAL_TRANSMISSION_MOD_BY_KORVEL", true) && Game.Player.Character.CurrentVehicle != null)
            {
                if (config.GetValue<bool>("SETTINGS", "GearShiftAnimation", true))
                {
                    GearShift();
                    Neutral();
                }
            }

            //Indicator ticking
            if (config.GetValue<bool>("SETTINGS", "VehicleLightsControl", true) && config.GetValue<bool>("SETTINGS", "indicator_sounds", true))
            {
                // Repeating indicator sound. While indicatorSignal is set in a car, the counter
                // rises by one per tick; at the rate (default 59) it resets and plays
                // indicator.wav, provided the engine is running.
                float tickRate = config.GetValue<float>("Settings", "Indicator_Ticking_Rate", 59f);
                if (indicatorSignal && Function.Call<bool>(Hash.IS_PED_SITTING_IN_VEHICLE, Game.Player.Character, Game.Player.Character.CurrentVehicle) && !Function.Call<bool>(Hash.IS_PED_ON_ANY_BIKE, Game.Player.Character) && !Function.Call<bool>(Hash.IS_PED_IN_ANY_BOAT, Game.Player.Character) && !Function.Call<bool>(Hash.IS_PED_IN_ANY_HELI, Game.Player.Character) && !Function.Call<bool>(Hash.IS_PED_IN_ANY_PLANE, Game.Player.Character) && Game.Player.Character.CurrentVehicle != null)
                {
                    indicatorTicks++;
                    // The count is compared for equality with the float rate; the default of 59
                    // gives one click every 59 ticks. Switching the indicator off leaves the count
                    // where it is, so the first click after switching on again can come sooner.
                    if (indicatorTicks == tickRate)
                    {
                        indicatorTicks = 0;
                        if (System.IO.File.Exists(@".\Scripts\EDE\indicator.wav"))
                        {
                            // With the engine off the count still resets at the rate but no click
                            // plays.
                            if (Game.Player.Character.CurrentVehicle.EngineRunning)
                            {
                                waveReader = new WaveFileReader(@".\Scripts\EDE\indicator.wav");
                                waveChannel = new WaveChannel32(waveReader) { PadWithZeroes = false };
                                volumeDown = config.GetValue<float>("Settings", "Global Volume Down", 30f);
                                soundOut = new DirectSoundOut();
                                soundOut.Init(waveChannel);
                                waveChannel.Volume = volumeDown / 100;
                                soundOut.PlaybackStopped += ReleaseWhenStopped(waveChannel);
                                soundOut.Play();
                            }
                        }
                        else { UI.ShowSubtitle("indicator.wav is not found!"); }
                    }
                }
            }

            //Seatbelt reminder chime
            if (config.GetValue<bool>("settings", "SeatbeltControl", true) && config.GetValue<bool>("settings", "seatbelt_sounds", false) && !Function.Call<bool>(Hash.IS_PED_ON_ANY_BIKE, Game.Player.Character) && !Function.Call<bool>(Hash.IS_PED_IN_ANY_BOAT, Game.Player.Character) && !Function.Call<bool>(Hash.IS_PED_IN_ANY_HELI, Game.Player.Character) && !Function.Call<bool>(Hash.IS_PED_IN_ANY_PLANE, Game.Player.Character) && !Function.Call<bool>(Hash.IS_THIS_MODEL_A_QUADBIKE, VehHash) && !Function.Call<bool>(Hash.IS_THIS_MODEL_A_BICYCLE, VehHash) && !seatbelt && Game.Player.Character.IsSittingInVehicle() && Game.Player.Character.CurrentVehicle != null)
            {
                // Reminder chime, off by default (seatbelt_sounds false). While unbelted in a car,
                // ticks are counted, and at the rate (default 150) chime.wav plays if the engine
                // is running and the car is moving.
                float chimeRate = config.GetValue<float>("settings", "seatbelt_sound_play_rate", 150f);
                chimeTicks++;
                // When the rate is reached while stopped, the count resets without a chime, so a
                // chime plays only on the first multiple of 150 ticks that falls while the car is
                // moving.
                if (chimeTicks == chimeRate)
                {
                    chimeTicks = 0;
                    if (System.IO.File.Exists(@".\Scripts\EDE\chime.wav"))
                    {
                        if (Game.Player.Character.CurrentVehicle.EngineRunning && !Game.Player.Character.CurrentVehicle.IsStopped)
                        {
                            waveReader = new WaveFileReader(@".\Scripts\EDE\chime.wav");
                            waveChannel = new WaveChannel32(waveReader) { PadWithZeroes = false };
                            volumeDown = config.GetValue<float>("settings", "global volume down", 30f);
                            soundOut = new DirectSoundOut();
                            soundOut.Init(waveChannel);
                            waveChannel.Volume = volumeDown / 100;
                            soundOut.PlaybackStopped += ReleaseWhenStopped(waveChannel);
                            soundOut.Play();
                        }
                    }
                    else { UI.ShowSubtitle("chime.wav is not found!"); }
                }
            }

            // Keeps windowStat true on every tick that window 0 reports not intact, whether it was
            // rolled down by this script or otherwise.
            if (config.GetValue<bool>("SETTINGS", "WindowsControl", true) && !Function.Call<bool>(Hash.IS_VEHICLE_WINDOW_INTACT, Game.Player.Character.CurrentVehicle, 0) && Game.Player.Character.IsSittingInVehicle() && !Function.Call<bool>(Hash.IS_THIS_MODEL_A_QUADBIKE, VehHash) && !Function.Call<bool>(Hash.IS_THIS_MODEL_A_BICYCLE, VehHash) && !Function.Call<bool>(Hash.IS_PED_ON_ANY_BIKE, Game.Player.Character) && Game.Player.Character.CurrentVehicle != null)
            {
                windowStat = true;
            }

            // Arm on window
            if (config.GetValue<bool>("SETTINGS", "RelaxedDrivingStyle", true) && handIdle && !Function.Call<bool>(Hash.IS_PED_RUNNING_MOBILE_PHONE_TASK, Game.Player.Character) && Function.Call<bool>(Hash.IS_PED_SITTING_IN_VEHICLE, Game.Player.Character, Game.Player.Character.CurrentVehicle) && !Function.Call<bool>(Hash.IS_PED_ON_ANY_BIKE, Game.Player.Character) && !Function.Call<bool>(Hash.IS_PED_IN_ANY_SUB, Game.Player.Character) && !Function.Call<bool>(Hash.IS_THIS_MODEL_A_QUADBIKE, VehHash) && !Function.Call<bool>(Hash.IS_THIS_MODEL_A_BICYCLE, VehHash) && Game.Player.Character.CurrentVehicle != null)
            {
                // Keeps the resting clip for the chosen height playing while in a gear above 0. It
                // does not restart the clip while a belt clip or the clip itself is playing. In
                // gear 0 or below the clip is stopped but handIdle stays set, so the clip resumes
                // once a gear above 0 is selected.
                if (highPos)
                {
                    if (Game.Player.Character.CurrentVehicle.CurrentGear > 0 && !Function.Call<bool>(Hash.IS_ENTITY_PLAYING_ANIM, Game.Player.Character, "skydive@parachute@", "chute_off", 3) && !Function.Call<bool>(Hash.IS_ENTITY_PLAYING_ANIM, Game.Player.Character, "move_action@p_m_one@holster", "1h_holster_unarmed", 3) && !Function.Call<bool>(Hash.IS_ENTITY_PLAYING_ANIM, Game.Player.Character, "anim@veh@lowrider@std@ds@arm@base", "steer_lean_left_low_lowdoor", 3))
                    {
                        // Also marks the window as down while the arm rests on it.
                        windowStat = true;
                        Function.Call(Hash.REQUEST_ANIM_DICT, "anim@veh@lowrider@std@ds@arm@base");
                        while (!Function.Call<bool>(Hash.HAS_ANIM_DICT_LOADED, "anim@veh@lowrider@std@ds@arm@base")) Wait(10);
                        Function.Call(Hash.TASK_PLAY_ANIM, Game.Player.Character, "anim@veh@lowrider@std@ds@arm@base", "steer_lean_left_low_lowdoor", 3.1f, -3.1f, -1, 50, 0, 0, 0, 0);
                    }
                    else if (Game.Player.Character.CurrentVehicle.CurrentGear <= 0)
                    {
                        // Only the clip stops; the pose flag is kept.
                        Function.Call(Hash.STOP_ENTITY_ANIM, Game.Player.Character, "steer_lean_left_low_lowdoor", "anim@veh@lowrider@std@ds@arm@base", 3);
                    }
                }

                else
                {
                    // Low variant of the same rule, using sit_low_lowdoor.
                    if (Game.Player.Character.CurrentVehicle.CurrentGear > 0 && !Function.Call<bool>(Hash.IS_ENTITY_PLAYING_ANIM, Game.Player.Character, "anim@veh@lowrider@std@ds@arm@base", "sit_low_lowdoor", 3) && !Function.Call<bool>(Hash.IS_ENTITY_PLAYING_ANIM, Game.Player.Character, "skydive@parachute@", "chute_off", 3) && !Function.Call<bool>(Hash.IS_ENTITY_PLAYING_ANIM, Game.Player.Character, "move_action@p_m_one@holster", "1h_holster_unarmed", 3))
                    {
                        windowStat = true;
                        Function.Call(Hash.REQUEST_ANIM_DICT, "anim@veh@lowrider@std@ds@arm@base");
                        while (!Function.Call<bool>(Hash.HAS_ANIM_DICT_LOADED, "anim@veh@lowrider@std@ds@arm@base")) Wait(10);
                        Function.Call(Hash.TASK_PLAY_ANIM, Game.Player.Character, "anim@veh@lowrider@std@ds@arm@base", "sit_low_lowdoor", 3.1f, -3.1f, -1, 50, 0, 0, 0, 0);
                    }
                    else if (Game.Player.Character.CurrentVehicle.CurrentGear <= 0)
                    {
                        Function.Call(Hash.STOP_ENTITY_ANIM, Game.Player.Character, "sit_low_lowdoor", "anim@veh@lowrider@std@ds@arm@base", 3);
                    }
                }
            }

            else
            {
                // When the pose conditions fail (for example, on leaving the car, using the phone
                // or turning RelaxedDrivingStyle off), handIdle is cleared and both resting clips
                // are stopped. This also runs on every tick handIdle is already false.
                handIdle = false;
                Function.Call(Hash.STOP_ENTITY_ANIM, Game.Player.Character, "sit_low_lowdoor", "anim@veh@lowrider@std@ds@arm@base", 3);
                Function.Call(Hash.STOP_ENTITY_ANIM, Game.Player.Character, "steer_lean_left_low_lowdoor", "anim@veh@lowrider@std@ds@arm@base", 3);
            }



            // Gear shift
            if (config.GetValue<bool>("SETTINGS", "RelaxedDrivingStyle", true) && handOnGearbox && !Function.Call<bool>(Hash.IS_PED_RUNNING_MOBILE_PHONE_TASK, Game.Player.Character) && Function.Call<bool>(Hash.IS_PED_SITTING_IN_VEHICLE, Game.Player.Character, Game.Player.Character.CurrentVehicle) && !Function.Call<bool>(Hash.IS_PED_ON_ANY_BIKE, Game.Player.Character) && !Function.Call<bool>(Hash.IS_PED_IN_ANY_SUB, Game.Player.Character) && !Function.Call<bool>(Hash.IS_THIS_MODEL_A_QUADBIKE, VehHash) && !Function.Call<bool>(Hash.IS_THIS_MODEL_A_BICYCLE, VehHash) && !Function.Call<bool>(Hash.IS_PLAYER_FREE_AIMING, Game.Player.Character) && !Function.Call<bool>(Hash.IS_PLAYER_FREE_AIMING, Game.Player) && Game.Player.Character.CurrentVehicle != null)
            {
                // Hand on gearbox. The outro_0 clip is held while in a gear above 0, and not while
                // the belt, lever or other listed clips are playing; it is stopped in gear 0 or
                // below.
                if (Game.Player.Character.CurrentVehicle.CurrentGear > 0 && !Function.Call<bool>(Hash.IS_ENTITY_PLAYING_ANIM, Game.Player.Character, "oddjobs@basejump@ig_15", "puton_parachute", 3) && !Function.Call<bool>(Hash.IS_ENTITY_PLAYING_ANIM, Game.Player.Character, "weapon@w_sp_jerrycan", "unholster", 3) && !Function.Call<bool>(Hash.IS_ENTITY_PLAYING_ANIM, Game.Player.Character, "skydive@parachute@", "chute_off", 3) && !Function.Call<bool>(Hash.IS_ENTITY_PLAYING_ANIM, Game.Player.Character, "move_action@p_m_one@holster", "1h_holster_unarmed", 3) && !Function.Call<bool>(Hash.IS_ENTITY_PLAYING_ANIM, Game.Player.Character, "veh@driveby@first_person@passenger_right_handed@throw", "outro_0", 3))
                {
                    Function.Call(Hash.REQUEST_ANIM_DICT, "veh@driveby@first_person@passenger_right_handed@throw");
                    while (!Function.Call<bool>(Hash.HAS_ANIM_DICT_LOADED, "veh@driveby@first_person@passenger_right_handed@throw")) Wait(10);
                    // Flag 50, as for the other held poses; it is restarted only when it is not
                    // already playing.
                    Function.Call(Hash.TASK_PLAY_ANIM, Game.Player.Character, "veh@driveby@first_person@passenger_right_handed@throw", "outro_0", 3.1f, -3.1f, -1, 50, 0, 0, 0, 0);
                }
                else if (Game.Player.Character.CurrentVehicle.CurrentGear <= 0)
                {
                    Function.Call(Hash.STOP_ENTITY_ANIM, Game.Player.Character, "outro_0", "veh@driveby@first_person@passenger_right_handed@throw", 3);
                }
            }

            else
            {
                // As with the window pose, this runs on every tick the flag is off, stopping the
                // clip each time.
                handOnGearbox = false;
                Function.Call(Hash.STOP_ENTITY_ANIM, Game.Player.Character, "outro_0", "veh@driveby@first_person@passenger_right_handed@throw", 3);
            }

            //apply handbrake state
            if (!handbrake && Game.Player.Character.IsSittingInVehicle() && !Function.Call<bool>(Hash.IS_PED_IN_ANY_BOAT, Game.Player.Character) && !Function.Call<bool>(Hash.IS_PED_IN_ANY_HELI, Game.Player.Character) && !Function.Call<bool>(Hash.IS_PED_IN_ANY_PLANE, Game.Player.Character) && !Function.Call<bool>(Hash.IS_THIS_MODEL_A_QUADBIKE, VehHash) && !Function.Call<bool>(Hash.IS_THIS_MODEL_A_BICYCLE, VehHash) && !Function.Call<bool>(Hash.IS_PED_ON_ANY_BIKE, Game.Player.Character) && !Function.Call<bool>(Hash.IS_PLAYER_FREE_AIMING, Game.Player.Character) && !Function.Call<bool>(Hash.IS_PLAYER_FREE_AIMING, Game.Player))
            {
                // Last step of the tick: the handbrake flag is copied to the vehicle's
                // HandbrakeOn, so every earlier change takes effect here. With the flag off,
                // handbrakeKeyPressed is also cleared, which the release branch depends on.
                handbrakeKeyPressed = false;
                Game.Player.Character.CurrentVehicle.HandbrakeOn = false;
            }

            else if (handbrake && Game.Player.Character.IsSittingInVehicle() && !Function.Call<bool>(Hash.IS_PED_IN_ANY_BOAT, Game.Player.Character) && !Function.Call<bool>(Hash.IS_PED_IN_ANY_HELI, Game.Player.Character) && !Function.Call<bool>(Hash.IS_PED_IN_ANY_PLANE, Game.Player.Character) && !Function.Call<bool>(Hash.IS_THIS_MODEL_A_QUADBIKE, VehHash) && !Function.Call<bool>(Hash.IS_THIS_MODEL_A_BICYCLE, VehHash) && !Function.Call<bool>(Hash.IS_PED_ON_ANY_BIKE, Game.Player.Character))
            {
                // Reapplied on every tick while the flag is set and the player is seated in an
                // ordinary car.
                Game.Player.Character.CurrentVehicle.HandbrakeOn = true;
            }
        }

        /// <summary>
        /// Toggles the main menu on the MAIN_MENU key from the KEYS section (default O). The check
        /// polls the key state with Game.IsKeyPressed rather than reading the event's key, and the
        /// menu only shows while OnTick processes it in a vehicle.
        /// </summary>
        void OnKeyDown(object sender, KeyEventArgs e)
        {
            if (Game.IsKeyPressed(config.GetValue<Keys>("KEYS", "MAIN_MENU", Keys.O)))
                mainMenu.Visible = !mainMenu.Visible;
        }


    }
}
