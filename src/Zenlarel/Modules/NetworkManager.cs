/*
 * Sends HTTP requests on behalf of Lua and reports each result as a dictionary through Notify.
 * Get, Post, Put and Delete each start a coroutine that works in four steps. It resolves the URI
 * against the configured API base with WrapUrl and applies the Lua header table with FillHeaders.
 * It then waits for the send and hands the request to OnRequestCompleted, which posts the reply
 * under kOnRequestCompleted and disposes the request. Notify does nothing here, so results reach
 * listeners only through a subclass that overrides it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using LuaInterface;
using Zenlarel.Utilities;

namespace Zenlarel.Modules
{
    public class NetworkManager : Module
    {
        public const string kOnRequestCompleted = "kOnRequestCompleted";
 
        public static NetworkManager Instance {
            get {
                return AppFacade.Instance.GetModule<NetworkManager>();
            }
        }

        /// <summary>
        /// requestId is copied into the reply so the caller can match it; it defaults to 0.
        /// </summary>
        public void Get(string uri, LuaTable headerData, int requestId = 0)
        {
            this.StartCoroutine(_Get(uri, headerData, requestId));
        }

        public void Post(string uri, LuaTable postData, LuaTable headerData, int requestId = 0)
        {
            this.StartCoroutine(_Post(uri, postData, headerData, requestId));
        }

        public void Put(string uri, string putData, LuaTable headerData, int requestId = 0)
        {
            this.StartCoroutine(_Put(uri, putData, headerData, requestId));
        }

        public void Delete(string uri, LuaTable headerData, int requestId = 0)
        {
            this.StartCoroutine(_Delete(uri, headerData, requestId));
        }

        public bool IsNetworkReachable()
        {
            // Counts both carrier data and local network as reachable; only NotReachable gives
            // false.
            return Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork
                || Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork;
        }

        public PingOperation Ping(string url = null, float timeout = 2)
        {
            return ResourceDownloader.Instance.Ping(url, timeout);
        }

        private IEnumerator _Get(string uri, LuaTable headerData, int requestId)
        {
            var url = WrapUrl(uri);
            var request = UnityWebRequest.Get(url);

            FillHeaders(request, headerData);

            yield return request.SendWebRequest();

            OnRequestCompleted(request, requestId);
        }

        private IEnumerator _Post(string uri, LuaTable postData, LuaTable headerData, int requestId)
        {
            var url = WrapUrl(uri);

            var form = new WWWForm();
            // Post fields come from the Lua table. Keys must be strings, as they are cast, and
            // values are sent as their ToString text, e.g. 3 as "3".
            LuaDictTable postDataDict = postData.ToDictTable();
            foreach (DictionaryEntry entry in postDataDict)
            {
                form.AddField((string)entry.Key, entry.Value.ToString());
            }
            var request = UnityWebRequest.Post(url, form);

            FillHeaders(request, headerData);

            yield return request.SendWebRequest();

            OnRequestCompleted(request, requestId);
        }

        private IEnumerator _Put(string uri, string putData, LuaTable headerData, int requestId)
        {
            var url = WrapUrl(uri);

            var request = UnityWebRequest.Put(url, putData);

            FillHeaders(request, headerData);

            yield return request.SendWebRequest();

            OnRequestCompleted(request, requestId);
        }

        private IEnumerator _Delete(string uri, LuaTable headerData, int requestId)
        {
            var url = WrapUrl(uri);

            var request = UnityWebRequest.Delete(url);

            FillHeaders(request, headerData);

            yield return request.SendWebRequest();

            OnRequestCompleted(request, requestId);
        }

        protected void FillHeaders(UnityWebRequest req, LuaTable headerData)
        {
            // useHttpContinue is not sent as a header. It sets the request's flag instead and must
            // hold a Lua boolean. Every other value must be a string, since it is cast before
            // SetRequestHeader.
            LuaDictTable headerDict = headerData.ToDictTable();
            foreach (DictionaryEntry entry in headerDict)
            {
                string key = (string)entry.Key;
                if (key.Equals("useHttpContinue"))
                {
                    req.useHttpContinue = (bool)entry.Value;
                }
                else
                {
                    req.SetRequestHeader(key, (string)entry.Value);
                }
            }
        }

        /// <summary>
        /// Reports a result to the listeners; the registered subclass holds them.
        /// </summary>
        public virtual void Notify(string key, DynamicDictionary args)
        {
        }

        protected void OnRequestCompleted(UnityWebRequest req, int reqId)
        {
            // The reply holds requestId, error, and isError, which is true only for network
            // errors; HTTP error codes show up in responseCode. responseCode is narrowed from long
            // to int. responseBody is empty when there is no download handler, as for a request
            // made by UnityWebRequest.Delete.
            DynamicDictionary rep = new DynamicDictionary();
            rep.set("requestId", reqId);
            rep.set("error", req.error);
            rep.set("isError", req.isNetworkError);
            rep.set("responseCode", (int)req.responseCode);
            rep.set("responseBody", req.downloadHandler != null ? req.downloadHandler.text : string.Empty);
            Notify(kOnRequestCompleted, rep);
            // Reported, so the request is released.
            req.Dispose();
        }

        protected string WrapUrl(string uri)
        {
            // Absolute http or https URIs pass through unchanged. Otherwise the URI is appended to
            // apiUrl, dropping one slash when both sides have it: base "base/" with "/items" gives
            // "base/items".
            string baseUrl = SettingManager.Instance.apiUrl;
            if (uri.StartsWith("https://") || uri.StartsWith("http://"))   // Absolute
            {
                // Ignore
            }
            else if (baseUrl.EndsWith("/") && uri.StartsWith("/"))
            {
                uri = baseUrl + uri.Substring(1);
            }
            else
            {
                uri = baseUrl + uri;
            }
            return uri;
        }
    }
}
