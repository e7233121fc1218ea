/*
 * Removes a module's assets from disk. It loads the asset manifest, deletes every listed file and
 * the module's video folder from the main and module resource paths, calls Deletecolums on two
 * databases, and finally deletes the manifest and its version file. Update advances a state
 * machine through LoadManifest, DelAssets, DelDB and DelManifest to Done; the file deletion runs
 * as a task that sets the next state itself. Progress reports 0 to 0.8 while files are deleted,
 * 0.9 after the database step and 1 at the end.
 */
using System;
using System.IO;
using System.Collections.Generic;
using Zenlarel.Modules;
using Zenlarel.Utilities;
using U3D.Threading.Tasks;
using UnityEngine;

namespace Zenlarel.Modules
{
    public class ReleaseAssetsOperation : AssetLoadOperation
    {
        public enum State
        {
            Init,
            LoadManifest,
            DelAssets,
            DelManifest,
            DelDB,
            Done,
        }

        protected State m_State;

        protected string m_ManifestFileName;
        protected string m_ManifestFileVersionName;

        protected AssetLoadFileOperation m_LoadInappManifestOp;
        /// <summary>
        /// Asset names from the manifest with duplicates removed; the task reads the list, and
        /// DelDB empties it at the end.
        /// </summary>
        private List<string> needdelfiles = new List<string>();
        protected string modulename;

        /// <summary>
        /// Totalfils is the number of names to delete and NowDelNum how many of them the task has
        /// processed; together they give the deletion progress.
        /// </summary>
        private int Totalfils;
        private int NowDelNum;

        protected string m_FilePath;
        protected string m_Error;
        protected string m_FilePrefixDir;
        protected bool m_Deepin;
        protected float m_Progress;

        protected List<string> m_SearchPaths = new List<string>();

        public ReleaseAssetsOperation(string manifestFileName, string manifestFileVersionName, string modulename)
        {
            m_ManifestFileName = manifestFileName;
            m_ManifestFileVersionName = manifestFileVersionName;
            this.modulename = modulename;
            m_State = State.Init;
        }

        public override string Error
        {
            get { return m_Error; }
        }

        public override float Progress
        {
            get { return m_Progress; }
        }

        public string ManifestFileName
        {
            get { return m_ManifestFileName; }
        }

        public override void Start()
        {
            m_Progress = 0.0f;
            // Each name is looked for under both resource roots; AddSearchPath ignores a root that
            // is already listed.
            AddSearchPath(GameSettings.MainResourcePath);
            AddSearchPath(GameSettings.ModuleResourcePath);
            LoadManifest();
        }

        public override bool Update()
        {
            if(m_State == State.LoadManifest)
            {
                // Only the manifest load is polled here; if it fails, the whole operation ends
                // with its error.
                if (!string.IsNullOrEmpty(m_LoadInappManifestOp.Error))
                {
                    m_Error = "fail to load remote manifest version - " + m_LoadInappManifestOp.Error;
                    m_State = State.Done;
                }
                else if (m_LoadInappManifestOp.IsDone())
                {
                    m_State = State.DelAssets;
                    DelAssets();
                }
            }else if (m_State == State.DelAssets)
            {
                   // Mathf.Epsilon keeps an empty list from dividing by zero. Example: 10 names
                   // with 5 processed gives 0.5 × 0.8 = 0.4.
                   float _progress = NowDelNum * 1.0f / Mathf.Max(Totalfils, Mathf.Epsilon);
                     m_Progress = _progress * 0.8f;
            }
            else if(m_State == State.DelDB)
            {
                // DelDB and DelManifest each finish within the call that runs them and set the
                // next state, so these stages take one Update each.
                DelDB();
                m_Progress = 0.9f;
            }
            else if (m_State == State.DelManifest)
            {
                DelManfest();
                m_Progress = 1.0f;
            }
            

            return (m_State != State.Done);
        }

        private void LoadManifest()
        {
            m_State = State.LoadManifest;
            m_LoadInappManifestOp = FileHelper.Instance.LoadFile(m_ManifestFileName, string.Empty);
        }

