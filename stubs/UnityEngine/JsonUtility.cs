// Stand-in for Unity's UnityEngine.JsonUtility: maps the public fields of an object to and from
// JSON with Newtonsoft. Properties are left out, as in the engine.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class JsonUtility
    {
        private static readonly JsonSerializerSettings s_Settings = new JsonSerializerSettings
        {
            ContractResolver = new FieldsOnlyResolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace
        };

        /// <summary>
        /// Null or empty text gives default(T); malformed JSON throws ArgumentException.
        /// </summary>
        public static T FromJson<T>(string json)
        {
            if (string.IsNullOrEmpty(json))
            {
                return default(T);
            }
            try
            {
                return JsonConvert.DeserializeObject<T>(json, s_Settings);
            }
            catch (JsonException ex)
            {
                throw new ArgumentException("JSON parse error: " + ex.Message, ex);
            }
        }

        public static string ToJson(object obj)
        {
            return JsonConvert.SerializeObject(obj, s_Settings);
        }

        private class FieldsOnlyResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                return base.GetSerializableMembers(objectType).Where(m => m is FieldInfo).ToList();
            }
        }
    }
}
