/*
 * Drives the NetworkManager from the Old namespace against the local server of a TestWorld. Each
 * test builds a Script, which registers the module and a Lua listener, then calls a request or
 * account method. It then pumps frames until the listener has fired and checks the event key and
 * argument dictionary it got. Answers read through Echo are JSON holding the path, body and
 * headers the server received, so the checks see exactly what was sent. Results pile up across
 * calls within one test, so waits take running totals and results are indexed in call order.
 */
using System;
using System.Collections.Generic;
using LuaInterface;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;
using Zenlarel;
using Zenlarel.Modules;
using NetworkManager = Zenlarel.Old.NetworkManager;

namespace Game.Tests
{
    public class NetworkTests
    {
        /// <summary>
        /// The registered manager; a Lua listener onEvent(self, key, args) adds to Results.
        /// </summary>
        class Script : IDisposable
        {
            /// <summary>
            /// Set once in the constructor, after the settings and FileHelper are added; every
            /// listener and request call in a test goes through this one module instance.
            /// </summary>
            public readonly NetworkManager Manager;
            /// <summary>
            /// One Lua state per Script holds the owner and other tables and the onEvent function;
            /// Dispose closes it at the end of each test's using block.
            /// </summary>
            public readonly LuaState State = new LuaState();
            /// <summary>
            /// Filled in arrival order by the C# callback handed to setcb; owner is the name field
            /// of the table the listener was registered with, so a test can tell which listener
            /// fired.
            /// </summary>
            public readonly List<(string owner, string key, DynamicDictionary args)> Results = new List<(string, string, DynamicDictionary)>();

            public Script(TestWorld world)
            {
                // Settings are added before any module, and tests later overwrite their URL
                // entries through SetUrl and expect requests to follow.
                world.AddSettings();
                AppFacade.Instance.AddModule<FileHelper>();
                Manager = AppFacade.Instance.AddModule<NetworkManager>();
                // The chunk keeps the callback in the global cb, and onEvent has the method shape
                // self, key, args, so the manager calls it with the registering table as self and
                // the table's name is forwarded.
                State.DoString(@"
                    function setcb(f) cb = f end
                    function onEvent(self, key, args) cb(self.name, key, args) end
                    owner = { name = 'owner' }
                    other = { name = 'other' }
                ");
                // Hands the lambda to Lua as cb; until this runs, onEvent would call a nil global.
                State.GetFunction("setcb").Call(new Action<string, string, DynamicDictionary>((owner, key, args) => Results.Add((owner, key, args))));
            }

            /// <summary>
            /// Fetched anew on each call; the listener test relies on a refetched function still
            /// naming the listener registered earlier.
            /// </summary>
            public LuaFunction Function(string name = "onEvent")
            {
                return State.GetFunction(name);
            }

            public LuaTable Table(string chunk)
            {
                // Evaluates a Lua table constructor by assigning it to the global t, so each call
                // replaces t; callers keep the returned reference rather than reading t again.
                State.DoString("t = " + chunk);
                return State.GetTable("t");
            }

            public void Listen(string table, params string[] keys)
            {
                foreach (string key in keys)
                {
                    // Registers onEvent with the named global table once per key; in the listener
                    // test "k" given twice for owner still yields one call per notify, so a
                    // repeated key, function and table does not fire twice.
                    Manager.AddListener(key, Function(), State.GetTable(table));
                }
            }

            /// <summary>
            /// Runs frames until count results came, and returns the last one's args.
            /// </summary>
            public DynamicDictionary Wait(int count = 1)
            {
                // Count is a running total for the whole test, so the third request waits for 3;
                // WaitFor gets 15 as its limit, and a false return fails the test instead of
                // hanging it.
                Assert.True(TestWorld.WaitFor(() => Results.Count >= count, 15));
                return Results[Results.Count - 1].args;
            }

            /// <summary>
            /// The stand-in server's echo of a request, from the next result.
            /// </summary>
            public JObject Echo(string field = "responseBody")
            {
                // Waits for exactly one result beyond those already recorded, pairing each Echo
                // with the single request just sent, then parses the chosen string field as JSON:
                // responseBody for plain requests, data for account calls.
                return JObject.Parse((string)Wait(Results.Count + 1)[field]);
            }

            public void Dispose()
            {
                State.Dispose();
            }
        }

