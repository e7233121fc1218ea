/*
 * Finds asset bundle files on disk by trying a list of directory prefixes in order, and loads the
 * first match with Unity's AssetBundle.LoadFromFile. A lazily created shared instance starts the
 * list with the main and then the module resource path from SettingManager, each with
 * "assetBundle/" appended, so the main path is searched first. Callers can add or remove prefixes
 * while the program runs, and every lookup reads the current list.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;
namespace Zenlarel.Modules
{
    public class AssetBundleLoadOperationFast 
    {
        protected string m_AssetBundleName;
        protected AssetBundle m_AssetBundle;
        protected List<string> m_SearchPaths=new List<string>();
        private static AssetBundleLoadOperationFast instance = null;
        public AssetBundleLoadOperationFast()
        {
            // Prefixes are joined to file names by plain concatenation, so each must end with a
            // separator; the trailing slash here supplies it.
            AddSearchPath(SettingManager.Instance.mainResourcePath+"assetBundle/");
            AddSearchPath(SettingManager.Instance.moduleResourcePath+"assetBundle/");
        }
        //创建实例
        public static AssetBundleLoadOperationFast Instance
        {
            get
            {
                if(instance==null)
                {
                    instance=new AssetBundleLoadOperationFast();
                }
                return instance;
            }
        }
        public AssetBundle AssetBundle
        {
            get
            {
                return this.m_AssetBundle;
            }
        }
        public string AssetBundleName
        {
            get
            {
                return this.m_AssetBundleName;
            }
        }

        public AssetBundle LoadAssetBundle(string asname)
        {
            string file_path=SearchFile(asname);
            // SearchFile returns null when no prefix matches, and File.Exists returns false for
            // null, so a missing bundle yields null instead of an exception.
            if(File.Exists(file_path))
            {
                return AssetBundle.LoadFromFile(file_path);
            }
            return null;
        }

        // 搜索指定目录中的文件，并且返回完整路径（含）
        public string SearchFile(string fileName)
        {
            string filepath=null;
            for(int i=0;i<m_SearchPaths.Count;i++)
            {
                filepath=string.Format("{0}{1}",m_SearchPaths[i],fileName);
                if(File.Exists(filepath))
                {
                    return filepath;
                }
            }
            return null;
        }
        public bool AddSearchPath(string path, bool front=false)
        {
            // A prefix that is already listed is rejected with false, so no directory is searched
            // twice.
            int index = m_SearchPaths.IndexOf(path);
            if (index >= 0)
                return false;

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
            int index = m_SearchPaths.IndexOf(path);
            if (index >= 0)
            {
                m_SearchPaths.RemoveAt(index);
                return true;
            }
            return false;
        }
    }

}
