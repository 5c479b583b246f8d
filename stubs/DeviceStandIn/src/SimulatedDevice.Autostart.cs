// Stand-in for the car-security device: its autostart part. The autostart data are parameters of the
// main controller (SimulatedDevice.cs: descriptor id 19, input data 25, output data 26, control mode 102,
// standard data 196, read in place of the input in control mode); a UIMP 2.0 RunCommand STM 1 starts the
// remote autostart training, answered done (CMD_STATUS 2).
using Author.GlobalConf;

namespace StandIns.Device;

public sealed partial class SimulatedDevice
{
    /// <summary>True once the program has put the device in remote autostart training.</summary>
    public bool AutostartTraining { get; private set; }

    private byte[] StartAutostartTraining()
    {
        AutostartTraining = true;
        return [(byte)CMD_STATUS.CMD_STATUS_STOP];
    }
}
