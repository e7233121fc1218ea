/*
 * Extracts one zip archive, with or without a password, into a folder as a task, and can delete
 * the archive afterwards. Start checks the archive, creates the folder, then runs UnZip through
 * Task.Run. UnZip writes m_Progress, m_Error and finally m_IsDone, which Update, IsDone and
 * Progress read from the caller's side. Entries whose resolved path would land outside the target
 * folder are skipped.
 */
using System;
using System.IO;
using U3D.Threading.Tasks;
using Zenlarel.Utilities;

namespace Zenlarel.Modules
{
    public class FileUnzipOperation : Operation
    {
        /// <summary>
        /// Size of the read buffer used to copy each entry.
        /// </summary>
        private const int PACK_SIZE = 4096;

        private bool m_IsDone = false;
        protected string m_Error;
        protected string m_FileToUnzip;
        protected string m_UnzippedFolder;
        protected string m_Password;
        protected bool m_RemoveAfterUnzip;
        protected float m_Progress;

        public FileUnzipOperation(string fileToUnzip, string unzippedFolder, string password, bool removeAfterUnzip = false)
        {
            m_FileToUnzip = fileToUnzip;
            m_UnzippedFolder = unzippedFolder;
            m_Password = password;
            m_RemoveAfterUnzip = removeAfterUnzip;
        }

        public override string Error
        {
            get { return m_Error; }
        }

        public string FileToUnzip
        {
            get { return m_FileToUnzip; }
        }

        public override float Progress
        {
            get { return m_Progress; }
        }

        public override void Start()
        {
            if(!File.Exists(m_FileToUnzip))
            {
                m_Error = "missing file to unzip";
                // A missing archive finishes at once with an error, and the task is never started.
                m_IsDone = true;
                return;
            }

            // An empty folder is the current directory, which exists.
            if(!string.IsNullOrEmpty(m_UnzippedFolder) && !Directory.Exists(m_UnzippedFolder))
            {
                Directory.CreateDirectory(m_UnzippedFolder);
            }

            Task.Run(UnZip);
        }

        public override bool Update()
        {
            if (m_IsDone)
            {
                return false;
            }

            if(!string.IsNullOrEmpty(m_Error))
            {
                return false;
            }

            return true;
        }

        public override bool IsDone()
        {
            return m_IsDone || !string.IsNullOrEmpty(m_Error);
        }

        private bool IsInsideUnzippedFolder(string path)
        {
            // Both paths are made absolute, and the root gets a trailing separator so that a
            // sibling such as out2 does not pass as inside out; the second test accepts the root
            // folder itself. An entry named ../x resolves above the root and fails.
            string root = Path.GetFullPath(string.IsNullOrEmpty(m_UnzippedFolder) ? "." : m_UnzippedFolder);
            string separator = Path.DirectorySeparatorChar.ToString();
            if (!root.EndsWith(separator, StringComparison.Ordinal))
            {
                root += separator;
            }

            string fullPath = Path.GetFullPath(path);
            return fullPath.StartsWith(root, StringComparison.Ordinal)
                || string.Equals(fullPath + separator, root, StringComparison.Ordinal);
        }

        private void UnZip()
        {
            ICSharpCode.SharpZipLib.Zip.ZipFile zf = null;
            ICSharpCode.SharpZipLib.Zip.ZipInputStream zis = null;

            try
            {
                // The archive is opened twice: ZipFile supplies the entry count used as the
                // progress denominator, and ZipInputStream reads the entries in order with the
                // password applied.
                zf = new ICSharpCode.SharpZipLib.Zip.ZipFile(m_FileToUnzip);
                zis = new ICSharpCode.SharpZipLib.Zip.ZipInputStream(File.OpenRead(m_FileToUnzip));
                zis.Password = m_Password;

                int count = 0;
                ICSharpCode.SharpZipLib.Zip.ZipEntry ent = null;
                // After each entry, progress becomes entries handled divided by entry count, and
                // skipped entries count as handled.
                for (; (ent = zis.GetNextEntry()) != null; m_Progress = ++count / (zf.Count * 1.0f))
                {
                    if (!string.IsNullOrEmpty(ent.Name))
                    {
                        string outFileName = Path.Combine(m_UnzippedFolder, ent.Name);
                        if (!IsInsideUnzippedFolder(outFileName))
                        {
                            continue;
                        }
                        // 检查最后一个字符是否为"/", 如果是则创建空文件夹
                        if (outFileName[outFileName.Length - 1] == '/')
                        {
                            // Entries whose combined path ends in a slash are directories; they
                            // are created and produce no file.
                            if(!Directory.Exists(outFileName))
                            {
                                Directory.CreateDirectory(outFileName);
                            }
                            continue;
                        }

                        PathUtil.CheckDirectory(outFileName);
                        // An existing file is deleted first so the extracted data replaces it.
                        if(File.Exists(outFileName))
                        {
                            File.Delete(outFileName);
                        }

                        using(FileStream fs = File.Create(outFileName))
                        {
                            long totalSize = ent.Size;
                            int size = PACK_SIZE;
                            byte[] buffer = new byte[size];
                            while(true)
                            {
                                size = zis.Read(buffer, 0, buffer.Length);
                                // Entries that report no positive size skip this update. Example:
                                // 4 entries, with the second at 50 of 100 bytes, gives (1 + 0.5) /
                                // 4 = 0.375; Clamp01 keeps the file's share at most 1.
                                if(totalSize > 0)
                                {
                                    m_Progress = (count + UnityEngine.Mathf.Clamp01((fs.Length + size) * 1.0f / totalSize)) / zf.Count;
                                }

                                // Read returns 0 at the end of the current entry, which ends the
                                // copy loop.
                                if (size > 0)
                                {
                                    fs.Write(buffer, 0, size);
                                }
                                else
                                {
                                    break;
                                }
                            }
                        }
                    }
                }

                // The archive is deleted only when every entry was processed without an exception.
                if(m_RemoveAfterUnzip && File.Exists(m_FileToUnzip))
                {
                    File.Delete(m_FileToUnzip);
                }
            }
            catch (Exception e)
            {
                // Any exception ends extraction; its text becomes Error and the archive is kept.
                m_Error = e.ToString();
            }
            finally
            {
                if (zis != null)
                {
                    zis.Close();
                    zis.Dispose();
                }

                if (zf != null)
                {
                    zf.Close();
                }

                // Set in every outcome, so IsDone becomes true even after an error.
                m_IsDone = true;
            }
        }
    }
}
