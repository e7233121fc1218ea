/*
 * Reports on one file without starting a download, and is polled until done. Each Update asks
 * ResourceDownloader whether the file with this name and hash is already on disk; if so, it
 * finishes with progress 1 and the file's size. Otherwise it copies progress and size from a
 * download already running under that name. A lookup error ends it at once; while neither case
 * holds, it keeps running.
 */
using UnityEngine;

namespace Zenlarel.Modules
{
    public class AssetFileDownloadInspectOperation : Operation
    {
        private bool m_IsDone;
        private string m_Error;
        private float m_Progress = 0;
        private long m_DownloadSize;

        private string m_FileName;
        private string m_FileHash;

        public AssetFileDownloadInspectOperation(string fileName, string fileHash)
        {
            m_FileName = fileName;
            m_FileHash = fileHash;
            m_Progress = 0f;
            m_IsDone = false;
        }

        public override string Error
        {
            get { return m_Error; }
        }

        public override float Progress
        {
            get { return m_Progress; }
        }

        public long DownloadSize
        {
            get { return m_DownloadSize; }
        }

        public AssetFileItem AssetFileItem { get; set; }

        public override bool Update()
        {
            ResourceDownloader downloader = ResourceDownloader.Instance;

            //检查是否已经下载到本地
            AssetFileItem assetFileItem = downloader.GetDownloadedFile(m_FileName, m_FileHash, out m_Error);
            if (!string.IsNullOrEmpty(m_Error))
            {
                m_IsDone = true;
                Debug.LogError("已经下载");
                return false;
            }

            if (assetFileItem != null)
            {
                m_Progress = 1.0f;
                m_DownloadSize = assetFileItem.size;
                m_IsDone = true;
                return false;
            }

            //检查文件是否已经在下载中
            AssetFileDownloadOperation downloadOperation = downloader.GetDownloadOperation(m_FileName);
            if (downloadOperation != null)
            {
                m_Progress = downloadOperation.Progress;
                m_DownloadSize = downloadOperation.DownloadSize;
            }

            // Returning true keeps the caller polling. With no local file and no running download,
            // progress and size keep their last values.
            return true;
        }

        public override bool IsDone()
        {
            if (!string.IsNullOrEmpty(m_Error))
            {
                return true;
            }

            return m_IsDone;
        }
    }
}
