/*
 * Reads a file through a UnityEngine.WWW request, taking its location either from a fixed prefix
 * folder or from the first of several search paths that holds it. The constructor picks the mode,
 * and AddSearchPath and RemoveSearchPath fill the list. Start then resolves the path and creates
 * the request, and Update and IsDone poll that request until it finishes or reports an error.
 * Callers read the data through the WWW property and release the request with Dispose.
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
    public class AssetLoadFileOperation : AssetLoadOperation
    {
        protected UnityEngine.WWW m_WWW;

        protected string m_FileName;
        protected string m_FilePath;
        protected string m_Error;
        protected string m_FilePrefixDir;
        protected bool m_Deepin;

        protected List<string> m_SearchPaths = new List<string>();

        public AssetLoadFileOperation(string fileName, string filePrefixDir = "") : base()
        {
            m_FileName = fileName;
            m_FilePrefixDir = filePrefixDir;
            // An empty or null prefix turns on search-path mode; a non-empty one is prepended to
            // the file name in Start.
            m_Deepin = string.IsNullOrEmpty(m_FilePrefixDir);
        }

        //设置为true时，会自动从deepin中找到路径
        public AssetLoadFileOperation(string fileName, bool deepin)
        {
            m_FileName = fileName;
            // m_FilePrefixDir stays null here; with deepin false, Start concatenates that null as
            // an empty string, so the file name is used unchanged.
            m_Deepin = deepin;
        }

        public override string Error
        {
            get { return m_Error; }
        }

        public override float Progress
        {
            get { return 0.0f; }
        }

        public UnityEngine.WWW WWW
        {
            get { return m_WWW; }
        }

        public string FileName
        {
            get { return m_FileName; }
        }

        /// <summary>
        /// Search paths must be added before this call. If no path holds the file, it falls back to
        /// the app content path.
        /// </summary>
        public override void Start()
        {
            string prefix = "file://";
            if (m_Deepin)
            {
                m_FilePath = SearchFile(m_FileName);
                if(string.IsNullOrEmpty(m_FilePath))
                {
                    m_FilePath = SettingManager.Instance.osAppContentPath + m_FileName;
                    if(RuntimePlatform.Android == Application.platform)
                    {
                        prefix = string.Empty;
                    }
                }
            }
            else
            {
                m_FilePath = m_FilePrefixDir + m_FileName;
            }

            m_WWW = new WWW(prefix + m_FilePath);
        }

        public override bool Update()
        {
            // An error takes priority over completion, so a failed request is recorded in m_Error
            // and Update stops.
            if (!string.IsNullOrEmpty(m_WWW.error))
            {
                m_Error = m_WWW.error;
                return false;
            }

            if (m_WWW.isDone)
            {
                return false;
            }

            return true;
        }

        public override bool IsDone()
        {
            return m_WWW.isDone;
        }

        public void Dispose()
        {
            if (m_WWW != null)
            {
                m_WWW.Dispose();
            }
        }

        public string SearchFile(string fileName)
        {
            string _filePath = null;
            for (int _i = 0; _i < m_SearchPaths.Count; ++_i)
            {
                // Paths are joined with no separator, so each search path must end in one. The
                // first path in list order that holds the file wins, which is why AddSearchPath
                // can insert at the front to give a path priority.
                _filePath = string.Format("{0}{1}", m_SearchPaths[_i], fileName);
                if (System.IO.File.Exists(_filePath))
                {
                    // If we find the target file path then we have a path to load from.
                    // Break out of this.
                    return _filePath;
                }
            }

            return null;
        }

        public bool AddSearchPath(string path, bool front = false)
        {
            // Duplicates are rejected by string equality, so the same folder written two different
            // ways can still be added twice.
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
    }
}