        static void SetUrl(string key, string url)
        {
            // Writes straight into the shared settings JSON, so the new URL holds for every later
            // request in the same TestWorld.
            SettingManager.Instance.JsonObject[key] = url;
        }

        [Fact]
        public void RequestsReportWhatTheServerAnswered()
        {
            using (var world = new TestWorld())
            using (var script = new Script(world))
            {
                var nm = script.Manager;
                // Both completion keys are needed: Get, Post and PostV2 report under
                // ON_REQUEST_COMPLETED, while Put reports under kOnRequestCompleted of the Modules
                // NetworkManager.
                script.Listen("owner", NetworkManager.ON_REQUEST_COMPLETED, Zenlarel.Modules.NetworkManager.kOnRequestCompleted);
                // Empty Lua table passed wherever headers or a form are not needed.
                var none = script.Table("{}");

                // An absolute URL to a path that is not served still completes, with code 404 and
                // isError false, so an HTTP error status is not counted as an error here.
                nm.Get(world.Url + "hello.txt", none, nm.NewRequestId());
                DynamicDictionary got = script.Wait(1);
                // NewRequestId gives 1 on a fresh manager and 2 on the next call.
                Assert.Equal(1, got["requestId"]);
                Assert.Equal(404, got["responseCode"]);
                Assert.False((bool)got["isError"]);

                world.Serve("i_api/hello.txt", "hi");
                // A relative path gets the i_api base, so /hello.txt is fetched from
                // i_api/hello.txt, which is served now.
                nm.Get("/hello.txt", none, nm.NewRequestId());
                got = script.Wait(2);
                Assert.Equal(2, got["requestId"]);
                Assert.Equal(200, got["responseCode"]);
                Assert.Equal("hi", got["responseBody"]);
                Assert.Equal(NetworkManager.ON_REQUEST_COMPLETED, script.Results[1].key);

                // The form table is sent URL-encoded: mobile = '123' arrives as mobile=123 at
                // /i_api/form; the request id 3 is passed directly.
                nm.Post("/form", script.Table("{ mobile = '123' }"), none, 3);
                JObject echo = script.Echo();
                Assert.Equal("/i_api/form", (string)echo["path"]);
                Assert.Equal("mobile=123", (string)echo["body"]);

                nm.PostV2("/v2", script.Table("{ n = 5 }"), none, 4);
                Assert.Equal("n=5", (string)script.Echo()["body"]);

                // The inherited calls: apiUrl, kOnRequestCompleted, through the same listeners.
                nm.Put("/put", "put-body", none, 5);
                // Put goes to apiUrl rather than the i_api base, so the echoed path is /put, and
                // its string body arrives unchanged.
                echo = script.Echo();
                Assert.Equal("/put", (string)echo["path"]);
                Assert.Equal("put-body", (string)echo["body"]);
                // Results[4] is the fifth result, the Put's.
                Assert.Equal(Zenlarel.Modules.NetworkManager.kOnRequestCompleted, script.Results[4].key);

                nm.Delete("/del", none, 6);
                // Sixth result overall, carrying the id 6 that was passed in.
                got = script.Wait(6);
                Assert.Equal(200, got["responseCode"]);
                Assert.Equal(6, got["requestId"]);
            }
        }

