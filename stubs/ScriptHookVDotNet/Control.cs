// Stand-in for ScriptHookVDotNet's GTA.Control: the game's input controls that the mod and the
// NativeUI replacement ask about, by name.
namespace GTA
{
    public enum Control
    {
        CellphoneDown,
        CellphoneLeft,
        CellphoneRight,
        CellphoneUp,
        Context,
        Duck,
        FrontendAccept,
        FrontendCancel,
        FrontendDown,
        FrontendUp,
        VehicleAccelerate,
        VehicleDuck,
        VehicleExit,
        VehicleHandbrake,
        VehicleHeadlight,
        VehiclePushbikeFrontBrake,
        VehiclePushbikeRearBrake,
        VehicleSubAscend,
    }
}
