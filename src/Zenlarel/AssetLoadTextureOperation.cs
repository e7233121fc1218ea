/*
 * Polls a shared helper for a texture by file name until the helper hands back either a texture or
 * an error. Update returns true while neither has arrived, so a caller keeps calling it each
 * frame, and IsDone then reads the fields that the last Update stored.
 */
using Zenlarel.Modules;
using Zenlarel.Utilities;
using U3D.Threading.Tasks;
using UnityEngine;

namespace Zenlarel
{
    public class AssetLoadTextureOperation : Modules.AssetLoadOperation
    {
        protected string m_FileName;
        protected string m_Error;
        protected Texture2D m_Texture;

        public AssetLoadTextureOperation(string fileName) : base()
        {
            m_FileName = fileName;
        }

        public override string Error
        {
            get { return m_Error; }
        }

        public Texture2D Texture
        {
            get { return m_Texture; }
        }

        public override bool Update()
        {
            // Each call overwrites both the texture and the error with the helper's current
            // answer.
            m_Texture = FileHelper.Instance.GetLoadedTexture(m_FileName, out m_Error);
            if (!string.IsNullOrEmpty(m_Error))
            {
                return false;
            }

            if (m_Texture != null)
            {
                return false;
            }

            return true;
        }

        public override bool IsDone()
        {
            if (!string.IsNullOrEmpty(m_Error))
            {
                return true;
            }

            return (m_Texture != null);
        }
    }
}
