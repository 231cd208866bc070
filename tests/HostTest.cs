using System;
using System.Collections.Generic;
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
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            Host.Reset();
        }

        // Seats the player in a car with its engine running and creates the script.
        protected Vehicle Drive(string model = "ADDER")
        {
            Vehicle vehicle = Host.Seat(model);
            vehicle.EngineRunning = true;
            Script = new EnhancedDrivingExperience();
            return vehicle;
        }

        // One frame with these controls held; what it recorded.
        protected List<string> Frame(params Control[] held)
        {
            Host.Record.Clear();
            Host.Hold(held);
            Host.Tick(Script);
            return new List<string>(Host.Record);
        }

        // Hold one control over two frames and press another in the second.
        protected List<string> Press(Control hold, Control press)
        {
            Frame(hold);
            return Frame(hold, press);
        }
    }
}
