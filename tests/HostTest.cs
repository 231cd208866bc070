using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GTA;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace EnhancedDrivingExperience.Tests
{
    // Each test is a new game, run by the host from the test's output folder (which holds Scripts/EDE).
    public abstract class HostTest
    {
        protected EnhancedDrivingExperience Script;

        protected HostTest()
        {
            // Relative paths such as Scripts/EDE resolve against the current directory, so it is
            // set to the output folder before anything reads them.
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            // Host state is static and shared by every test, which is why the assembly turns off
            // parallel runs.
            Host.Reset();
        }

        // Seats the player in a vehicle with its engine running and creates the script, which reads
        // EDE.ini with these lines added at its end.
        protected Vehicle Drive(params string[] settings)
        {
            Vehicle vehicle = Host.Seat("ADDER");
            vehicle.EngineRunning = true;
            string ini = File.ReadAllText(Path.Combine("Scripts", "EDE", "EDE.ini"));
            WithFile("EDE.ini", ini + "\n" + string.Join("\n", settings) + "\n", () => Script = new EnhancedDrivingExperience());
            return vehicle;
        }

        // Runs the action with the file of Scripts/EDE holding this content (null: missing), then restores it.
        protected static void WithFile(string name, string content, Action action)
        {
            string path = Path.Combine("Scripts", "EDE", name);
            // The file is read before it is deleted, so the finally block can put it back byte for
            // byte even when the action throws.
            byte[] original = File.Exists(path) ? File.ReadAllBytes(path) : null;
            try
            {
                // Deleting first makes null content leave the file missing.
                File.Delete(path);
                if (content != null)
                {
                    File.WriteAllText(path, content);
                }
                action();
            }
            finally
            {
                File.Delete(path);
                if (original != null)
                {
                    File.WriteAllBytes(path, original);
                }
            }
        }

        // One frame with these controls held; what it recorded.
        protected List<string> Frame(params Control[] held)
        {
            // Every frame is counted, whether it comes from Frame, Press or FramesUntil, so the
            // numbers in FramesUntil run from the start of the test.
            frames++;
            // The record is cleared first, so the list returned holds only this frame's calls and
            // not those of Drive or an earlier frame.
            Host.Record.Clear();
            Host.Hold(held);
            Host.Tick(Script);
            return new List<string>(Host.Record);
        }

        // Holds one control over two frames and presses another in the second.
        protected List<string> Press(Control hold, Control press)
        {
            // If both controls went down in the same frame, both would be just pressed. Holding
            // the first one a frame earlier leaves only the second just pressed.
            Frame(hold);
            return Frame(hold, press);
        }

        int frames;

        // Frames with nothing held, up to and including the one with this number since the start.
        protected List<string> FramesUntil(int last)
        {
            // This stays null when the count has already reached last.
            List<string> record = null;
            while (frames < last)
            {
                record = Frame();
            }
            return record;
        }

        protected static bool Has(List<string> record, string start)
        {
            return record.Any(line => line.StartsWith(start));
        }
    }
}
