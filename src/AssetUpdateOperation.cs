/*
 * Updates downloadable assets as a state machine driven by repeated Update calls after Start. It
 * loads the local, temporary and remote app version files and compares them. When the remote
 * version is newer, it loads the asset version lists and picks remote entries whose name is
 * missing locally or whose hash differs. Those files are downloaded into the install path and any
 * zip archives are unpacked there. The results and both version lists then move into the resource
 * path, and the merged downloaded list is written out. All steps share m_State, m_Error and the
 * file lists; Update returns false once the work is Done, stopped or failed.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;
using ICSharpCode.SharpZipLib.Zip;

public class AssetUpdateOperation : AssetLoadOperation
{
	/// <summary>
	/// Codes stored in m_Error and read through Error; m_Message carries the human-readable detail.
	/// </summary>
	public const string NotFound = "NotFound";
	public const string Stop = "Stop";
	public const string Fail = "Fail";
	public const string Invalid = "Invalid";
	public const string NetworkUnreachable = "NetworkUnreachable";
	public const string PingFail = "PingFail";

	/// <summary>
	/// Update compares m_State only by equality, so each value marks one step of the pipeline.
	/// </summary>
	public enum State
	{
		Init = 0,
		LoadAppVersion = 1,
		CompareAppVersion = 2,
		LoadAssetVersion = 4,
		CompareAssetVersion = 8,
		Upgrade = 16,
		AfterUpgrade = 32,
		Unzip = 64,
		AfterUnzip = 128,
		Done = 256,
	}

	protected string m_TemporaryPath;
	protected string m_InstallPath;
	protected string m_ResourcePath;
	protected string m_AppVersionFileName;
	protected string m_AssetVersionFileName;
	protected string m_DownloadUrl;
	protected State m_State;
	protected string m_Error;
	protected string m_Message;
	/// <summary>
	/// Runs from 0 to 1: downloading fills the first (1 - m_ProgressRatioForUnzip) and unzipping
	/// fills the rest.
	/// </summary>
	protected float m_Progress;
	/// <summary>
	/// Share of total progress given to unzipping; stays 0 unless ExtractDiff finds zip files to
	/// download.
	/// </summary>
	protected float m_ProgressRatioForUnzip;
	/// <summary>
	/// Set only by RequestStop; once true, every Update returns false with Error Stop and IsDone
	/// returns true whatever m_State holds.
	/// </summary>
	protected bool m_ShouldStop;

	private AssetLoadFileOperation m_LoadLocalAppVersionOp;
	private AssetLoadRemoteFileOperation m_LoadRemoteAppVersionOp;
	private AssetLoadFileOperation m_LoadTemporaryAppVersionOp;
	protected AssetLoadFileOperation m_LoadLocalAssetVersionOp;
	protected AssetLoadRemoteFileOperation m_LoadRemoteAssetVersionOp;
	protected AssetLoadFileOperation m_LoadLocalDownloadedAssetVersionOp;
	protected AssetMultiHttpDownloadOperation m_UpgradeOp;
	protected FileMultiUnzipOperation m_FileListUnzipOp;
	/// <summary>
	/// Becomes true when the temporary folder holds an app version text different from the remote
	/// one, and is passed to MultiDownloadFile.
	/// </summary>
	protected bool m_IsOverwrite;

	/// <summary>
	/// Remote entries whose name is absent from the local and downloaded lists or whose hash
	/// differs.
	/// </summary>
	protected List<AssetVersionItem> m_FileListToDownload = new List<AssetVersionItem> ();
	protected List<FileMultiUnzipOperation.ZipFileItem> m_FileListToUnzip = new List<FileMultiUnzipOperation.ZipFileItem> ();
	/// <summary>
	/// Parsed from assetDownloadedVersions.json; SaveDownloadedFileList merges the remote list into
	/// it.
	/// </summary>
	protected AssetVersionList m_FileListDownloaded;
	protected AssetVersionList m_FileListRemote;

	public delegate void OnChange(float progress);
	public OnChange onChange;


	/// <summary>
	/// Paths are joined to file names by plain string concatenation in ExtractDiff and MoveFile, so
	/// non-empty paths must end with a separator.
	/// </summary>
	public AssetUpdateOperation(string appVersionFileName, string assetVersionFileName, string url, string temporaryPath = "", string installPath = "", string resourcePath = "")
	{
		m_TemporaryPath = temporaryPath;
		m_InstallPath = installPath;
		m_ResourcePath = resourcePath;
		m_AppVersionFileName = appVersionFileName;
		m_AssetVersionFileName = assetVersionFileName;
		m_DownloadUrl = url;
		m_IsOverwrite = false;
		m_ProgressRatioForUnzip = 0.0f;
		m_State = State.Init;
   }

	public string Error 
	{ 
		get { return m_Error; }
	}

	public string Message 
	{ 
			get { return m_Message; }
	}

	public float Progress
	{
		get { return m_Progress; }
	}

	// Step 1: load local and remote app version
	public void Start()
	{
		// Without carrier or LAN reachability the run ends at once and no loads are started.
		if (!CheckNetwork())
		{
			m_Error = NetworkUnreachable;
			m_State = State.Done;
			return;
		}

		// Starts a connection test whose result Update reads through PingState on every call.
		NetworkManager.Instance.TestConnection();
		m_State = State.LoadAppVersion;
		// The three loads run side by side; Update waits until all of them are done before
		// comparing.
		m_LoadLocalAppVersionOp = FileHelper.Instance.LoadFile(m_AppVersionFileName, string.Empty);
		m_LoadTemporaryAppVersionOp = FileHelper.Instance.LoadFile(m_AppVersionFileName, m_TemporaryPath);
		m_LoadRemoteAppVersionOp = FileHelper.Instance.LoadRemoteFile(m_DownloadUrl + m_AppVersionFileName, 5.0f);
    }

	// Step 2: request to stop upgradeOp
	public override bool Update()
	{
		// Checked before any state work so a stop takes effect at once; the download op receives
		// the stop request again on each later call.
		if (m_ShouldStop)
		{
			// Step 2: request to stop during downloading
			if (m_UpgradeOp != null)
			{
				m_UpgradeOp.RequestStop();
			}

			m_Error = Stop;

			return false;
		}

		// A failed server ping sets the stop flag, so later calls return through the stop branch
		// with Error Stop.
		if (NetworkManager.Instance.PingState == PingState.CanNotConnectServer)
		{
			RequestStop();
			m_Error = PingFail;
			m_State = State.Done;
			return false;
		}

		if (m_State == State.LoadAppVersion)
		{
			// The remote error is checked first, so a remote failure ends the run even while local
			// loads are still pending; failed local loads are tolerated.
			if (!string.IsNullOrEmpty(m_LoadRemoteAppVersionOp.Error))
			{
				// Step 3 part 1: fail to load remote app version, means there is no network or server down
				m_Error = NotFound;
				m_Message = "fail to load remote app version for " + m_LoadRemoteAppVersionOp.Error;
				m_State = State.Done;
			}
			else if (m_LoadRemoteAppVersionOp.IsDone() && 
					 m_LoadLocalAppVersionOp.IsDone() &&
					 m_LoadTemporaryAppVersionOp.IsDone())
			{
				// Step 4 part 1: compare local and remote app version
				// app version should always bigger than asset version
				m_State = State.CompareAppVersion;
				CompareAppVersion();
			}
		}
		else if (m_State ==State.LoadAssetVersion)
		{	
			if (!string.IsNullOrEmpty(m_LoadRemoteAssetVersionOp.Error))
			{
				// Step 3 part 2: fail to load remote asset version, means there is no network or server down
				m_Error = NotFound;
				m_Message = "fail to load remote asset version for " + m_LoadRemoteAssetVersionOp.Error;
				m_State = State.Done;
			}
			else if (m_LoadRemoteAssetVersionOp.IsDone() && 
					 m_LoadLocalAssetVersionOp.IsDone() &&
					 m_LoadLocalDownloadedAssetVersionOp.IsDone())
			{
				// Step 4 part 2: compare local and remote asset version
				m_State = State.CompareAssetVersion;
				CompareAssetVersion();
			}			
		}		
		else if (m_State == State.Upgrade)
		{
			// Step 5: check all downloading request ( till there is no more waiting request and no active downloading request)
			float progressForUpgrade = m_UpgradeOp.DownloadSize / Mathf.Max (m_UpgradeOp.TotalFileSize, Mathf.Epsilon);
			m_Progress = progressForUpgrade * (1.0f - m_ProgressRatioForUnzip);

			Debug.Log("AssetUpdateOperation > upgrade: progress = " + m_Progress);

			if (!string.IsNullOrEmpty(m_UpgradeOp.Error))
			{
				m_Error = Fail;
				m_Message = m_UpgradeOp.Error;
				m_State = State.Done;
			}
			else if (m_UpgradeOp.IsDone())
			{
				m_State = State.AfterUpgrade;
			}
		}	
		else if (m_State == State.AfterUpgrade)
		{
			// Step 5.1: prepare files for unzipping

			if (m_FileListToUnzip.Count > 0)
			{
				m_State = State.Unzip;
				m_FileListUnzipOp = FileHelper.Instance.MultiUnzipFile(m_FileListToUnzip.ToArray(), false);
			}
			else
			{
				m_State = State.AfterUnzip;
				m_FileListUnzipOp = null;
			}
		}
		else if (m_State == State.Unzip)
		{
			// Step 6: check all request during unzipping.
			float progressForUnzip = m_FileListUnzipOp.Progress;
			// Example: with a ratio of 0.2 and unzip progress of 0.5, the result is 0.8 + 0.1 =
			// 0.9.
			m_Progress = (1.0f - m_ProgressRatioForUnzip) + m_ProgressRatioForUnzip * progressForUnzip;

			Debug.Log("AssetUpdateOperation > unzip: progress = " + m_Progress);

			if (!string.IsNullOrEmpty(m_FileListUnzipOp.Error))
			{
				m_Error = Fail;
				m_Message = m_FileListUnzipOp.Error;
				m_State = State.Done;
			}
			else if (m_FileListUnzipOp.IsDone())
			{				
				m_State = State.AfterUnzip;
			}
		}
		else if (m_State == State.AfterUnzip)
		{
			// Step 7: move downloaded files from installation path to resource path.
			try
			{
				// Zip entries are moved as their unpacked folder, subfolders included, and the
				// archive is then deleted; other files move one by one.
				for (int i = 0; i < m_FileListToDownload.Count; ++i)
				{
					AssetVersionItem item = m_FileListToDownload[i];

					if (item.name.EndsWith(".zip"))
					{
						MoveDirectory(item.name.Replace(".zip", string.Empty), m_InstallPath, m_ResourcePath);
						string fullName = Path.Combine(m_InstallPath, item.name);
						if (File.Exists(fullName))
						{
							File.Delete(fullName);
						}
					}
					else
					{
						MoveFile(item.name, m_InstallPath, m_ResourcePath);
					}
				}

				// move version lists from temporary path to resource path.
				MoveFile(m_AssetVersionFileName, m_TemporaryPath, m_ResourcePath);
				MoveFile(m_AppVersionFileName, m_TemporaryPath, m_ResourcePath);
			} 
			catch (Exception e)
			{
				m_Message = e.ToString();
				m_Error = Fail;
			}

			// Step 8: write downloaded file list to resource path, unless a file failed to move
			if (string.IsNullOrEmpty(m_Error))
			{
				SaveDownloadedFileList();
			}

			// The run ends here whether or not the moves succeeded.
			m_State = State.Done;
		}

		// Called on every Update that gets past the early stop and ping returns, including the
		// call that reaches Done.
		if (onChange != null)
		{
			onChange(this.Progress);
		}

		return m_State != State.Done;
	}

	private void CompareAppVersion()
	{
		// if remote app version exist
		string remoteAppVersion = m_LoadRemoteAppVersionOp.WWW.text;
		// if local app version exist
		string localAppVersion = (string.IsNullOrEmpty(m_LoadLocalAppVersionOp.Error)) ? m_LoadLocalAppVersionOp.WWW.text : string.Empty;

		// A result of zero or more means the local version is not lower, so the run ends without
		// touching the asset lists.
		if (MiscUtil.CompareVersion(localAppVersion, remoteAppVersion) >= 0)
		{
			// local version no lower than remote version, there is no need to apply upgrade packages
			m_Message = "The local module version is not lower than the version of remote module";
			m_State = State.Done;
		}
		else
		{
			// if the temporary folder holds a different app version, downloaded files must be overwritten
			string tempAppVersion = m_LoadTemporaryAppVersionOp.WWW.text;
			if (!string.IsNullOrEmpty(tempAppVersion))
			{				
				if (remoteAppVersion != tempAppVersion)
				{
					m_IsOverwrite = true;
				}
			}

			// write remote app version to temporary folder
			try
			{
				// The remote app version is stored in the temporary folder before the asset step,
				// so a later run can compare it there.
				FileHelper.Instance.WriteFile(m_AppVersionFileName, m_LoadRemoteAppVersionOp.WWW.text, m_TemporaryPath);
			}
			catch (Exception e)
			{
				m_Message = e.ToString();
				m_Error = Fail;
				m_State = State.Done;
				return;
			}
			
			// next: load local and remote asset version
			m_State = State.LoadAssetVersion;
			m_LoadLocalAssetVersionOp = FileHelper.Instance.LoadFile(m_AssetVersionFileName, string.Empty);
			m_LoadRemoteAssetVersionOp = FileHelper.Instance.LoadRemoteFile(m_DownloadUrl + m_AssetVersionFileName, 6.0f);
			// The downloaded list is read from the same base location as the local asset version
			// list.
			m_LoadLocalDownloadedAssetVersionOp = FileHelper.Instance.LoadFile("assetDownloadedVersions.json", string.Empty);
        }
	}

	protected void CompareAssetVersion()
	{
		AssetVersionList localVersionList = null;

		try
		{
			// JsonUtility throws ArgumentException on malformed JSON; that case is treated like a
			// missing list.
			m_FileListRemote = JsonUtility.FromJson<AssetVersionList>(m_LoadRemoteAssetVersionOp.WWW.text);
		}
		catch (ArgumentException)
		{
			m_FileListRemote = null;
		}

		if (m_FileListRemote == null || m_FileListRemote.version == null)
		{
			m_Error = Invalid;
			m_Message = "Invalid format of remote asset version";
			m_State = State.Done;
			return;
		}

		// Every remote name is checked before any download, and one bad entry rejects the whole
		// list.
		for (int i = 0; i < m_FileListRemote.items.Count; i++)
		{
			AssetVersionItem item = m_FileListRemote.items[i];
			if (item == null || !IsRelativeFileName(item.name))
			{
				m_Error = Invalid;
				m_Message = "Invalid file name in remote asset version: " + (item == null ? string.Empty : item.name);
				m_State = State.Done;
				return;
			}
		}

		try
		{
			// A local list that fails to parse becomes null, which ExtractDiff treats as having no
			// entries, so those remote files are downloaded.
			localVersionList = JsonUtility.FromJson<AssetVersionList>(m_LoadLocalAssetVersionOp.WWW.text);
		}
		catch (ArgumentException)
		{
			localVersionList = null;
		}

		try
		{
			m_FileListDownloaded = JsonUtility.FromJson<AssetVersionList>(m_LoadLocalDownloadedAssetVersionOp.WWW.text);
		}
		catch (ArgumentException)
		{
			m_FileListDownloaded = null;
		}
		
		ExtractDiff(localVersionList, m_FileListRemote, m_FileListDownloaded);
	}

	// Step 4 : extract diff between file lists on client and server.
	protected void ExtractDiff(AssetVersionList lsLocal, AssetVersionList lsRemote, AssetVersionList lsDownloaded)
	{
		// 对比两个文件列表差异
		Dictionary<string, AssetVersionItem> dicLocal = new Dictionary<string, AssetVersionItem>();
		if (lsLocal != null)
		{
			// 生成文件字典：
			for (int i = 0; i < lsLocal.items.Count; i++)
			{
				AssetVersionItem item = lsLocal.items[i];
				if (!dicLocal.ContainsKey(item.name))
				{
					dicLocal.Add(item.name, item);
				}
			}
		}

		if (lsDownloaded != null)
		{
			for (int i = 0; i < lsDownloaded.items.Count; i++)
			{
				AssetVersionItem item = lsDownloaded.items[i];

				if (!dicLocal.ContainsKey(item.name))
				{
					dicLocal.Add(item.name, item);
				}
			}
		}

		m_FileListToDownload.Clear();
		for (int i = 0; i < lsRemote.items.Count; i++)
		{
			AssetVersionItem fileItem = lsRemote.items[i];

			bool isDiff = false;
			// Example: local a.bin with hash h1 and remote a.bin with hash h2 is downloaded;
			// remote b.zip absent locally is downloaded and queued for unzipping.
			if (!dicLocal.ContainsKey(fileItem.name))
			{
				isDiff = true;
			}
			else if (dicLocal[fileItem.name].hash != fileItem.hash)
			{
				isDiff = true;
			}

			if (isDiff == true)
			{
				m_FileListToDownload.Add(fileItem);

				if (fileItem.name.EndsWith(".zip"))
				{
					m_FileListToUnzip.Add(new FileMultiUnzipOperation.ZipFileItem {
						// make sure to unzip to InstallPath
						fileName = m_InstallPath + fileItem.name,
						fileSize = fileItem.size,
						unzippedFolder = m_InstallPath + fileItem.name.Replace(".zip", string.Empty),
						password = string.Empty});
				}
			}
		}

		if (m_FileListToDownload.Count > 0)
		{
			// calculate progress ratio for unzip part
			m_ProgressRatioForUnzip = (m_FileListToUnzip.Count) <= 0 ? 0.0f : (m_FileListToUnzip.Count) * 0.5f / lsRemote.items.Count;

			// write asset version list to temporary folder
			try
			{
				// The remote asset list goes to the temporary folder only when something changed;
				// the AfterUnzip step later moves it into the resource path.
				FileHelper.Instance.WriteFile(m_AssetVersionFileName, m_LoadRemoteAssetVersionOp.WWW.text, m_TemporaryPath);
			}
			catch (Exception e)
			{
				m_Message = e.ToString();
				m_Error = Fail;
				m_State = State.Done;
				return;
			}

			// prepare download operation
			List<AssetMultiHttpDownloadOperation.FileItem> lsFilesToDownload = new List<AssetMultiHttpDownloadOperation.FileItem>();
			foreach (AssetVersionItem item in m_FileListToDownload)
			{
				lsFilesToDownload.Add(new AssetMultiHttpDownloadOperation.FileItem { fileName = item.name, fileSize = item.size });
			}

			m_State = State.Upgrade;			
			m_UpgradeOp = FileHelper.Instance.MultiDownloadFile(lsFilesToDownload.ToArray(), m_TemporaryPath, m_InstallPath, m_DownloadUrl, m_IsOverwrite);
		}
		else
		{
			// there is no file to upgrade. we can just move to next step.
			m_State = State.AfterUpgrade;
		}
	}
	
	protected void SaveDownloadedFileList()
	{
		if (m_FileListRemote == null)
		{
			// error occurs when we download asset version list
			return;
		}

		if (m_FileListDownloaded == null)
		{
			m_FileListDownloaded = new AssetVersionList();
		}

		Dictionary<string, int> dic = new Dictionary<string, int>();
		// Maps each name to the index of its first entry so remote items can replace entries in
		// place.
		for (int i = 0; i < m_FileListDownloaded.items.Count; ++i)
		{
			AssetVersionItem item = m_FileListDownloaded.items[i];
			if (!dic.ContainsKey(item.name))
			{
				dic.Add(item.name, i);
			}
		}

		for (int i = 0; i < m_FileListRemote.items.Count; ++i)
		{
			AssetVersionItem item = m_FileListRemote.items[i];
			if (dic.ContainsKey(item.name))
			{
				int index = dic[item.name];
				AssetVersionItem v = m_FileListDownloaded.items[index];
				// A changed hash replaces the entry and unknown names are appended, so the saved
				// list ends up holding every remote item.
				if (v.hash != item.hash)
				{
					m_FileListDownloaded.items[index] = item;
				}
			}
			else
			{
				m_FileListDownloaded.items.Add(item);
			}
		}
			
		// Write failures are swallowed, and the run still finishes without an error.
		try
		{
			string jsonData = JsonUtility.ToJson(m_FileListDownloaded);
			FileHelper.Instance.WriteFile("assetDownloadedVersions.json", jsonData, m_ResourcePath);
		}
		catch (Exception)
		{
		}
	}

	public override bool IsDone()
	{	
		// A stop counts as done even when m_State never reached Done.
		return m_ShouldStop || m_State == State.Done;
	}

	public bool IsUpgrade()
	{
		return !m_ShouldStop && m_State == State.Upgrade;
	}

	public bool IsUnzip()
	{
		return !m_ShouldStop && m_State == State.Unzip;
	}

	public void RequestStop()
	{
		m_ShouldStop = true;
	}

	protected void MoveFile(string fileName, string fromPath, string toPath)
	{
		// PathUtil.CheckDirectory is called on the destination file path before copying; a missing
		// source file is skipped silently.
		string toFile = toPath + fileName;

		PathUtil.CheckDirectory(toFile);

		string fromFile = fromPath + fileName;
		if (File.Exists(fromFile))
		{
			// Copying with overwrite and then deleting replaces any existing destination file,
			// which a plain move would not do.
			File.Copy(fromFile, toFile, true);
			File.Delete(fromFile);
		}
	}

	public void MoveDirectory(string dir, string fromPath, string toPath)
	{
		// Unlike MoveFile, paths here are joined with Path.Combine, so no trailing separator is
		// needed.
		string srcPath = Path.Combine(fromPath, dir);
		string dstPath = Path.Combine(toPath, dir);

		// A missing source folder is skipped. Files are moved and subfolders recursed into, but
		// the source folders themselves are left behind empty.
		if (!Directory.Exists(srcPath))
		{
			return;
		}

		if (!Directory.Exists(dstPath))
		{
			Directory.CreateDirectory(dstPath);
		}

		DirectoryInfo di = new DirectoryInfo(srcPath);
		FileInfo[] fileInfos = di.GetFiles();
		foreach (FileInfo f in fileInfos)
		{
			// Each file is copied with overwrite and then deleted; subfolders move the same way.
			f.CopyTo(Path.Combine(dstPath, f.Name), true);
			f.Delete();
		}
		foreach (DirectoryInfo d in di.GetDirectories())
		{
			MoveDirectory(d.Name, srcPath, dstPath);
		}
	}

	/// <summary>
	/// Rejects empty names, invalid path characters, rooted paths and any ".." segment split on
	/// either slash. For example, "a/../b" is rejected and "a/b.zip" is accepted.
	/// </summary>
	private static bool IsRelativeFileName(string name)
	{
		if (string.IsNullOrEmpty(name) || name.IndexOfAny(Path.GetInvalidPathChars()) >= 0 || Path.IsPathRooted(name))
		{
			return false;
		}

		foreach (string part in name.Split('/', '\\'))
		{
			if (part == "..")
			{
				return false;
			}
		}

		return true;
	}

	protected bool CheckNetwork()
	{
		// Only carrier data or LAN reachability counts as a usable network.
		return Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork
			|| Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork;
	}
}
