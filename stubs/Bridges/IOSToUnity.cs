// Stand-in for the native device bridge IOSToUnity (Bluetooth LE calls and launch parameters).
// There is no device: calls are counted and kept for the host or a test to read, and the launch
// parameters are whatever the host set.
public static class IOSToUnity
{
    /// <summary>
    /// Launch parameters as JSON; the host sets them. Default: no parameters ("{}").
    /// </summary>
    public static string InitParams { get; set; } = "{}";

    /// <summary>
    /// Whether the BLE device disconnects by itself: set by start/stopAutoDisconnect.
    /// </summary>
    public static bool AutoDisconnect { get; private set; }

    /// <summary>
    /// Number of battery level requests made.
    /// </summary>
    public static int BatteryRequests { get; private set; }

    public static void startAutoDisconnect()
    {
        AutoDisconnect = true;
    }

    public static void stopAutoDisconnect()
    {
        AutoDisconnect = false;
    }

    public static void bleBattery()
    {
        BatteryRequests++;
    }

    public static string GetInitParams()
    {
        return InitParams;
    }
}
