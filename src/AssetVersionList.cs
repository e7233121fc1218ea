using System;
using System.Collections.Generic;

/// <summary>
/// One entry of an asset version list (mainVersions.json, assetDownloadedVersions.json).
/// </summary>
[Serializable]
public class AssetVersionItem
{
    public string name;
    public string hash;
    public int size;
}

/// <summary>
/// The asset version list of one release, as JsonUtility reads and writes it.
/// </summary>
[Serializable]
public class AssetVersionList
{
    public string version;
    public List<AssetVersionItem> items = new List<AssetVersionItem>();
}
