/*
 * Thin static wrappers that pass each message string unchanged to Unity's Debug log, warning or
 * error output.
 */
using UnityEngine;

public class MiaoDebug
{
    public const bool isopen = true;

    public MiaoDebug()
    {
    }

    public static void Log(string mes)
    {
        Debug.Log(mes);
    }

    public static void LogWaring(string mes)
    {
        Debug.LogWarning(mes);
    }

    public static void LogError(string mes)
    {
        Debug.LogError(mes);
    }
}
