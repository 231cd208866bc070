/*
 * Runs the mod through the stub host, with one test for each feature. Each test seats the player
 * in an ADDER (or leaves him on foot), plays frames with chosen controls held, and checks the text
 * lines those frames recorded. Host.Reset puts the entity counter back to 0 and the player is only
 * made when first reached, so the player's ped records as 1, the first seated vehicle as 2, and a
 * null argument as 0. Press holds one control for a frame and adds the second in the next, so the
 * second is just pressed while the first is still held. Tests that change files in Scripts/EDE go
 * through WithFile, which puts the file back afterwards.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using GTA;
using GTA.Native;
using Xunit;
using Keys = System.Windows.Forms.Keys;

namespace EnhancedDrivingExperience.Tests
{
    // One short test for each job that the mod offers.
    public class JobTests : HostTest
    {
        /// <summary>
        /// EDE.ini is read as shipped, with no lines added, and the player is on foot, so the query
        /// names ped 1 and a null vehicle, recorded as 0; the same call is recorded in both frames.
        /// </summary>
        [Fact]
        public void LoadTicksOnFootAndInAVehicle()
        {
            Script = new EnhancedDrivingExperience();
            Assert.Contains("IS_PED_SITTING_IN_VEHICLE 1, 0", Frame());
            Assert.Contains("IS_PED_SITTING_IN_VEHICLE 1, 0", Frame());
            // Seating the player between frames is enough: the next frames record the config flag
            // call on ped 1 without a new script.
            Host.Seat("ADDER");
            Assert.Contains("SET_PED_CONFIG_FLAG 1, 32, true", Frame());
            Assert.Contains("SET_PED_CONFIG_FLAG 1, 32, true", Frame());
        }

        [Fact]
        public void MenuKeyShowsAndHidesTheMenuInAVehicle()
        {
            Drive();
            // The key event is raised before the tick, so the first frame after it already draws
            // the menu, with its first item marked.
            Host.KeyDown(Script, Keys.O);
            List<string> shown = Frame();
            Assert.Contains("UIText.Draw \"EDE MENU\"", shown);
            Assert.Contains("UIText.Draw \"> Add this car in list\"", shown);
            Assert.Contains("UIText.Draw \"  Remove this car from list\"", shown);
            // Once the player is out of the vehicle the title is no longer drawn, and a second O
            // press after he gets back in does not show it either.
            Host.Seat(null);
            Assert.DoesNotContain("UIText.Draw \"EDE MENU\"", Frame());
            Host.Seat("ADDER");
            Host.KeyDown(Script, Keys.O);
            Assert.DoesNotContain("UIText.Draw \"EDE MENU\"", Frame());
        }

        [Fact]
        public void AddThisCarWritesItIntoTheList()
        {
            WithFile("VehicleList.xml", "<VehList />", () =>
            {
                Drive();
                Host.KeyDown(Script, Keys.O);
                // This frame shows the menu; FrontendAccept in the next frame is just pressed,
                // because it was not held here, so it selects the marked first item.
                Frame();
                Assert.Contains("UI.Notify \"Vehicle Added\"", Frame(Control.FrontendAccept));
                // The list gets an element named after the seated model; the test checks the text
                // that the mod writes into it.
                Assert.Equal("3078201489", (string)XDocument.Load(Path.Combine("Scripts", "EDE", "VehicleList.xml")).Root.Element("ADDER"));
            });
        }

        [Fact]
        public void RemoveThisCarTakesItOutOfTheList()
        {
            WithFile("VehicleList.xml", "<VehList><ADDER>3078201489</ADDER><ZENTORNO>1</ZENTORNO></VehList>", () =>
            {
                Drive();
                Host.KeyDown(Script, Keys.O);
                // With two items, FrontendDown moves the selection from 0 to (0 + 1) % 2 = 1, so
                // the following accept picks "Remove this car from list".
                Frame(Control.FrontendDown);
                Frame(Control.FrontendAccept);
                XElement list = XDocument.Load(Path.Combine("Scripts", "EDE", "VehicleList.xml")).Root;
                Assert.Null(list.Element("ADDER"));
                // Only the element of the seated model is removed; the other entry stays in the
                // file.
                Assert.NotNull(list.Element("ZENTORNO"));
            });
        }

        [Fact]
        public void AutomaticShiftingSetsShiftModeTwoForACarNotListed()
        {
            Drive();
            List<string> record = Frame();
            // The vehicle (handle 2) is not in the list, so its shift-mode decor is set to 2 and
            // never to 3 in that frame.
            Assert.Contains("DECOR_SET_INT 2, \"mt_set_shiftmode\", 2", record);
            Assert.DoesNotContain("DECOR_SET_INT 2, \"mt_set_shiftmode\", 3", record);
        }

        [Fact]
        public void EngineTogglesWithFrontBrakeAndAccelerate()
        {
            Vehicle vehicle = Drive();
            // Front brake held from the frame before plus accelerate just pressed is the toggle;
            // the help text line lists the input labels the mod shows for it.
            List<string> record = Press(Control.VehiclePushbikeFrontBrake, Control.VehicleAccelerate);
            Assert.Contains("_ADD_TEXT_COMPONENT_STRING \"~INPUT_VEH_ACCELERATE~,~INPUT_CELLPHONE_DOWN~,~INPUT_CELLPHONE_UP~\"", record);
            Assert.Contains("SET_VEHICLE_ENGINE_ON 2, false, false", record);
            Assert.Contains("Vehicle.IsDriveable = false", record);
            // The stub's SET_VEHICLE_ENGINE_ON writes its second argument into EngineRunning, so
            // the property shows what the recorded call did.
            Assert.False(vehicle.EngineRunning);
            record = Press(Control.VehiclePushbikeFrontBrake, Control.VehicleAccelerate);
            Assert.Contains("SET_VEHICLE_ENGINE_ON 2, true, false", record);
            Assert.Contains("Vehicle.IsDriveable = true", record);
            // The missing-sound subtitle is absent because engine.wav is in the output folder.
            Assert.DoesNotContain("UI.ShowSubtitle \"engine.wav is not found!\"", record);
            Frame(Control.VehicleExit);
            // Pressing exit makes the following frame record the vehicle as not driveable.
            Assert.Contains("Vehicle.IsDriveable = false", Frame());
        }

        [Fact]
        public void WindowsRollDownAndUp()
        {
            Drive();
            List<string> record = Press(Control.VehiclePushbikeFrontBrake, Control.CellphoneDown);
            Assert.Contains("ROLL_DOWN_WINDOW 2, 0", record);
            // Only window 0 is rolled down; window 1 is not touched.
            Assert.DoesNotContain("ROLL_DOWN_WINDOW 2, 1", record);
            Assert.DoesNotContain("UI.ShowSubtitle \"window.wav is not found!\"", record);
            Assert.Contains("ROLL_UP_WINDOW 2, 0", Press(Control.VehiclePushbikeFrontBrake, Control.CellphoneUp));
            // The stub keeps the set of rolled-down windows, so after window 0 is back up, another
            // CellphoneUp press records no roll-up of it.
            Assert.DoesNotContain("ROLL_UP_WINDOW 2, 0", Press(Control.VehiclePushbikeFrontBrake, Control.CellphoneUp));
        }

        [Fact]
        public void SeatbeltBucklesAndUnbuckles()
        {
            Drive();
            List<string> record = Frame();
            Assert.Contains("SET_PED_CONFIG_FLAG 1, 32, true", record);
            Assert.Contains("SET_PED_CAN_BE_DRAGGED_OUT 1, true", record);
            // The path is .\Scripts\EDE\chime.png once the C# escapes are read; Point and Size are
            // not IFormattable, so Host.Format writes them with their own ToString, giving
            // {X=190,Y=640} and {Width=50, Height=50}.
            Assert.Contains("UI.DrawTexture \".\\Scripts\\EDE\\chime.png\", 0, 1, 1500, {X=190,Y=640}, {Width=50, Height=50}", record);
            // Context held, then VehicleDuck pressed, buckles the belt: a notification, the
            // parachute animation and no subtitle about a missing sound.
            record = Press(Control.Context, Control.VehicleDuck);
            Assert.Contains("UI.Notify \"seatbeltOn\"", record);
            Assert.True(Has(record, "TASK_PLAY_ANIM 1, \"skydive@parachute@\", \"chute_off\""));
            Assert.DoesNotContain(record, line => line.StartsWith("UI.ShowSubtitle"));
            record = Frame();
            // In the frame after buckling, both flags flip to false and the chime texture is no
            // longer drawn.
            Assert.Contains("SET_PED_CONFIG_FLAG 1, 32, false", record);
            Assert.Contains("SET_PED_CAN_BE_DRAGGED_OUT 1, false", record);
            Assert.False(Has(record, "UI.DrawTexture"));
            // Pressing exit with the belt on notifies that it is off, and the next frame sets flag
            // 32 back to true.
            Assert.Contains("UI.Notify \"seatbeltFalse\"", Frame(Control.VehicleExit));
            Assert.Contains("SET_PED_CONFIG_FLAG 1, 32, true", Frame());
        }

        [Fact]
        public void SeatbeltChimePlaysEveryRateFramesWhileUnbuckledAndMoving()
        {
            // The appended lines come after the shipped ones, and ScriptSettings.Load keeps the
            // last value written for a key, so these override any same keys in EDE.ini; a speed of
            // 5 makes the car count as moving.
            Drive("[Settings]", "seatbelt_sounds = true", "seatbelt_sound_play_rate = 3").Speed = 5;
            Assert.DoesNotContain("UI.ShowSubtitle \"chime.wav is not found!\"", FramesUntil(3));
            WithFile("chime.wav", null, () =>
            {
                // FramesUntil returns only the last frame's record, so frames 5 and 6 are checked:
                // without chime.wav, frame 5 shows no subtitle and frame 6 does, which fits a
                // chime every third frame.
                Assert.DoesNotContain("UI.ShowSubtitle \"chime.wav is not found!\"", FramesUntil(5));
                Assert.Contains("UI.ShowSubtitle \"chime.wav is not found!\"", FramesUntil(6));
            });
        }

        [Fact]
        public void IndicatorsAndHazardLightsToggle()
        {
            Drive();
            // Context held plus a cellphone direction pressed drives the indicators: left turns
            // indicator 1 on, and a second press turns it off again.
            List<string> record = Press(Control.Context, Control.CellphoneLeft);
            Assert.Contains("SET_VEHICLE_INDICATOR_LIGHTS 2, 1, true", record);
            Assert.DoesNotContain("UI.ShowSubtitle \"seatbeltBUK.wav is not found!\"", record);
            Assert.DoesNotContain("IS_PED_RUNNING_MOBILE_PHONE_TASK", record);
            Assert.Contains("SET_VEHICLE_INDICATOR_LIGHTS 2, 1, false", Press(Control.Context, Control.CellphoneLeft));
            record = Press(Control.Context, Control.CellphoneRight);
            Assert.Contains("SET_VEHICLE_INDICATOR_LIGHTS 2, 0, true", record);
            // CellphoneRight turns indicator 0 on and indicator 1 off in the same frame, and
            // CellphoneUp turns both on.
            Assert.Contains("SET_VEHICLE_INDICATOR_LIGHTS 2, 1, false", record);
            record = Press(Control.Context, Control.CellphoneUp);
            Assert.Contains("SET_VEHICLE_INDICATOR_LIGHTS 2, 0, true", record);
            Assert.Contains("SET_VEHICLE_INDICATOR_LIGHTS 2, 1, true", record);
        }

        [Fact]
        public void HeadlightSwitchPlaysTheHandAnimation()
        {
            Drive();
            // Holding the headlight control for one frame is enough to start the hand animation.
            List<string> record = Frame(Control.VehicleHeadlight);
            Assert.True(Has(record, "TASK_PLAY_ANIM 1, \"weapons@pistol@\", \"walk\""));
            Assert.DoesNotContain("UI.ShowSubtitle \"indicator.wav is not found!\"", record);
        }

        [Fact]
        public void SleepAdvancesTheClockDuringAPlayerSwitch()
        {
            Drive();
            // Answers stay set until Host.Reset, so every GET_CLOCK_HOURS call in later frames
            // gives 20; with that, the clock is advanced to 24:00:00.
            Host.Answer(Hash.GET_CLOCK_HOURS, 20);
            List<string> record = Press(Control.CellphoneDown, Control.CellphoneUp);
            Assert.Contains("SET_PED_HELMET 1, false", record);
            Assert.True(Has(record, "TASK_PLAY_ANIM 1, \"switch@michael@sleep_in_car\", \"base_premier_michael\""));
            Assert.Contains("ADVANCE_CLOCK_TIME_TO 24, 0, 0", record);
            Assert.Contains("SET_ENTITY_HEALTH 1, 200", record);
            Assert.Contains("SET_RANDOM_WEATHER_TYPE", record);
            Assert.Contains("_SET_SAVE_MENU_ACTIVE true", record);
            Assert.Contains("SET_TIMECYCLE_MODIFIER \"FRANKLIN_BIG_01\"", record);
            Assert.Contains("_PLAY_AMBIENT_SPEECH_WITH_VOICE 1, \"ACTIVITY_LEAVING\", \"MICHAEL_NORMAL\", \"SPEECH_PARAMS_FORCE\", 0", record);
        }

        [Fact]
        public void HandbrakeTogglesTheParkingBrakeAndTheLeverAlonePlaysItsAnimation()
        {
            Drive();
            // CellphoneLeft held with handbrake pressed sets the parking brake; the stub's
            // SET_VEHICLE_HANDBRAKE writes the field without a record line, so the property setter
            // records HandbrakeOn on its own.
            List<string> record = Press(Control.CellphoneLeft, Control.VehicleHandbrake);
            Assert.Contains("SET_VEHICLE_HANDBRAKE 2, true", record);
            Assert.Contains("Vehicle.HandbrakeOn = true", record);
            Assert.Contains("Vehicle.HandbrakeOn = true", Frame(Control.CellphoneLeft, Control.VehicleHandbrake));
            Frame(Control.CellphoneLeft);
            // The handbrake pressed alone, after CellphoneLeft is let go, plays the lever
            // animation and sends no handbrake native.
            record = Frame(Control.VehicleHandbrake);
            Assert.True(Has(record, "TASK_PLAY_ANIM 1, \"weapon@w_sp_jerrycan\", \"unholster\", 3.1, -3.1"));
            Assert.DoesNotContain(record, line => line.StartsWith("SET_VEHICLE_HANDBRAKE"));
            record = Frame();
            Assert.DoesNotContain("UI.ShowSubtitle \"bikeGear.wav is not found!\"", record);
            // With nothing held the next frame releases the parking brake.
            Assert.Contains("Vehicle.HandbrakeOn = false", record);
        }

        [Fact]
        public void RelaxedDrivingPutsTheArmOnTheWindowInGear()
        {
            Vehicle vehicle = Drive();
            // This first press rolls window 0 down, as in the windows test, before the arm pose is
            // asked for.
            Press(Control.VehiclePushbikeFrontBrake, Control.CellphoneDown);
            vehicle.CurrentGear = 1;
            Assert.True(Has(Press(Control.CellphoneRight, Control.CellphoneUp), "TASK_PLAY_ANIM 1, \"anim@veh@lowrider@std@ds@arm@base\", \"steer_lean_left_low_lowdoor\""));
            // In gear, the arm animation is played again in the following frame with nothing held.
            Assert.True(Has(Frame(), "TASK_PLAY_ANIM 1, \"anim@veh@lowrider@std@ds@arm@base\", \"steer_lean_left_low_lowdoor\""));
            vehicle.CurrentGear = 0;
            List<string> record = Frame();
            Assert.False(Has(record, "TASK_PLAY_ANIM 1, \"anim@veh@lowrider@std@ds@arm@base\""));
            Assert.Contains("STOP_ENTITY_ANIM 1, \"steer_lean_left_low_lowdoor\", \"anim@veh@lowrider@std@ds@arm@base\", 3", record);
            // Dropping to gear 0 stops only the arm clip (blend 3); the seat clip is not stopped.
            Assert.False(Has(record, "STOP_ENTITY_ANIM 1, \"sit_low_lowdoor\""));
        }

        [Fact]
        public void GearChangePlaysTheShiftAnimation()
        {
            Vehicle vehicle = Drive();
            // CurrentGear starts at 0, so a frame with no change plays no shift animation.
            Assert.False(Has(Frame(), "TASK_PLAY_ANIM 1, \"cellphone@in_car@low@ds\", \"cellphone_text_out\""));
            vehicle.CurrentGear = 1;
            List<string> record = Frame();
            Assert.True(Has(record, "TASK_PLAY_ANIM 1, \"cellphone@in_car@low@ds\", \"cellphone_text_out\""));
            Assert.DoesNotContain("UI.ShowSubtitle \"gear.wav is not found!\"", record);
            // The shift animation plays only in the frame where the gear changes from 0 to 1, not
            // in the one after.
            Assert.False(Has(Frame(), "TASK_PLAY_ANIM 1, \"cellphone@in_car@low@ds\", \"cellphone_text_out\""));
        }

        [Fact]
        public void ShuffleExitLeavesThroughThePassengerDoor()
        {
            Drive();
            // Sub-ascend held, then exit pressed, makes ped 1 leave vehicle 2 with the flag value
            // shown.
            Assert.Contains("TASK_LEAVE_VEHICLE 1, 2, 262144", Press(Control.VehicleSubAscend, Control.VehicleExit));
        }

        [Fact]
        public void CrashAtModerateSpeedAfterOneHundredFrames()
        {
            Drive().Speed = 15;
            Host.Answer(Hash.HAS_ENTITY_COLLIDED_WITH_ANYTHING, true);
            Host.Answer(Hash.HAS_ENTITY_BEEN_DAMAGED_BY_ANY_VEHICLE, true);
            // The loop runs frames 1 to 99, so the frame counter stands at 99 and FramesUntil(100)
            // plays exactly one more frame.
            for (int frame = 1; frame < 100; frame++)
            {
                Assert.DoesNotContain("APPLY_DAMAGE_TO_PED 1, 1, false", Frame());
            }
            List<string> record = FramesUntil(100);
            Assert.Contains("_PLAY_AMBIENT_SPEECH_WITH_VOICE 1, \"CRASH_GENERIC_INTERRUPT\", \"MICHAEL_ANGRY\", \"SPEECH_PARAMS_FORCE\", 0", record);
            Assert.Contains("SHAKE_GAMEPLAY_CAM \"SMALL_EXPLOSION_SHAKE\", 0.2", record);
            Assert.True(Has(record, "TASK_PLAY_ANIM 1, \"veh@low@front_ds@base\", \"shunt_from_front\""));
            Assert.Contains("APPLY_DAMAGE_TO_PED 1, 1, false", record);
            Assert.Contains("Ped.CanFlyThroughWindscreen = true", record);
            // The collision answers are still true, yet frame 101 records no damage again: the
            // crash effects happen once.
            Assert.DoesNotContain("APPLY_DAMAGE_TO_PED 1, 1, false", Frame());
        }
    }
}