        [Fact]
        public void RelativePathsJoinTheBaseWithOneSlashAndAbsoluteOnesPassThrough()
        {
            using (var world = new TestWorld())
            using (var script = new Script(world))
            {
                script.Listen("owner", NetworkManager.ON_REQUEST_COMPLETED, Zenlarel.Modules.NetworkManager.kOnRequestCompleted);
                var none = script.Table("{}");
                // Both bases end in a slash; the assertions below trace how each call joins a path
                // to its base.
                SetUrl("i_apiUrl", world.Url + "i_api/");
                SetUrl("apiUrl", world.Url + "api/");

                // "/a" after ".../i_api/" gives /i_api/a, with one slash between them.
                script.Manager.Post("/a", none, none);
                Assert.Equal("/i_api/a", (string)script.Echo()["path"]);
                script.Manager.PostV2("/v2", none, none);
                // PostV2 uses an i3_api base rather than the i_apiUrl set above, and a leading
                // slash gives /i3_api/v2.
                Assert.Equal("/i3_api/v2", (string)script.Echo()["path"]);
                script.Manager.Post("b", none, none);
                // Post adds the missing slash: "b" gives /i_api/b.
                Assert.Equal("/i_api/b", (string)script.Echo()["path"]);
                script.Manager.PostV2("c", none, none);
                // PostV2 adds no slash: "c" is appended straight, giving /i3_apic.
                Assert.Equal("/i3_apic", (string)script.Echo()["path"]);
                script.Manager.Put("/d", "", none);
                // Put joins apiUrl ".../api/" and "/d" into /api/d.
                Assert.Equal("/api/d", (string)script.Echo()["path"]);
                script.Manager.Post(world.Url + "abs", none, none);
                // A full URL is used as given, so the path is just /abs.
                Assert.Equal("/abs", (string)script.Echo()["path"]);
            }
        }

        [Fact]
        public void HeaderTablesSetHeadersAndUseHttpContinueSetsTheFlag()
        {
            using (var world = new TestWorld())
            using (var script = new Script(world))
            {
                script.Listen("owner", NetworkManager.ON_REQUEST_COMPLETED, Zenlarel.Modules.NetworkManager.kOnRequestCompleted);
                var form = script.Table("{ a = '1' }");

                // useHttpContinue is read as a flag and not sent as a header; false leaves no
                // Expect header, while X-Token is copied through.
                script.Manager.Post("/h", form, script.Table("{ ['X-Token'] = 'abc', useHttpContinue = false }"));
                JObject headers = (JObject)script.Echo()["headers"];
                Assert.Equal("abc", (string)headers["X-Token"]);
                Assert.Null(headers["useHttpContinue"]);
                Assert.Null(headers["Expect"]);

                // This header table has no useHttpContinue, and PostV2 then sends Expect:
                // 100-continue, so the flag is on unless set false.
                script.Manager.PostV2("/h", form, script.Table("{ ['X-Other'] = 'b' }"));
                headers = (JObject)script.Echo()["headers"];
                Assert.Equal("b", (string)headers["X-Other"]);
                Assert.Equal("100-continue", (string)headers["Expect"]);

                // The inherited calls fill headers the same way.
                script.Manager.Put("/h", "", script.Table("{ ['X-Token'] = 'put', useHttpContinue = false }"));
                headers = (JObject)script.Echo()["headers"];
                Assert.Equal("put", (string)headers["X-Token"]);
                Assert.Null(headers["Expect"]);
            }
        }

