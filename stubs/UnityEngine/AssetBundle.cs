// Stand-in for Unity's UnityEngine.AssetBundle and TextAsset: a bundle is a zip archive whose
// entries are the assets, each loaded as a TextAsset holding the entry's bytes.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        private Dictionary<string, byte[]> m_Assets = new Dictionary<string, byte[]>();

        /// <summary>
        /// Null when the file is missing or is not a zip archive.
        /// </summary>
        public static AssetBundle LoadFromFile(string path)
        {
            try
            {
                var bundle = new AssetBundle();
                using (var archive = ZipFile.OpenRead(path))
                {
                    foreach (var entry in archive.Entries.Where(e => e.Name.Length > 0))
                    {
                        var data = new MemoryStream();
                        using (var stream = entry.Open())
                        {
                            stream.CopyTo(data);
                        }
                        bundle.m_Assets[entry.FullName] = data.ToArray();
                    }
                }
                return bundle;
            }
            catch (Exception ex) when (ex is IOException || ex is InvalidDataException || ex is UnauthorizedAccessException)
            {
                return null;
            }
        }

        /// <summary>
        /// Finds an asset case-insensitively by its entry name, with or without folders and with
        /// or without the last extension. Example: entry "lua/main.lua.bytes" is found as
        /// "Main.lua", "main.lua.bytes" or "lua/main.lua". Null when none matches.
        /// </summary>
        public Object LoadAsset(string name)
        {
            name = name.Replace('\\', '/');
            foreach (var pair in m_Assets)
            {
                string fileName = Path.GetFileName(pair.Key);
                string[] forms = { pair.Key, Path.ChangeExtension(pair.Key, null), fileName, Path.ChangeExtension(fileName, null) };
                if (forms.Any(f => string.Equals(f, name, StringComparison.OrdinalIgnoreCase)))
                {
                    return new TextAsset(pair.Value);
                }
            }
            return null;
        }

        public T LoadAsset<T>(string name) where T : Object
        {
            return LoadAsset(name) as T;
        }

        /// <summary>
        /// Frees the assets; later loads find nothing. Assets already loaded stay usable.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            m_Assets.Clear();
        }
    }

    public class TextAsset : Object
    {
        private readonly byte[] m_Bytes;

        internal TextAsset(byte[] bytes)
        {
            m_Bytes = bytes;
        }

        public byte[] bytes
        {
            get { return m_Bytes; }
        }

        public string text
        {
            get { return Encoding.UTF8.GetString(m_Bytes); }
        }
    }
}
