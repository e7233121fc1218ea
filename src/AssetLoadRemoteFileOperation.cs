using UnityEngine;

/// <summary>
/// Loads a URL through WWW, failing with "timeout" when it takes longer than the timeout in
/// seconds (0 or less: no limit).
/// </summary>
public class AssetLoadRemoteFileOperation : Zenlarel.Modules.AssetLoadOperation
{
    private string m_Url;
    private float m_Timeout;
    private float m_StartTime;
    private WWW m_WWW;
    private string m_Error;

    public AssetLoadRemoteFileOperation(string url, float timeout)
    {
        m_Url = url;
        m_Timeout = timeout;
    }

    public WWW WWW
    {
        get { return m_WWW; }
    }

    public string RequestTxt
    {
        get { return m_WWW.text; }
    }

    /// <summary>
    /// Also the request's own error, so a finished request never reads as done without it.
    /// </summary>
    public override string Error
    {
        get { return string.IsNullOrEmpty(m_Error) ? m_WWW.error : m_Error; }
    }

    public override void Start()
    {
        m_StartTime = Time.realtimeSinceStartup;
        m_WWW = new WWW(m_Url);
    }

    public override bool Update()
    {
        if (!string.IsNullOrEmpty(m_WWW.error))
        {
            m_Error = m_WWW.error;
            return false;
        }

        if (m_WWW.isDone)
        {
            return false;
        }

        if (m_Timeout > 0 && Time.realtimeSinceStartup - m_StartTime > m_Timeout)
        {
            m_Error = "timeout";
            m_WWW.Dispose();
            return false;
        }

        return true;
    }

    public override bool IsDone()
    {
        return !string.IsNullOrEmpty(Error) || m_WWW.isDone;
    }
}
