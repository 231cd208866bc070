/*
 * Checks the script's rules, branches and error paths by driving it through the HostTest base.
 * Each test puts the player in a vehicle with Drive, sometimes after passing ini lines. It then
 * sets host answers, vehicle state or files under Scripts/EDE with WithFile, where null means the
 * file is absent. Finally it steps frames with control presses and checks the returned list of
 * recorded calls. Has is used where only the start of a call line is known.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading;
using GTA;
using GTA.Native;
using Xunit;
using Keys = System.Windows.Forms.Keys;

namespace EnhancedDrivingExperience.Tests
{
    // The rules, branches and error paths that the jobs rest on.
    public class RuleTests : HostTest
    {
        /// <summary>
        /// A vehicle list with one entry, which the car given by Drive matches, so the script
        /// treats that car as listed.
        /// </summary>
        const string Listed = "<VehList><ADDER>3078201489</ADDER></VehList>";

        [Fact]
        public void AddingACarAlreadyInTheListOnlySaysSo()
        {
            WithFile("VehicleList.xml", Listed, () =>
            {
                Drive();
                // O opens the menu by default; the next Frame draws it, and FrontendAccept then
                // picks the add entry.
                Host.KeyDown(Script, Keys.O);
                Frame();
                List<string> record = Frame(Control.FrontendAccept);
                Assert.Contains("UI.Notify \"Vehicle already exists in the list\"", record);
                Assert.DoesNotContain("UI.Notify \"Vehicle Added\"", record);
                // Comparing the whole file text proves the duplicate add wrote nothing back.
                Assert.Equal(Listed, File.ReadAllText(Path.Combine("Scripts", "EDE", "VehicleList.xml")));
            });
        }

        [Fact]
        public void AListedCarGetsShiftModeThree()
        {
            WithFile("VehicleList.xml", Listed, () =>
            {
                Drive();
                // The listed car gets shift mode 3 on the first frame after entering it.
                Assert.Contains("DECOR_SET_INT 2, \"mt_set_shiftmode\", 3", Frame());
            });
        }

        [Fact]
        public void WithoutTheVehicleListAutomaticShiftingOnlySaysSo()
        {
            WithFile("VehicleList.xml", null, () =>
            {
                Drive();
                List<string> record = Frame();
                Assert.Contains("UI.ShowSubtitle \"VehicleList.xml not found!\"", record);
                // Has matches any shift mode value, so the check fails if any mode is set without
                // the list.
                Assert.False(Has(record, "DECOR_SET_INT 2, \"mt_set_shiftmode\""));
            });
        }

        [Fact]
        public void BuckledThePlayerCannotFlyThroughTheWindscreenAndAFastCrashHurts()
        {
            Vehicle vehicle = Drive();
            // At speed 15 the crash is light, so a buckled player takes 1 damage.
            vehicle.Speed = 15;
            Host.Answer(Hash.HAS_ENTITY_COLLIDED_WITH_ANYTHING, true);
            Host.Answer(Hash.HAS_ENTITY_BEEN_DAMAGED_BY_ANY_VEHICLE, true);
            Press(Control.Context, Control.VehicleDuck);
            List<string> record = FramesUntil(100);
            Assert.Contains("Ped.CanFlyThroughWindscreen = false", record);
            Assert.Contains("SHAKE_GAMEPLAY_CAM \"SMALL_EXPLOSION_SHAKE\", 0.1", record);
            Assert.Contains("APPLY_DAMAGE_TO_PED 1, 1, false", record);
            // Trying to leave while buckled must not turn windscreen ejection back on, even after
            // the next crash at speed 60.
            Frame(Control.VehicleExit);
            vehicle.Speed = 60;
            record = FramesUntil(200);
            // At speed 60 the same crash deals 90 damage instead of 1.
            Assert.Contains("APPLY_DAMAGE_TO_PED 1, 90, false", record);
            Assert.DoesNotContain("Ped.CanFlyThroughWindscreen = true", record);
        }

        [Fact]
        public void ABikeCrashKnocksTheRiderOff()
        {
            Vehicle vehicle = Drive();
            // On a bike, speed 10 already knocks the rider off, with 1 damage.
            vehicle.Speed = 10;
            Host.Answer(Hash.IS_PED_ON_ANY_BIKE, true);
            Host.Answer(Hash.HAS_ENTITY_COLLIDED_WITH_ANYTHING, true);
            List<string> record = FramesUntil(100);
            Assert.Contains("KNOCK_PED_OFF_VEHICLE 1", record);
            Assert.Contains("APPLY_DAMAGE_TO_PED 1, 1, false", record);
            vehicle.Speed = 50;
            record = FramesUntil(200);
            Assert.Contains("KNOCK_PED_OFF_VEHICLE 1", record);
            // At speed 50 the rider is knocked off again and takes 100 damage.
            Assert.Contains("APPLY_DAMAGE_TO_PED 1, 100, false", record);
        }

        [Fact]
        public void SleepIsRefusedOnAMissionOrWhenWanted()
        {
            Drive();
            Game.MissionFlag = true;
            List<string> record = Press(Control.CellphoneDown, Control.CellphoneUp);
            Assert.Contains("UI.Notify \"Cant sleep on the mission or while wanted by police\"", record);
            Assert.False(Has(record, "TASK_PLAY_ANIM 1, \"switch@michael@sleep_in_car\""));
            // With the mission flag cleared, wanted level 2 alone is enough for the refusal.
            Game.MissionFlag = false;
            Game.Player.WantedLevel = 2;
            Assert.Contains("UI.Notify \"Cant sleep on the mission or while wanted by police\"", Press(Control.CellphoneDown, Control.CellphoneUp));
        }

        [Fact]
        public void SettingsFromEdeIniChangeTheJobs()
        {
            // These ini lines turn off engine control, open both side windows together and move
            // the menu key from O to P.
            Drive("[SETTINGS]", "EngineControl = false", "bothSideWindowsOpen = true", "[KEYS]", "MAIN_MENU = P");
            Assert.False(Has(Press(Control.VehiclePushbikeFrontBrake, Control.VehicleAccelerate), "SET_VEHICLE_ENGINE_ON"));
            List<string> record = Press(Control.VehiclePushbikeFrontBrake, Control.CellphoneDown);
            // With bothSideWindowsOpen, one window press rolls down windows 0 and 1.
            Assert.Contains("ROLL_DOWN_WINDOW 2, 0", record);
            Assert.Contains("ROLL_DOWN_WINDOW 2, 1", record);
            // O no longer opens the menu once MAIN_MENU is set to P.
            Host.KeyDown(Script, Keys.O);
            Assert.DoesNotContain("UIText.Draw \"EDE MENU\"", Frame());
            Host.KeyDown(Script, Keys.P);
            Assert.Contains("UIText.Draw \"EDE MENU\"", Frame());
        }

        [Fact]
        public void AMissingSoundShowsItsSubtitleAndTheJobGoesOn()
        {
            // With ticking rate 3, the indicator sound is first played two frames after the press,
            // so the missing-file subtitle shows only then.
            Drive("[Settings]", "Indicator_Ticking_Rate = 3");
            WithFile("seatbelt.wav", null, () =>
            {
                List<string> record = Press(Control.Context, Control.VehicleDuck);
                Assert.Contains("UI.ShowSubtitle \"seatbelt.wav is not found!\"", record);
                // The seatbelt still goes on when its sound is missing.
                Assert.Contains("UI.Notify \"seatbeltOn\"", record);
            });
            WithFile("indicator.wav", null, () =>
            {
                Assert.DoesNotContain("UI.ShowSubtitle \"indicator.wav is not found!\"", Press(Control.Context, Control.CellphoneLeft));
                Assert.DoesNotContain("UI.ShowSubtitle \"indicator.wav is not found!\"", Frame());
                Assert.Contains("UI.ShowSubtitle \"indicator.wav is not found!\"", Frame());
            });
        }

        [Fact]
        public void APlayedSoundLetsGoOfItsFileWhenPlaybackEnds()
        {
            Drive();
            Press(Control.Context, Control.VehicleDuck);
            // Tries an exclusive open up to 51 times, 100 ms apart; on the 51st failure the filter
            // is false, so the IOException escapes and fails the test.
            for (int tries = 0; ; tries++)
            {
                try
                {
                    File.Open(Path.Combine("Scripts", "EDE", "seatbeltBuk.wav"), FileMode.Open, FileAccess.ReadWrite, FileShare.None).Dispose();
                    return;
                }
                catch (IOException) when (tries < 50)
                {
                    Thread.Sleep(100);
                }
            }
        }

        [Fact]
        public void ABikeGearChangeAndAManualNeutralPlayTheShiftAnimation()
        {
            Vehicle vehicle = Drive();
            Host.Answer(Hash.IS_PED_ON_ANY_BIKE, true);
            // A gear change on a bike plays the bike start-engine animation and not the car
            // gear-lever one.
            vehicle.CurrentGear = 1;
            List<string> record = Frame();
            Assert.True(Has(record, "TASK_PLAY_ANIM 1, \"veh@bike@police@front@base\", \"start_engine\""));
            Assert.False(Has(record, "TASK_PLAY_ANIM 1, \"cellphone@in_car@low@ds\""));
            Host.Answer(Hash.IS_PED_ON_ANY_BIKE, false);
            // Setting mt_neutral on a car counts as a manual neutral shift.
            Function.Call(Hash.DECOR_SET_INT, vehicle, "mt_neutral", 1);
            Assert.True(Has(Frame(), "TASK_PLAY_ANIM 1, \"cellphone@in_car@low@ds\", \"cellphone_text_out\""));
            // The neutral animation plays on one frame only and does not repeat while the flag
            // stays set.
            Assert.False(Has(Frame(), "TASK_PLAY_ANIM 1, \"cellphone@in_car@low@ds\", \"cellphone_text_out\""));
        }

        [Fact]
        public void RelaxedDrivingHandOnTheGearLeverAndTheLowArm()
        {
            Drive().CurrentGear = 1;
            // Turns on relaxed driving before the arm animations are checked.
            Press(Control.VehiclePushbikeFrontBrake, Control.CellphoneDown);
            Assert.True(Has(Press(Control.CellphoneRight, Control.CellphoneDown), "TASK_PLAY_ANIM 1, \"veh@driveby@first_person@passenger_right_handed@throw\", \"outro_0\""));
            // The gear-lever animation plays on the first press only; the second press does not
            // replay it.
            Assert.False(Has(Press(Control.CellphoneRight, Control.CellphoneDown), "TASK_PLAY_ANIM 1, \"veh@driveby@first_person@passenger_right_handed@throw\", \"outro_0\""));
            Press(Control.CellphoneRight, Control.CellphoneLeft);
            List<string> record = Press(Control.CellphoneRight, Control.CellphoneUp);
            Assert.True(Has(record, "TASK_PLAY_ANIM 1, \"anim@veh@lowrider@std@ds@arm@base\", \"sit_low_lowdoor\""));
            // Left then up gives the low-arm sit pose, and the left lean is not played.
            Assert.False(Has(record, "TASK_PLAY_ANIM 1, \"anim@veh@lowrider@std@ds@arm@base\", \"steer_lean_left_low_lowdoor\""));
        }
    }
}
