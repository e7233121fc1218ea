/*
 * Unzips several archives through the queue inherited from QueueOperation, with one
 * FileUnzipOperation per archive. AddFile collects entries before Start, and Start only queues the
 * archives that exist. The queue's Update then starts them, up to MaxIntercurrentCount at a time.
 */
using System;
using System.IO;
using U3D.Threading.Tasks;
using Zenlarel.Utilities;
using System.Collections.Generic;

namespace Zenlarel.Modules
{
    public class FileMultiUnzipOperation : QueueOperation
    {
        public struct ZipFileItem
        {
            public string fileName;
            public int fileSize;
            public string unzippedFolder;
            public string password;
            public bool removeAfterUnzip;
        }

        private List<ZipFileItem> m_FileList = new List<ZipFileItem>();
        
        public FileMultiUnzipOperation() : base()
        {

        }

        public override float Progress
        {
            get {

                // Finished archives count 1 each and running ones add their own fraction. Failed
                // ones add nothing but still count toward the total.
                float _finished = m_OpFinished.Count;
                foreach(Operation _op in m_OpRunning)
                {
                    _finished += _op.Progress;
                }
                // Each queued archive counts as 1. For example, 4 archives with one finished and one
                // at 0.5 gives 1.5 / 4 = 0.375. With none queued there is nothing left to do.
                int _total = m_OpPending.Count + m_OpRunning.Count + m_OpFinished.Count + m_OpFailed.Count;
                return _total > 0 ? _finished / _total : 1.0f;
            }
        }

        public void AddFile(ZipFileItem fileItem)
        {
            m_FileList.Add(fileItem);
        }

        public override void Start()
        {
            foreach (ZipFileItem file in m_FileList)
            {
                // Missing archives are skipped without an error, so they add nothing to the total
                // used by Progress.
                if (File.Exists(file.fileName))
                {
                    FileUnzipOperation op = new FileUnzipOperation(file.fileName, file.unzippedFolder, file.password, file.removeAfterUnzip);
                    addOperation(op, State.Pending);
                }
            }
        }
    }
}
