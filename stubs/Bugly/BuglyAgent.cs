// Stand-in for the Bugly crash-report SDK (BuglyAgent): keeps its settings and, once enabled,
// logs unhandled exceptions locally instead of reporting them over the network.
using System;

public static class BuglyAgent
{
    public static bool DebugMode { get; private set; }

    public static string AppId { get; private set; }

    public static bool ExceptionHandlerEnabled { get; private set; }

    public static void ConfigDebugMode(bool enable)
    {
        DebugMode = enable;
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