        private void DelAssets()
        {
            AssetFileList _assetList = null;
            try
            {
                // JsonUtility.FromJson throws ArgumentException on malformed text; that and a null
                // result both end the operation with an error.
                _assetList = JsonUtility.FromJson<AssetFileList>(m_LoadInappManifestOp.WWW.text);
            }
            catch (ArgumentException)
            {
                _assetList = null;
            }

            if (_assetList == null)
            {
                m_Error = "invalid format of remote manifest";
                m_State = State.Done;
                return;
            }

            for (int i = 0; i < _assetList.items.Count; ++i)
            {
                AssetFileItem _fileItem = _assetList.items[i];
                // Duplicate names are kept once, so Totalfils counts each distinct file.
                if (!needdelfiles.Contains(_fileItem.name))
                {
                    needdelfiles.Add(_fileItem.name);
                }
            }
            Totalfils = needdelfiles.Count;

              // From here, Update only reports progress until the task sets the DelDB state.
              Task.Run(DelSearchFile);
        }
        private void DelDB() {

            for(int i=0;i< needdelfiles.Count; i++)
            {
                SQLiteAccess _access = SQLiteManager.Instance.GetDbAccess("zenlarel-download");
                // Called with the table asset_download_files, one asset name and the column name,
                // once per asset.
                _access.Deletecolums("asset_download_files", needdelfiles[i], "name");

            }

            SQLiteAccess _acces = SQLiteManager.Instance.GetDbAccess("zenlarel");
            // The module's entry in level_upgrade_stats is matched on the level_name column.
            _acces.Deletecolums("level_upgrade_stats", modulename, "level_name");

            needdelfiles.Clear();
            m_State = State.DelManifest;
        }

        private void DelManfest() {

                for (int j = 0; j < m_SearchPaths.Count; ++j)
                {
                    // Both the manifest and its version file are removed from every search path
                    // that holds them. A failed delete is logged, and the stage still finishes.
                    string _filePath = string.Format("{0}{1}", m_SearchPaths[j], m_ManifestFileName);
                    string _versionfilePath = string.Format("{0}{1}", m_SearchPaths[j], m_ManifestFileVersionName);
                    if (System.IO.File.Exists(_filePath))
                    {
                        try
                        {
                            File.Delete(_filePath);
                        }
                        catch (System.Exception _error)
                        {
                            Debug.LogError("删除失败 " + _error.ToString());
                        }
                    }
                    if (System.IO.File.Exists(_versionfilePath))
                    {
                        try
                        {
                            File.Delete(_versionfilePath);
                        }
                        catch (System.Exception _error)
                        {
                            Debug.LogError("删除失败 " + _error.ToString());
                        }
                    }
                }
            m_State = State.Done;
        }
        public void DelSearchFile()
        {
            
            string _filePath = null;

            
                //裁剪资源
            for (int j = 0; j < needdelfiles.Count; ++j)
            {
                for (int i = 0; i < m_SearchPaths.Count; ++i)
                {

                    // Search paths are joined to names without a separator, so each must end in
                    // one.
                    _filePath = string.Format("{0}{1}", m_SearchPaths[i], needdelfiles[j]);

                    if (System.IO.File.Exists(_filePath))
                    {
                        try
                        {
                            File.Delete(_filePath);
                        }
                        catch (System.Exception _error)
                        {
                            Debug.LogError("删除失败 " + _error.ToString());
                        }
                    }
                }
                // Updated after every name, whether or not any copy existed, so progress still
                // reaches the full 0.8.
                NowDelNum = j + 1;
            }

            //裁剪视频
            string _videoFolder = "video/" + modulename.ToLower();
            // The video folder is named after the module in lower case and is deleted with its
            // contents in every search path that has it.
            for (int i = 0; i < m_SearchPaths.Count; ++i)
            {

                _filePath = string.Format("{0}{1}", m_SearchPaths[i], _videoFolder);

                if (System.IO.Directory.Exists(_filePath))
                {
                    try
                    {
                        System.IO.Directory.Delete(_filePath, true);
                    }
                    catch (System.Exception _error)
                    {
                        Debug.LogError("删除失败 " + _error.ToString());
                    }
                }
            }

                    // Set last, after every file and folder step has run, so Update starts the
                    // database stage only once the task is through.
                    m_State = State.DelDB;
            

        }




        public bool AddSearchPath(string path, bool front = false)
        {
            // Duplicates are rejected, so calling Start twice does not list a root twice.
            int _index = m_SearchPaths.IndexOf(path);
            if (_index >= 0)
            {
                // Can't add a path that already exists!
                return false;
            }

            // We want to be able to add search paths at the front of the collection
            if (front)
            {
                m_SearchPaths.Insert(0, path);
            }
            else
            {
                m_SearchPaths.Add(path);
            }

            return true;
        }

        public bool RemoveSearchPath(string path)
        {
            int _index = m_SearchPaths.IndexOf(path);
            if (_index >= 0)
            {
                m_SearchPaths.RemoveAt(_index);
                return true;
            }
            return false;
        }

        public override bool IsDone()
        {
            return (m_State == State.Done);
        }
    }
}