        [Fact]
        public void AccountAndSyncCallsPostToApiUrlAndReportTheAnswer()
        {
            using (var world = new TestWorld())
            using (var script = new Script(world))
            {
                var nm = script.Manager;
                // Five keys are listened to because Sync reports under ON_SYNC while Sync_v1
                // reports under kOnSync.
                script.Listen("owner", NetworkManager.ON_SEND_SMS, NetworkManager.ON_VALIDATE_CODE,
                    NetworkManager.ON_SUBMIT_USET_INFO, NetworkManager.ON_SYNC, NetworkManager.kOnSync);

                nm.SendSms("138");
                // Account calls carry the echo in data rather than responseBody and post to apiUrl
                // paths such as /sms; state ERROR_NONE marks success.
                JObject echo = script.Echo("data");
                Assert.Equal("/sms", (string)echo["path"]);
                Assert.Equal("mobile=138", (string)echo["body"]);
                Assert.Equal(NetworkManager.ERROR_NONE, script.Results[0].args["state"]);

                nm.ValidateCode("138", "42");
                Assert.Equal("mobile=138&code=42", (string)script.Echo("data")["body"]);

                // The body keeps insertion order: nickname then age gives nickname=bo&age=7.
                var info = new DynamicDictionary();
                info.set("nickname", "bo");
                info.set("age", 7);
                nm.SubmitUserInfo(info);
                echo = script.Echo("data");
                Assert.Equal("/weChat", (string)echo["path"]);
                Assert.Equal("nickname=bo&age=7", (string)echo["body"]);

                // The table name is lower-cased into the path (Users gives /sync/users), data is
                // URL-encoded ([1] becomes %5B1%5D), and the unchanged name comes back as
                // table_name.
                nm.Sync(7, "Users", 100, "[1]");
                echo = script.Echo("data");
                Assert.Equal("/sync/users", (string)echo["path"]);
                Assert.Equal("account_id=7&last_updated_at=100&data=%5B1%5D", (string)echo["body"]);
                Assert.Equal(NetworkManager.ON_SYNC, script.Results[3].key);
                Assert.Equal("Users", script.Results[3].args["table_name"]);

                // Sync_v1 puts the account id into the path, /api/v1/update/7, and returns the
                // request id 9 it was given.
                nm.Sync_v1(7, "x", 9);
                Assert.Equal("/api/v1/update/7", (string)script.Echo("data")["path"]);
                Assert.Equal(NetworkManager.kOnSync, script.Results[4].key);
                Assert.Equal(9, script.Results[4].args["requestId"]);
            }
        }

        [Fact]
        public void StateCodesTellOfflineTransportErrorAndHttpStatus()
        {
            using (var world = new TestWorld())
            using (var script = new Script(world))
            {
                var nm = script.Manager;
                script.Listen("owner", NetworkManager.ON_SEND_SMS, NetworkManager.ON_VALIDATE_CODE, NetworkManager.ON_SUBMIT_USET_INFO,
                    NetworkManager.ON_SYNC, NetworkManager.kOnSync, NetworkManager.ON_CHECK_VERSION);

                // Offline: reported at once, before any request could be sent.
                Application.internetReachability = NetworkReachability.NotReachable;
                Assert.False(nm.IsNetworkReachable());
                nm.SendSms("1");
                nm.ValidateCode("1", "2");
                nm.SubmitUserInfo(new DynamicDictionary());
                nm.Sync(1, "T", 0, "");
                nm.Sync_v1(1, "", 5);
                nm.CheckVersion();
                // All six reports arrive synchronously, so no wait is needed, and each still
                // carries its own fields such as table_name and requestId.
                Assert.Equal(6, script.Results.Count);
                Assert.All(script.Results, r => Assert.Equal(NetworkManager.ERROR_NETWORK_UNREACHABLE, r.args["state"]));
                Assert.Equal("T", script.Results[3].args["table_name"]);
                Assert.Equal(5, script.Results[4].args["requestId"]);

                Application.internetReachability = NetworkReachability.ReachableViaCarrierDataNetwork;
                Assert.True(nm.IsNetworkReachable());

                // The stand-in server answers a host name it does not serve with 404.
                SetUrl("apiUrl", world.Url.Replace("127.0.0.1", "localhost").TrimEnd('/'));
                nm.SendSms("1");
                // Seventh result overall, counting the six offline ones.
                DynamicDictionary got = script.Wait(7);
                Assert.Equal(NetworkManager.ERROR_HTTP_STATUS, got["state"]);
                Assert.Equal("invalid response code 404", got["error"]);
                // Nothing listens on port 1.
                SetUrl("apiUrl", "http://127.0.0.1:1");
                nm.Sync_v1(1, "", 6);
                // A connection that cannot be made yields ERROR_REQUEST, kept apart from the
                // ERROR_HTTP_STATUS of a 404.
                Assert.Equal(NetworkManager.ERROR_REQUEST, script.Wait(8)["state"]);
            }
        }

