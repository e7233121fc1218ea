using System.Collections.Generic;

/// <summary>
/// Runs the downloader's operations: each one it returns is started, and updated once a frame
/// until it is done. It registers itself the first time it is asked for.
/// </summary>
public class ResourceDownloader : Zenlarel.Module
{
    private List<Operation> m_InProgressOperations = new List<Operation>();

    public static ResourceDownloader Instance
    {
        get
        {
            return AppFacade.Instance.AddModule<ResourceDownloader>();
        }
    }

    public PingOperation Ping(string url, float timeout)
    {
        PingOperation operation = new PingOperation(url, timeout);
        operation.Start();
        m_InProgressOperations.Add(operation);
        return operation;
    }

    private void Update()
    {
        for (int i = 0; i < m_InProgressOperations.Count;)
        {
            if (!m_InProgressOperations[i].Update())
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
