// Stand-in for tolua's LuaInterface.LuaFileUtils on KeraLua: finds Lua files for DoFile and require.
//
// Names are paths relative to the lua folder, "/"-separated, e.g. "Main.lua" or "ui/login.lua"
// ("a.b" in require becomes "a/b.lua"); ".lua" is added when missing.
// - beZip false: each folder given to AddSearchPath, in order, is tried for <folder>/<name>.
// - beZip true: the registered bundles are searched, first the one named after the name's first
//   folder, lowercased and prefixed "lua_" ("ui/login.lua" -> "lua_ui"; no folder -> "lua"), then
//   every bundle in the order registered. In a bundle the asset is the name itself, stored as a
//   TextAsset under "ui/login.lua" or "ui/login.lua.bytes".
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace LuaInterface
{
    public class LuaFileUtils
    {
        /// <summary>
        /// The loader constructed last.
        /// </summary>
        public static LuaFileUtils Instance { get; private set; }

        public bool beZip { get; set; }

        protected List<string> m_SearchPaths = new List<string>();
        protected List<KeyValuePair<string, AssetBundle>> m_Bundles = new List<KeyValuePair<string, AssetBundle>>();

        public LuaFileUtils()
        {
            Instance = this;
        }

        /// <summary>
        /// A folder to read loose files from.
        /// </summary>
        public void AddSearchPath(string path)
        {
            if (!m_SearchPaths.Contains(path))
            {
                m_SearchPaths.Add(path);
            }
        }

        /// <summary>
        /// A bundle to read files from when beZip is on; a bundle of the same name is replaced.
        /// </summary>
        public void AddSearchBundle(string name, AssetBundle bundle)
        {
            m_Bundles.RemoveAll(pair => pair.Key == name);
            m_Bundles.Add(new KeyValuePair<string, AssetBundle>(name, bundle));
        }

        /// <summary>
        /// The file's bytes, or null when it is nowhere.
        /// </summary>
        public virtual byte[] ReadFile(string fileName)
        {
            fileName = fileName.Replace('\\', '/');
            if (!fileName.EndsWith(".lua"))
            {
                fileName += ".lua";
            }
            return beZip ? ReadBundleFile(fileName) : ReadLooseFile(fileName);
        }

        private byte[] ReadLooseFile(string fileName)
        {
            foreach (var folder in m_SearchPaths)
            {
                string path = Path.Combine(folder, fileName);
                if (File.Exists(path))
                {
                    return File.ReadAllBytes(path);
                }
            }
            return null;
        }

        private byte[] ReadBundleFile(string fileName)
        {
            int slash = fileName.IndexOf('/');
            string first = slash < 0 ? "lua" : "lua_" + fileName.Substring(0, slash).ToLower();
            foreach (var pair in m_Bundles.OrderBy(pair => pair.Key != first))
            {
                TextAsset asset = pair.Value.LoadAsset<TextAsset>(fileName);
                if (asset != null)
                {
                    return asset.bytes;
                }
            }
            return null;
        }
    }
}
