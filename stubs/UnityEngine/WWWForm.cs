// Stand-in for Unity's UnityEngine.WWWForm: collects fields that UnityWebRequest.Post sends as an
// url-encoded form.
using System.Collections.Generic;
using System.Net.Http;

namespace UnityEngine
{
    public class WWWForm
    {
        private readonly List<KeyValuePair<string, string>> m_Fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value)
        {
            m_Fields.Add(new KeyValuePair<string, string>(fieldName, value));
        }

        public void AddField(string fieldName, int i)
        {
            AddField(fieldName, i.ToString());
        }

        /// <summary>
        /// The fields as an application/x-www-form-urlencoded body.
        /// </summary>
        internal HttpContent CreateContent()
        {
            return new FormUrlEncodedContent(m_Fields);
        }
    }
}