        [Fact]
        public void CheckVersionReportsTheVersionFileText()
        {
            using (var world = new TestWorld())
            using (var script = new Script(world))
            {
                // versionUrl is chosen by GameMain's tv flag; an inactive GameMain never starts.
                var host = new GameObject("Host");
                host.SetActive(false);
                host.AddComponent<GameMain>();
                // The file sits at the server root, and CheckVersion hands back its raw text in
                // data, not parsed JSON.
                world.Serve("version.json", "{\"version\":\"2.3.4\"}");
                script.Listen("owner", NetworkManager.ON_CHECK_VERSION);

                script.Manager.CheckVersion();
                Assert.Equal("{\"version\":\"2.3.4\"}", script.Wait()["data"]);
                Assert.Equal(NetworkManager.ERROR_NONE, script.Results[0].args["state"]);
            }
        }

        [Fact]
        public void PingCompletesOnAReplyAndFailsAfterItsTimeout()
        {
            using (var world = new TestWorld(false))
            {
                // With no Script here, the facade is initialized by hand with a GameObject before
                // the module is added.
                AppFacade.Instance.Initialize(new GameObject("GameMain"));
                var nm = AppFacade.Instance.AddModule<NetworkManager>();

                PingOperation ping = nm.Ping("127.0.0.1", 5);
                Assert.True(TestWorld.WaitFor(() => ping.IsDone(), 10));
                Assert.Null(ping.Error);

                // The .invalid top-level domain is reserved and never resolves; with a 0.5 timeout
                // the ping is not done within 0.3 but is within 5, and then its Error is "fail".
                ping = nm.Ping("no-such-host.invalid", 0.5f);
                Assert.False(TestWorld.WaitFor(() => ping.IsDone(), 0.3f));
                Assert.True(TestWorld.WaitFor(() => ping.IsDone(), 5));
                Assert.Equal("fail", ping.Error);
            }
        }

        [Fact]
        public void ListenersAreKeyFunctionAndTableTogether()
        {
            using (var world = new TestWorld(false))
            using (var script = new Script(world))
            {
                var nm = script.Manager;
                var args = new DynamicDictionary();
                // owner listens to k twice and other to k and j; notifying k still calls each
                // table once, in registration order.
                script.Listen("owner", "k", "k");
                script.Listen("other", "k", "j");

                nm.Notify("k", args);
                Assert.Equal(new[] { ("owner", "k"), ("other", "k") }, script.Results.ConvertAll(r => (r.owner, r.key)));
                // The args dictionary reaches Lua and comes back as the same object, not a copy.
                Assert.Same(args, script.Results[0].args);

                // The same function and table, fetched again, name the same listener.
                nm.RemoveListener("k", script.Function(), script.State.GetTable("owner"));
                // owner never listened to j, so this removal changes nothing.
                nm.RemoveListener("j", script.Function(), script.State.GetTable("owner"));
                script.State.DoString("function otherEvent(self, key, args) end");
                // Same key and table but a different function: other's k listener stays, so a
                // listener matches only when all three parts agree.
                nm.RemoveListener("k", script.Function("otherEvent"), script.State.GetTable("other"));
                script.Results.Clear();
                nm.Notify("k", args);
                nm.Notify("j", args);
                Assert.Equal(new[] { ("other", "k"), ("other", "j") }, script.Results.ConvertAll(r => (r.owner, r.key)));

                script.Listen("owner", "k");
                // Removes every key for that table, so other's k and j both go, while owner's new
                // k listener stays.
                nm.RemoveAllListeners(script.State.GetTable("other"));
                script.Results.Clear();
                nm.Notify("k", args);
                nm.Notify("j", args);
                Assert.Equal(new[] { ("owner", "k") }, script.Results.ConvertAll(r => (r.owner, r.key)));

                // Clear drops the remaining listener; Results already held one entry and still
                // holds just one.
                nm.Clear();
                nm.Notify("k", args);
                Assert.Single(script.Results);
            }
        }
    }
}
