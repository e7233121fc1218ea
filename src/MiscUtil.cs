using System;
using UnityEngine;

public static class MiscUtil
{
    /// <summary>
    /// A screen-sized texture for a camera to render into.
    /// </summary>
    public static RenderTexture CreateRenderTexture()
    {
        return new RenderTexture(Screen.width, Screen.height, 24);
    }

    /// <summary>
    /// Compares dotted versions part by part: above 0 when a is newer, below 0 when b is, 0 when
    /// equal. Missing parts count as 0 ("1.2" equals "1.2.0"), an empty version is older than any
    /// other, and a part that is not a number is compared as text.
    /// </summary>
    public static int CompareVersion(string a, string b)
    {
        a = (a ?? string.Empty).Trim();
        b = (b ?? string.Empty).Trim();
        if (a.Length == 0 || b.Length == 0)
        {
            return a.Length - b.Length;
        }

        string[] partsA = a.Split('.');
        string[] partsB = b.Split('.');
        for (int i = 0; i < Math.Max(partsA.Length, partsB.Length); i++)
        {
            string partA = i < partsA.Length ? partsA[i] : "0";
            string partB = i < partsB.Length ? partsB[i] : "0";
            long numberA, numberB;
            int result;
            if (long.TryParse(partA, out numberA) && long.TryParse(partB, out numberB))
            {
                result = numberA.CompareTo(numberB);
            }
            else
            {
                result = string.CompareOrdinal(partA, partB);
            }
            if (result != 0)
            {
                return result;
            }
        }
        return 0;
    }
}
