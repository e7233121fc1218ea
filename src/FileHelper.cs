using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// File work of the hot update. Every operation it returns is already started, and its Update
/// runs once a frame here until it returns false; callers only poll or yield it.
/// </summary>
public class FileHelper : Zenlarel.Module
{
    private List<Func<bool>> m_InProgressOperations = new List<Func<bool>>();

    public static FileHelper Instance
    {
        get
        {
            return AppFacade.Instance.GetModule<FileHelper>();
        }
    }

    /// <summary>
    /// With an empty directory the file is searched in the main resource path, then in the app
    /// content path.
    /// </summary>
    public AssetLoadFileOperation LoadFile(string fileName, string directory)
    {
        AssetLoadFileOperation operation = new AssetLoadFileOperation(fileName, directory);
        operation.AddSearchPath(SettingManager.Instance.mainResourcePath);
        operation.Start();
        m_InProgressOperations.Add(operation.Update);
        return operation;
    }

    /// <summary>
    /// timeout in seconds; 0 or less waits as long as the request takes.
    /// </summary>
    public AssetLoadRemoteFileOperation LoadRemoteFile(string url, float timeout)
    {
        AssetLoadRemoteFileOperation operation = new AssetLoadRemoteFileOperation(url, timeout);
        operation.Start();
        m_InProgressOperations.Add(operation.Update);
        return operation;
    }

    public void WriteFile(string fileName, string text, string directory)
    {
        string filePath = directory + fileName;
        PathUtil.CheckDirectory(filePath);
        File.WriteAllText(filePath, text);
    }

    /// <summary>
    /// removeAfterUnzip deletes each archive once it is unpacked.
    /// </summary>
    public FileMultiUnzipOperation MultiUnzipFile(FileMultiUnzipOperation.ZipFileItem[] fileItems, bool removeAfterUnzip)
    {
        FileMultiUnzipOperation operation = new FileMultiUnzipOperation();
        foreach (FileMultiUnzipOperation.ZipFileItem fileItem in fileItems)
        {
            FileMultiUnzipOperation.ZipFileItem item = fileItem;
            item.removeAfterUnzip = removeAfterUnzip;
            operation.AddFile(item);
        }
        operation.Start();
        m_InProgressOperations.Add(operation.Update);
        return operation;
    }

    /// <summary>
    /// Each file downloads from url + name into temporaryPath as "name.tmp", and is then
    /// installed as installPath + name. The first failed file stops the rest and sets Error.
    /// </summary>
    public AssetMultiHttpDownloadOperation MultiDownloadFile(AssetMultiHttpDownloadOperation.FileItem[] fileItems, string temporaryPath, string installPath, string url, bool isOverride)
    {
        AssetMultiHttpDownloadOperation operation = new AssetMultiHttpDownloadOperation(temporaryPath, ".tmp", installPath, string.Empty, url, isOverride, true);
        foreach (AssetMultiHttpDownloadOperation.FileItem fileItem in fileItems)
        {
            operation.AddFile(fileItem);
        }
        operation.Start();
        m_InProgressOperations.Add(operation.Update);
        return operation;
    }

    /// <summary>
    /// Updates the main resources from url: downloads go through the temporary and install
    /// folders, and the result lands in the main resource path.
    /// </summary>
    public AssetUpdateOperation UpdateAsset(string appVersionFileName, string assetVersionFileName, string url)
    {
        SettingManager settings = SettingManager.Instance;
        AssetUpdateOperation operation = new AssetUpdateOperation(appVersionFileName, assetVersionFileName, url, settings.tmpPath, settings.installPath, settings.mainResourcePath);
        operation.Start();
        m_InProgressOperations.Add(operation.Update);
        return operation;
    }

    private void Update()
    {
        // An operation may start others while it runs; they are added at the end and run too.
        for (int i = 0; i < m_InProgressOperations.Count;)
        {
            if (!m_InProgressOperations[i]())
            {
                m_InProgressOperations.RemoveAt(i);
            }
            else
            {
                i++;
            }
        }
    }
}
