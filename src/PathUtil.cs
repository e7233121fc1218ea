using System.IO;
using UnityEngine;

public static class PathUtil
{
    /// <summary>
    /// Creates the folder that will hold filePath, e.g. "a/b/c.txt" makes "a/b/".
    /// </summary>
    public static void CheckDirectory(string filePath)
    {
        string folder = Path.GetDirectoryName(filePath);
        if (!string.IsNullOrEmpty(folder) && !Directory.Exists(folder))
        {
            Directory.CreateDirectory(folder);
        }
    }

    /// <summary>
    /// Turns a local path into a URL that WWW loads. Android's app content ("jar:file://...")
    /// and paths that are URLs already are left as they are.
    /// </summary>
    public static string WrapWWWPath(string path)
    {
        if (path.Contains("://") || Application.platform == RuntimePlatform.Android)
        {
            return path;
        }
        return "file://" + path;
    }
}
