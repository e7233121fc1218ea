// Stand-in for the Bugly crash-report SDK (BuglyAgent): keeps its app id and, once enabled,
// logs unhandled exceptions locally instead of reporting them over the network.
using System;

public static class BuglyAgent
{
    public static string AppId { get; private set; }

    public static bool ExceptionHandlerEnabled { get; private set; }

    /// <summary>
    /// Nothing is reported, so there is no debug output to switch.
    /// </summary>
    public static void ConfigDebugMode(bool enable)
    {
    }

    public static void InitWithAppId(string appId)
    {
        AppId = appId;
    }

    public static void EnableExceptionHandler()
    {
        if (ExceptionHandlerEnabled)
        {
            return;
        }
        ExceptionHandlerEnabled = true;
        AppDomain.CurrentDomain.UnhandledException += (sender, args) =>
        {
            UnityEngine.Debug.LogError("[BuglyAgent] crash report (" + AppId + "): " + args.ExceptionObject);
        };
    }
}
