/*
 * Downloads one asset file into tmpPath and installs it under installPath, with the file's hash
 * appended to both names so each version gets its own files.
 */
using Zenlarel.Utilities;
using U3D.Threading.Tasks;
using UnityEngine;

namespace Zenlarel.Modules
{
    public class AssetFileDownloadOperation : AssetHttpDownloadOperation
    {
        public AssetFileDownloadOperation(AssetFileItem fileItem) : base(
            SettingManager.Instance.resourceUrl + fileItem.name,
            SettingManager.Instance.tmpPath + fileItem.name + "-" + fileItem.hash,
            SettingManager.Instance.installPath + fileItem.name + "-" + fileItem.hash
            )
        {
            AssetFileItem = fileItem;
            string downloadurl = this.GetBaseUrl(fileItem);
            // Replaces the URL given to the base constructor: "video" group files come from
            // videoUrl, all others from resourceUrl.
            m_DownloadUrl = downloadurl + fileItem.name;
        }
        public AssetFileItem AssetFileItem { get; set; }
        private string GetBaseUrl(AssetFileItem fileItem)
        {
            return fileItem.group_.Equals("video") ? SettingManager.Instance.videoUrl : SettingManager.Instance.resourceUrl;
        }
    }
}
