/*
 * Extends the Lua network module with fixed app endpoints (SMS, code validation, user info,
 * version check, table sync) and a listener registry through which results reach Lua. Most public
 * calls first check reachability and, when offline, notify a reply that holds only a state.
 * Otherwise they start a coroutine that posts a form, maps the outcome to one of the ERROR_ codes
 * and passes it to a callback. That callback builds a dictionary and calls Notify. Notify forwards
 * to the LuaEventEmitter, so Lua registers with AddListener under the event key it expects.
 * OnDestroy clears every listener.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using LuaInterface;
using Zenlarel.Modules;
using Zenlarel.Utilities;

namespace Zenlarel.Old
{
    /// <summary>
    /// Because Notify is overridden here, the base class's OnRequestCompleted also reaches this
    /// emitter, under kOnRequestCompleted. This class's own Get, Post and PostV2 report under
    /// ON_REQUEST_COMPLETED instead.
    /// </summary>
    public class NetworkManager : Zenlarel.Modules.NetworkManager
    {
        /// <summary>
        /// State codes sent as "state". 0 is success; the others mark an offline device, a network
        /// error, and an HTTP status other than 200.
        /// </summary>
        public const int ERROR_NONE = 0;
        public const int ERROR_NETWORK_UNREACHABLE = 100500;
        public const int ERROR_REQUEST = 100501;
        public const int ERROR_HTTP_STATUS = 100503;

        /// <summary>
        /// Event keys passed to Notify, and listeners must use the same strings. Sync uses ON_SYNC
        /// and Sync_v1 uses kOnSync.
        /// </summary>
        public const string ON_SYNC = "OnSync_";
        public const string kOnSync = "OnSync";
        public const string ON_SEND_SMS = "On_Send_Sms";
        public const string ON_VALIDATE_CODE = "On_Validate_Code";
        public const string ON_SUBMIT_USET_INFO = "On_Submit_User_Info";
        public const string ON_CHECK_VERSION = "On_Check_Version";
        public const string ON_REQUEST_COMPLETED = "On_Request_Completed";

        /// <summary>
        /// Last id handed out by NewRequestId; starts at 0.
        /// </summary>
        int m_RequestId;
        /// <summary>
        /// Ping timeout in seconds. PingConnect polls ten times per second, so 2 gives a limit of
        /// 20 polls.
        /// </summary>
        int m_Timeout = 2;

        /// <summary>
        /// Stays PingOk until PingConnect runs.
        /// </summary>
        PingState m_PingState = PingState.PingOk; // default

        /// <summary>
        /// Holds Lua listeners per event key; Notify forwards every reply here.
        /// </summary>
        LuaEventEmitter<LuaListenerItem> emitter = new LuaEventEmitter<LuaListenerItem>();

        /// <summary>
        /// Declared again, this hides the base Instance and asks the facade for this type. Code
        /// written against the base type still gets the base property.
        /// </summary>
        public static NetworkManager Instance
        {
            get
            {
                return AppFacade.Instance.GetModule<NetworkManager>();
            }
        }

        public PingState PingState { get { return m_PingState; } }

        public void SendSms(string mobile)
        {
            // When offline, CheckNetwork has already notified ON_SEND_SMS with only a state, so
            // nothing is sent.
            if (!CheckNetwork(ON_SEND_SMS))
            {
                return;
            }
            this.StartCoroutine(_SendSms(
                   mobile,
                   delegate (int state, string error, string data)
                   {
                       DynamicDictionary args = new DynamicDictionary();
                       args.set("state", state);
                       args.set("error", error);
                       args.set("data", data);
                       Notify(ON_SEND_SMS, args);
                   }));
        }

        /// <summary>
        /// Only status 200 counts as success, so 201 or 204 are reported as ERROR_HTTP_STATUS with
        /// the text "invalid response code 201". Error replies carry null data, and success replies
        /// carry a null error.
        /// </summary>
        private IEnumerator _SendSms(string mobile, Action<int, string, string> callback)
        {
            var url = string.Format("{0}/sms", SettingManager.Instance.apiUrl);
            var form = new WWWForm();
            form.AddField("mobile", mobile);
            var request = UnityWebRequest.Post(url, form);

            yield return request.Send();

            if (request.isNetworkError)
            {
                callback(ERROR_REQUEST, request.error, null);
            }
            else if (request.responseCode == 200)
            {
                callback(ERROR_NONE, null, request.downloadHandler.text);
            }
            else
            {
                callback(ERROR_HTTP_STATUS, string.Format("invalid response code {0}", request.responseCode), null);
            }
            request.Dispose();
        }

        public void ValidateCode(string mobile, string code)
        {
            if (!CheckNetwork(ON_VALIDATE_CODE))
            {
                return;
            }
            this.StartCoroutine(_ValidateCode(mobile, code,
                delegate (int state, string error, string data)
                {
                    DynamicDictionary args = new DynamicDictionary();
                    args.set("state", state);
                    args.set("error", error);
                    args.set("data", data);
                    Notify(ON_VALIDATE_CODE, args);
                }));
        }

        private IEnumerator _ValidateCode(string mobile, string code, Action<int, string, string> callback)
        {
            var url = string.Format("{0}/sms/validateCode", SettingManager.Instance.apiUrl);
            var form = new WWWForm();
            form.AddField("mobile", mobile);
            form.AddField("code", code);
            var request = UnityWebRequest.Post(url, form);
            yield return request.Send();

            if (request.isNetworkError)
            {
                // Unlike _SendSms, this reports string.Empty rather than null for the unused error
                // or data, so listeners see different empty values depending on the event.
                callback(ERROR_REQUEST, request.error, string.Empty);
            }
            else if (request.responseCode == 200)
            {
                callback(ERROR_NONE, string.Empty, request.downloadHandler.text);
            }
            else
            {
                callback(ERROR_HTTP_STATUS,
                     string.Format("invalid response code {0}", request.responseCode), string.Empty);
            }
            request.Dispose();
        }

        public void SubmitUserInfo(DynamicDictionary args)
        {
            if (!CheckNetwork(ON_SUBMIT_USET_INFO))
            {
                return;
            }
            this.StartCoroutine(_SubmitUserInfo(
                args,
                delegate (int state, string error, string data)
                {
                    DynamicDictionary resp = new DynamicDictionary();
                    resp.set("state", state);
                    resp.set("error", error);
                    resp.set("data", data);
                    Notify(ON_SUBMIT_USET_INFO, resp);
                }));
        }

        private IEnumerator _SubmitUserInfo(DynamicDictionary args, Action<int, string, string> callback)
        {
            var url = string.Format("{0}/weChat", SettingManager.Instance.apiUrl);
            var param_str = string.Empty;
            var form = new WWWForm();
            args.ForEach(delegate (string k, object v)
            {
                // Values go as their invariant text, e.g. 7 as "7". param_str is only built for
                // the log line below and keeps a trailing "&".
                form.AddField(k, Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture));
                param_str += k + "=" + v + "&";
            });
            Debug.Log(param_str);
            var request = UnityWebRequest.Post(url, form);
            yield return request.Send();

            if (request.isNetworkError)
            {
                callback(ERROR_REQUEST, request.error, string.Empty);
            }
            else if (request.responseCode == 200)
            {
                callback(ERROR_NONE, string.Empty, request.downloadHandler.text);
            }
            else
            {
                callback(ERROR_HTTP_STATUS,
                     string.Format("invalid response code {0}", request.responseCode), string.Empty);
            }
            request.Dispose();
        }

        public void Sync_v1(int accountId, string data, int requestId)
        {
            // When offline, the reply has state and requestId but no error or data, and it goes
            // out under kOnSync.
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                DynamicDictionary args = new DynamicDictionary();
                args.set("state", ERROR_NETWORK_UNREACHABLE);
                args.set("requestId", requestId);
                Notify(kOnSync, args);
                return;
            }
            this.StartCoroutine(_Sync_v1(accountId, data,
                delegate (int state, string error, string resp)
                {
                    DynamicDictionary args = new DynamicDictionary();
                    args.set("state", state);
                    args.set("error", error);
                    args.set("data", resp);
                    // requestId is captured from the call so the listener can match a reply to its
                    // request.
                    args.set("requestId", requestId);
                    Notify(kOnSync, args);
                }));
        }

        private IEnumerator _Sync_v1(int accountId, string data, Action<int, string, string> callback)
        {
            // Example: accountId 42 posts to "{apiUrl}/api/v1/update/42".
            var url = string.Format("{0}/api/v1/update/{1}", SettingManager.Instance.apiUrl, accountId);
            var form = new WWWForm();
            form.AddField("data", data);
            var request = UnityWebRequest.Post(url, form);
            // timeout is in seconds, so this request is aborted after 5 seconds; the other
            // requests here set none.
            request.timeout = 5;
            yield return request.Send();

            if (request.isNetworkError)
            {
                callback(ERROR_REQUEST, request.error, null);
            }
            else if (request.responseCode == 200)
            {
                callback(ERROR_NONE, null, request.downloadHandler.text);
            }
            else
            {
                callback(ERROR_HTTP_STATUS, string.Format("invalid response code {0}", request.responseCode), null);
            }
            request.Dispose();
        }

        public void Sync(int account_id, string table_name, int last_updated_at, string data)
        {
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                DynamicDictionary error_state = new DynamicDictionary();
                // table_name is included even when offline, so a listener on ON_SYNC can tell
                // which table the reply is for.
                error_state.set("table_name", table_name);
                error_state.set("state", ERROR_NETWORK_UNREACHABLE);
                Notify(ON_SYNC, error_state);
                return;
            }
            this.StartCoroutine(_Sync(account_id, table_name, last_updated_at, data,
            delegate (int state, string error, string resp)
            {
                DynamicDictionary args = new DynamicDictionary();
                args.set("table_name", table_name);
                args.set("state", state);
                args.set("error", error);
                args.set("data", resp);
                Notify(ON_SYNC, args);
            }));
        }

        private IEnumerator _Sync(int account_id, string table_name, int last_updated_at, string data,
            Action<int, string, string> callback)
        {
            // The table name is lowercased in the URL, e.g. "Users" posts to
            // "{apiUrl}/sync/users". The reply still carries the name as it was passed.
            var url = String.Format("{0}/sync/{1}", SettingManager.Instance.apiUrl, table_name.ToLower());
            Debug.Log(url);
            var form = new WWWForm();
            // WWWForm's int overload sends the numbers as text fields.
            form.AddField("account_id", account_id);
            form.AddField("last_updated_at", last_updated_at);
            form.AddField("data", data);
            Debug.Log("account_id:" + account_id + ", last_updated_at:" + last_updated_at + "data:" + data);

            var request = UnityWebRequest.Post(url, form);
            yield return request.Send();
            if (request.isNetworkError)
            {
                callback(ERROR_REQUEST, request.error, null);
            }
            else if (request.responseCode == 200)
            {
                callback(ERROR_NONE, null, request.downloadHandler.text);
            }
            else
            {
                callback(ERROR_HTTP_STATUS, String.Format("invalid response code {0}", request.responseCode), null);
            }
            request.Dispose();
        }

        public int NewRequestId()
        {
            // Increments before returning, so the first id is 1. Ids differ from the default
            // requestId 0 of Get and Post until the counter wraps.
            m_RequestId++;
            return m_RequestId;
        }

        /// <summary>
        /// Hides the base Get rather than overriding it. Calls through this type use _WrapUrl with
        /// i_apiUrl and report ON_REQUEST_COMPLETED. Calls through the base type use apiUrl and
        /// kOnRequestCompleted.
        /// </summary>
        public void Get(string uri, LuaTable headerData, int requestId = 0)
        {
            this.StartCoroutine(_Get(uri, headerData, requestId));
        }

        public void Post(string uri, LuaTable postData, LuaTable headerData, int requestId = 0)
        {
            this.StartCoroutine(_Post(uri, postData, headerData, requestId));
        }

        /// <summary>
        /// Same as Post, but relative URIs are resolved against i3_apiUrl.
        /// </summary>
        public void PostV2(string uri, LuaTable postData, LuaTable headerData, int requestId = 0)
        {
            this.StartCoroutine(_PostV2(uri, postData, headerData, requestId));
        }

        private IEnumerator _Get(string uri, LuaTable headerData, int requestId)
        {
            var url = _WrapUrl(uri);
            var req = UnityWebRequest.Get(url);
            // Same header rule as the base FillHeaders: useHttpContinue sets the flag from a
            // boolean, and every other value is cast to string.
            LuaDictTable headerData_ = headerData.ToDictTable();
            var headerEnumerator = headerData_.GetEnumerator();
            while (headerEnumerator.MoveNext())
            {
                var key = (string)headerEnumerator.Current.Key;
                if (key == "useHttpContinue") {
                    req.useHttpContinue = (bool)headerEnumerator.Current.Value;
                } else {
                    req.SetRequestHeader(key, (string)headerEnumerator.Current.Value);
                }
            }
            yield return req.Send();
            // Reply fields match the base OnRequestCompleted, but the key is ON_REQUEST_COMPLETED.
            DynamicDictionary resp = new DynamicDictionary();
            resp.set("requestId", requestId);
            resp.set("error", req.error);
            resp.set("isError", req.isNetworkError);
            resp.set("responseCode", (int)req.responseCode);
            resp.set("responseBody", req.downloadHandler != null ? req.downloadHandler.text : string.Empty);
            Notify(ON_REQUEST_COMPLETED, resp);
            req.Dispose();
        }

        private IEnumerator _Post(string uri, LuaTable postData, LuaTable headerData, int requestId)
        {
            var url = _WrapUrl(uri);
            var form = new WWWForm();
            LuaDictTable postData_ = postData.ToDictTable();
            var enumerator = postData_.GetEnumerator();
            while (enumerator.MoveNext())
            {
                Debug.Log(enumerator.Current.Key);
                Debug.Log(enumerator.Current.Value);
                // Unlike the base Post, keys are converted with ToString, so numeric Lua keys are
                // accepted. Each key and value is also logged.
                form.AddField(enumerator.Current.Key.ToString(), enumerator.Current.Value.ToString());
            }
            var req = UnityWebRequest.Post(url, form);
            LuaDictTable headerData_ = headerData.ToDictTable();
            var headerEnumerator = headerData_.GetEnumerator();
            while (headerEnumerator.MoveNext())
            {
                var key = (string)headerEnumerator.Current.Key;
                if (key == "useHttpContinue")
                {
                    req.useHttpContinue = (bool)headerEnumerator.Current.Value;
                }
                else
                {
                    req.SetRequestHeader(key, (string)headerEnumerator.Current.Value);
                }
            }
            yield return req.Send();
            DynamicDictionary resp = new DynamicDictionary();
            resp.set("requestId", requestId);
            resp.set("error", req.error);
            resp.set("isError", req.isNetworkError);
            resp.set("responseCode", (int)req.responseCode);
            resp.set("responseBody", req.downloadHandler != null ? req.downloadHandler.text : string.Empty);
            Notify(ON_REQUEST_COMPLETED, resp);
            req.Dispose();
        }

        private IEnumerator _PostV2(string uri, LuaTable postData, LuaTable headerData, int requestId)
        {
            var url = _WrapUrlV2(uri);
            var form = new WWWForm();
            LuaDictTable postData_ = postData.ToDictTable();
            var enumerator = postData_.GetEnumerator();
            while (enumerator.MoveNext())
            {
                Debug.Log(enumerator.Current.Key);
                Debug.Log(enumerator.Current.Value);
                form.AddField(enumerator.Current.Key.ToString(), enumerator.Current.Value.ToString());
            }
            var req = UnityWebRequest.Post(url, form);
            LuaDictTable headerData_ = headerData.ToDictTable();
            var headerEnumerator = headerData_.GetEnumerator();
            while (headerEnumerator.MoveNext())
            {
                var key = (string)headerEnumerator.Current.Key;
                if (key == "useHttpContinue")
                {
                    req.useHttpContinue = (bool)headerEnumerator.Current.Value;
                }
                else
                {
                    req.SetRequestHeader(key, (string)headerEnumerator.Current.Value);
                }
            }
            yield return req.Send();
            DynamicDictionary resp = new DynamicDictionary();
            resp.set("requestId", requestId);
            resp.set("error", req.error);
            resp.set("isError", req.isNetworkError);
            resp.set("responseCode", (int)req.responseCode);
            resp.set("responseBody", req.downloadHandler != null ? req.downloadHandler.text : string.Empty);
            Notify(ON_REQUEST_COMPLETED, resp);
            req.Dispose();
        }

        /// <summary>
        /// Same joining rule as the base WrapUrl, but against i_apiUrl, e.g. "base/" with "/x"
        /// gives "base/x".
        /// </summary>
        private string _WrapUrl(string uri)
        {
            string baseUrl = SettingManager.Instance.i_apiUrl;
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

        /// <summary>
        /// Same joining rule again, against i3_apiUrl.
        /// </summary>
        private string _WrapUrlV2(string uri)
        {
            string baseUrl = SettingManager.Instance.i3_apiUrl;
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

        public void CheckVersion()
        {
            if (!CheckNetwork(ON_CHECK_VERSION))
            {
                return;
            }
            this.StartCoroutine(_CheckVersion(
                   delegate (int state, string error, string data)
                   {
                       DynamicDictionary args = new DynamicDictionary();
                       args.set("state", state);
                       args.set("error", error);
                       args.set("data", data);
                       Notify(ON_CHECK_VERSION, args);
                   }));
        }

        private IEnumerator _CheckVersion(Action<int, string, string> callback)
        {
            var operation = FileHelper.Instance.LoadRemoteFile(SettingManager.Instance.versionUrl, -1f);
            yield return operation;
            // A failed load reports ERROR_REQUEST with the operation's message, and a finished one
            // reports ERROR_NONE with the text it read. There is no HTTP status branch here.
            if (!string.IsNullOrEmpty(operation.Error))
            {
                callback(ERROR_REQUEST, operation.Error, null);
            }
            else if (operation.IsDone())
            {
                callback(ERROR_NONE, null, operation.RequestTxt);
            }
        }

        /// <summary>
        /// Returns true unless the device reports NotReachable. In that case it notifies key with a
        /// reply holding only state = ERROR_NETWORK_UNREACHABLE and returns false, so callers
        /// simply return.
        /// </summary>
        private bool CheckNetwork(string key)
        {
            if (Application.internetReachability != NetworkReachability.NotReachable)
            {
                return true;
            }
            else
            {
                DynamicDictionary args = new DynamicDictionary();
                args.set("state", ERROR_NETWORK_UNREACHABLE);
                Notify(key, args);
                return false;
            }
        }

        public void TestConnection()
        {
        }

        IEnumerator PingConnect()
        {
            // PingIng marks a check in progress until the loop below ends.
            m_PingState = PingState.PingIng;
            Ping ping = new Ping("cdn.kidsapp.example");
            int frame = 0;
            // With m_Timeout 2 this is 20. frame is checked before it is incremented, so the check
            // gives up after the 22nd 0.1 second wait, about 2.2 seconds in.
            int requestCount = m_Timeout * 10;
            while (!ping.isDone)
            {
                yield return new WaitForSeconds(0.1f);
                if (frame > requestCount)
                {
                    frame = 0;
                    m_PingState = PingState.CanNotConnectServer;
                    yield break;
                }
                frame++;
            }
            if (ping.isDone)
            {
                // Reaching here means the ping finished within the limit, so the state goes back
                // to PingOk.
                m_PingState = PingState.PingOk;
            }
        }

        /// <summary>
        /// A listener is a function plus its Lua table. RemoveAllListeners drops every listener
        /// registered with that table.
        /// </summary>
        public void AddListener(string key, LuaFunction luaFunc, LuaTable luaTable)
        {
            emitter.AddListener(key, luaFunc, luaTable);
        }

        public void RemoveListener(string key, LuaFunction luaFunc, LuaTable luaTable)
        {
            emitter.RemoveListener(key, luaFunc, luaTable);
        }

        public void RemoveAllListeners(LuaTable luaTable)
        {
            emitter.RemoveAllListeners(luaTable);
        }

        public void Clear()
        {
            emitter.Clear();
        }

        public override void Notify(string key, DynamicDictionary args)
        {
            emitter.Notify(key, args);
        }

        /// <summary>
        /// Listeners are cleared when the component is destroyed, so later notifications reach none
        /// of them.
        /// </summary>
        void OnDestroy()
        {
            Clear();
        }
    }
}
