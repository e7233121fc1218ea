/*
 * Updates a module by comparing version lists. Start checks the network, then loads the local list
 * from the resource path, the temporary list and the remote list all at once. Update waits in
 * LoadAssetVersion until every load is done, then CompareAssetVersion decides whether an update is
 * needed and hands the difference to the base class, whose Update runs the remaining states. In
 * AfterUnzip the listed files are moved from the install path to the resource path, and the
 * version file from the temporary path is moved last. A stop request is handled before any state.
 */
using System;
using System.IO;
using UnityEngine;

public class AssetUpdateModuleOperation : AssetUpdateOperation
{
    

    AssetLoadFileOperation m_LoadTemporaryAssetVersionOp;
    bool m_SkipVersionCompare;

    public AssetUpdateModuleOperation(
            string assetVersionFileName,
            string url,
            string temporaryPath = "",
            string installPath = "",
            string resourcePath = "",
            bool skipVersionCompare = false
        )
        : base(string.Empty, assetVersionFileName, url, temporaryPath, installPath, resourcePath)
    {
        m_SkipVersionCompare = skipVersionCompare;
    }

    public void Start()
    {
        // Without network the operation ends in Done with NetworkUnreachable, and none of the
        // version loads is started.
        if (!CheckNetwork())
        {
            m_Error = NetworkUnreachable;
            m_State = AssetUpdateOperation.State.Done;
            return;
        }

        m_State = State.LoadAssetVersion;

        // The list of the last update lies where AfterUnzip moved it, in the resource path.
        m_LoadLocalAssetVersionOp = FileHelper.Instance.LoadFile(m_AssetVersionFileName, m_ResourcePath);
        m_LoadTemporaryAssetVersionOp = FileHelper.Instance.LoadFile(m_AssetVersionFileName, m_TemporaryPath);
        m_LoadRemoteAssetVersionOp = FileHelper.Instance.LoadRemoteFile(m_DownloadUrl + m_AssetVersionFileName, 6.0f);
    }

    public override bool Update()
    {
        // 请求停止
        if (m_ShouldStop)
        {
            // A stop is passed on to any running upgrade download, and Update keeps returning
            // false while the flag is set.
            if (m_UpgradeOp != null)
            {
                m_UpgradeOp.RequestStop();
            }

            m_Error = Stop;
            return false;
        }

        if (m_State == State.LoadAssetVersion)
        {
            // Only the remote load's error is checked here. It ends the update even while the
            // local loads are still running.
            if (!string.IsNullOrEmpty(m_LoadRemoteAssetVersionOp.Error))
            {
                m_Error = NotFound;
                m_Message = "fail to load remote asset version for " + m_LoadRemoteAssetVersionOp.Error;
                m_State = State.Done;
            }
            else if (m_LoadRemoteAssetVersionOp.IsDone() && 
                    m_LoadLocalAssetVersionOp.IsDone() && 
                    m_LoadTemporaryAssetVersionOp.IsDone())
            {
                m_State = State.CompareAssetVersion;

                CompareAssetVersion();
            }
        }
        // 解压
        else if (m_State == State.AfterUnzip)
        {
            try
            {
                for(int i = 0; i < m_FileListToDownload.Count; ++i)
                {
                    var item = m_FileListToDownload[i];
                    // Every name is checked against both folders before anything moves. One bad
                    // name throws, which skips the remaining moves and is recorded as Fail.
                    if (!IsUnderFolder(m_InstallPath, m_InstallPath + "/" + item.name) ||
                        !IsUnderFolder(m_ResourcePath, m_ResourcePath + "/" + item.name))
                    {
                        throw new IOException("Invalid file name: " + item.name);
                    }
                    // A .zip entry is moved as the folder whose name drops ".zip", for example
                    // "a.zip" becomes "a", and the zip file itself is then deleted from the
                    // install path.
                    if(item.name.EndsWith(".zip"))  // 更新包从服务器下
                    {
                        MoveDirectory(item.name.Replace(".zip", string.Empty), m_InstallPath, m_ResourcePath);
                        string fullpath = Path.Combine(m_InstallPath, item.name);
                        if (File.Exists(fullpath))
                            File.Delete(fullpath);
                    }
                    else
                    {
                        MoveFile(item.name, m_InstallPath, m_ResourcePath);
                    }
                }
                // The version file moves last, so an exception in any earlier move leaves the
                // previous version file in the resource path.
                MoveFile(m_AssetVersionFileName, m_TemporaryPath, m_ResourcePath);
            }
            catch (Exception ex)
            {
                m_Message = ex.ToString();
                m_Error = Fail;
            }

            // The state becomes Done whether or not the moves failed; only m_Error tells the two
            // outcomes apart.
            m_State = State.Done;
        }
        else
        {
            base.Update();
        }

        return !(m_State == State.Done);
    }

    private static bool IsUnderFolder(string folder, string path)
    {
        try
        {
            string root = Path.GetFullPath(folder + "/");
            return Path.GetFullPath(path).StartsWith(root, StringComparison.Ordinal);
        }
        catch (Exception)
        {
            return false;
        }
    }

    protected void CompareAssetVersion()
    {
        AssetVersionList remoteAssetVersionList = null;
        AssetVersionList localAssetVersionList = null;
        AssetVersionList temporaryAssetVersionList = null;

        try
        {
           
            // JsonUtility throws ArgumentException on malformed JSON; that case is treated the
            // same as a list without a version.
            remoteAssetVersionList = JsonUtility.FromJson<AssetVersionList>(m_LoadRemoteAssetVersionOp.WWW.text);
        }
        catch (ArgumentException)
        {
            remoteAssetVersionList = null;
        }

        if (remoteAssetVersionList == null || remoteAssetVersionList.version == null)
        {
            m_Error = Invalid;
            m_Message = "Invalid format of remote asset version";
            m_State = State.Done;
            return;
        }

        try
        {
            localAssetVersionList = JsonUtility.FromJson<AssetVersionList>(m_LoadLocalAssetVersionOp.WWW.text);
        }
        catch (ArgumentException)
        {
            localAssetVersionList = null;
        }

        // If the local list cannot be parsed, an empty version string is passed to the comparison.
        string currentVersion = (localAssetVersionList != null) ? localAssetVersionList.version : string.Empty;
        // When the local version is not lower than the remote one, the update ends without an
        // error. The skip flag bypasses this check.
        if (!m_SkipVersionCompare && MiscUtil.CompareVersion(currentVersion, remoteAssetVersionList.version) >= 0)
        {
            m_Message = "The local module version is not lower than the version of remote module";
            m_State = State.Done;
            return;
        }


        try
        {
            temporaryAssetVersionList = JsonUtility.FromJson<AssetVersionList>(m_LoadTemporaryAssetVersionOp.WWW.text);
        }
        catch (ArgumentException)
        {
            temporaryAssetVersionList = null;
        }

        // m_IsOverwrite is set only when a temporary list exists with a version different from the
        // remote one; otherwise the flag is left unchanged.
        if (temporaryAssetVersionList != null && remoteAssetVersionList.version != temporaryAssetVersionList.version)
        {
            m_IsOverwrite = true;
        }
        
        // The local and remote lists are handed to the base class to work out which files to
        // download, with null as the third argument.
        this.ExtractDiff(localAssetVersionList, remoteAssetVersionList, null);
    }

}
