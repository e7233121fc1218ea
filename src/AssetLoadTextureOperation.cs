/*
 * Polls FileHelper on each Update for a texture loaded by file name; the operation is finished
 * once either a texture or an error string is present.
 */
using UnityEngine;

public class AssetLoadTextureOperation : AssetLoadOperation
{
    protected string m_FileName = null;
    protected string m_Error = null;
    protected Texture2D m_Texture = null;

    public AssetLoadTextureOperation(string fileName)
    {
        m_FileName = fileName;
    }

    public string Error
    {
        get { return m_Error; }
    }

    public Texture2D Texture
    {
        get { return m_Texture; }
    }

    public override bool Update()
    {
        m_Texture = FileHelper.Instance.GetLoadedTexture(m_FileName,out m_Error);

        if (!string.IsNullOrEmpty(m_Error))
        {
            return false;
        }

        // Returns true while still waiting, and false once the texture has arrived or an error was
        // set.
        return m_Texture==null;
    }

    public override bool IsDone()
    {
        return (!string.IsNullOrEmpty(m_Error) || m_Texture!=null);
    }
}
