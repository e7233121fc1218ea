/*
 * Static configuration: build-mode switches, fixed names and the derived file-system paths for
 * downloaded resources, photos and the database. DataPathV2 is the writable root the other paths
 * hang off, while AppContentPath points at content shipped inside the app. The path properties are
 * recomputed on every read.
 */
using System;
using UnityEngine;

public static class GameSettings
{
    public static bool UpdateMode = true;  //开启热更新
    public static bool DevelopMode = false;
    public static bool AssetEncryptMode = false;
    public static bool LuaEncryptMode = false;

    public const string ExtName = ".unity3d";

    public const string Secret = "YOUR_SECRET_HERE";

    public static bool EnableLuaDebug = false;

    public static bool LuaByteMode = false;

    public static bool SimulateAssetBundleInResources = false;

    public static bool PGYVersion = false;
    public static bool TVRemoteControl = false;

    /// <summary>
    /// Builds a millisecond timestamp as text by appending the three-digit millisecond to whole
    /// seconds since the Unix epoch taken in local time; for example, 1500000000 seconds and 7 ms
    /// give "1500000000007".
    /// </summary>
    public static string GetMiTime()
    {
        DateTime dt1970 = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
        long secondsSince1970 = (long)(DateTime.Now - dt1970).TotalSeconds;
        return secondsSince1970 + string.Empty + DateTime.Now.Millisecond.ToString("000");
    }

    public static string DataPathV2
    {
        get
        {
            // Mobile builds write under the persistent data folder, as
            // "<persistentDataPath>/zenlarel/".
            if (Application.isMobilePlatform)
            {
                return Application.persistentDataPath + "/" + GameSettings.AppNameV2.ToLower() + "/";
            }
            else if (Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsEditor)
            {
                // In the editor the root sits beside the Assets folder: ".../Project/Assets" is
                // cut after its last '/' to ".../Project/", giving ".../Project/zenlarel/".
                int p = Application.dataPath.LastIndexOf('/');
                return Application.dataPath.Substring(0, p + 1) + GameSettings.AppNameV2.ToLower() + "/";
            }
            else
            {
                // Other players read from streaming assets; GetOS() here always yields "Android".
                return Application.streamingAssetsPath + "/" + GameSettings.GetOS() + "/";
            }
        }
    }

    public const string AppNameV2 = "Zenlarel";
    public const int DatabaseVersion = 0;

    public static string ResourcePath
    {
        get
        {
            return DataPathV2 + "resource/";
        }
    }

    public static string ModuleResourcePath
    {
        get
        {
            return ResourcePath + "module/";
        }
    }

    public static string MainResourcePath
    {
        get
        {
            return ResourcePath + "main/";
        }
    }

    public static string PhotoPath
    {
        get
        {
            return DataPathV2 + "photo/";
        }
    }

    public static string DatabasePath
    {
        get
        {
            return DataPathV2 + "database/zenlarel.db";
        }
    }

    public static string AppContentPath
    {
        get
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                // On Android the shipped files live inside the package, so this is a jar URL for a
                // web request rather than a plain file path.
                return "jar:file://" + Application.dataPath + "!/assets/";
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                return Application.dataPath + "/Raw/";
            }
            else
            {
                return Application.streamingAssetsPath + "/";
            }
        }
    }

    public static string OsAppContentPath
    {
        get
        {
            // Platforms not listed in GetOS(platform) get an empty segment, leaving AppContentPath
            // followed by a lone "/".
            return AppContentPath + GetOS(Application.platform) + "/";
        }
    }

    public const string android_channel = "应用宝";
    public static string GetOS2()
    {
        // Reads GameMain.Instance, so GameMain's Awake must have run first.
        if (GameMain.Instance.tvVersion)
        {
            return "TV";
        }
        else
        {
            return "Android";
        }
    }

    public static string GetOS()
    {
        return "Android";
    }

    public static string GetOS(RuntimePlatform platform)
    {
        if (platform == RuntimePlatform.Android)
        {
            return "Android";
        }
        else if ((platform == RuntimePlatform.WindowsEditor) ||
                 (platform == RuntimePlatform.WindowsPlayer) ||
                 (platform == RuntimePlatform.OSXEditor) ||
                 (platform == RuntimePlatform.OSXPlayer))
        {
            return "Win";
        }
        else if (platform == RuntimePlatform.IPhonePlayer)
        {
            return "iOS";
        }
        else
        {
            // Any other platform gets an empty string rather than an error.
            return string.Empty;
        }
    }
}
