/*
 * Runs FileHelper.UpdateAsset end to end against the TestWorld server and checks what ends up
 * under resource/main. ServeRelease publishes a release whose files hold their own name and hash,
 * so a file's text shows which release it came from. RunUpdate waits for the update to finish, and
 * InMain and DownloadedList read back the installed files and the record of downloaded items. The
 * tests cover a first install with a zip to unpack, a later update by hash, resuming from the tmp
 * folder, rejected names, missing and failed downloads, the lower-level download operations, and
 * an upgrade driven by a full GameMain start.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using LuaInterface;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;
using Zenlarel;

namespace Game.Tests
{
    public class HotUpdateTests
    {
        /// <summary>
        /// Serves the app version and an asset list of the given files (name -> hash), each file
        /// holding its name and hash.
        /// </summary>
        static void ServeRelease(TestWorld world, string version, Dictionary<string, string> files)
        {
            // The anonymous items use the property names name, hash and size, which
            // AssetVersionList reads back when a test reopens the manifest.
            var items = new List<object>();
            foreach (var file in files)
            {
                // For example "b.txt" with hash "h1" is served as "b.txt h1", which is 8
                // characters, and that length is recorded as its size.
                string content = file.Key + " " + file.Value;
                world.Serve("1.0.0/" + file.Key, content);
                items.Add(new { name = file.Key, hash = file.Value, size = content.Length });
            }
            // Every file is served under "1.0.0/" whatever the version argument is; the version
            // only becomes the text of appVersion.json and the manifest's version field.
            world.Serve("1.0.0/appVersion.json", version);
            world.Serve("1.0.0/mainVersions.json", JsonConvert.SerializeObject(new { version, items }));
        }

        /// <summary>
        /// The progress handler is attached after UpdateAsset returns and appends each reported
        /// value; with a null list the values are dropped. A WaitFor that returns false fails the
        /// test.
        /// </summary>
        static AssetUpdateOperation RunUpdate(TestWorld world, List<float> progress = null)
        {
            AssetUpdateOperation op = FileHelper.Instance.UpdateAsset("appVersion.json", "mainVersions.json", world.Url + "1.0.0/");
            op.onChange += p => progress?.Add(p);
            Assert.True(TestWorld.WaitFor(op.IsDone));
            return op;
        }

        static string InMain(TestWorld world, string name)
        {
            return world.DataPath + "resource/main/" + name;
        }

        static AssetVersionList DownloadedList(TestWorld world)
        {
            return JsonConvert.DeserializeObject<AssetVersionList>(File.ReadAllText(InMain(world, "assetDownloadedVersions.json")));
        }

        [Fact]
        public void UpdateAssetDownloadsUnzipsAndMovesIntoTheMainResourcePath()
        {
            using (var world = TestWorld.WithFileModules())
            {
                ServeRelease(world, "1.0.1", new Dictionary<string, string> { { "lua/a.lua", "h1" }, { "b.txt", "h1" } });
                // The zip is written straight into the server folder, so it is served as
                // 1.0.0/pack.zip. The manifest that ServeRelease wrote is then read back, extended
                // and served again.
                string zip = world.ServerFolder + "/1.0.0/pack.zip";
                using (ZipArchive archive = ZipFile.Open(zip, ZipArchiveMode.Create))
                {
                    using (var writer = new StreamWriter(archive.CreateEntry("c.txt").Open()))
                    {
                        writer.Write("in the zip");
                    }
                    using (var writer = new StreamWriter(archive.CreateEntry("sub/deep.txt").Open()))
                    {
                        writer.Write("in a subfolder");
                    }
                }
                var list = JsonConvert.DeserializeObject<AssetVersionList>(File.ReadAllText(world.ServerFolder + "/1.0.0/mainVersions.json"));
                // The zip's size is its real byte length, while the text files' sizes are their
                // character counts.
                list.items.Add(new AssetVersionItem { name = "pack.zip", hash = "z1", size = (int)new FileInfo(zip).Length });
                world.Serve("1.0.0/mainVersions.json", JsonConvert.SerializeObject(list));
                var progress = new List<float>();

                AssetUpdateOperation op = RunUpdate(world, progress);

                Assert.Null(op.Error);
                Assert.Equal("lua/a.lua h1", File.ReadAllText(InMain(world, "lua/a.lua")));
                Assert.Equal("b.txt h1", File.ReadAllText(InMain(world, "b.txt")));
                // A zip is unpacked into a folder named after it without the extension, so
                // "pack.zip" becomes "pack/" and keeps its subfolders. The zip itself is removed
                // but still appears in the downloaded list, in manifest order.
                Assert.Equal("in the zip", File.ReadAllText(InMain(world, "pack/c.txt")));
                Assert.Equal("in a subfolder", File.ReadAllText(InMain(world, "pack/sub/deep.txt")));
                Assert.False(File.Exists(InMain(world, "pack.zip")));
                Assert.Equal("1.0.1", File.ReadAllText(InMain(world, "appVersion.json")));
                Assert.True(File.Exists(InMain(world, "mainVersions.json")));
                Assert.Equal(new[] { "lua/a.lua", "b.txt", "pack.zip" }, DownloadedList(world).items.ConvertAll(i => i.name));
                // Progress must report at least one value strictly between 0 and 1, and the last
                // value must equal 1 to three decimal places.
                Assert.Contains(progress, p => p > 0 && p < 1);
                Assert.Equal(1.0f, progress[progress.Count - 1], 3);
            }
        }

        [Fact]
        public void ANewerReleaseFetchesOnlyChangedHashesAndMergesTheDownloadedList()
        {
            using (var world = TestWorld.WithFileModules())
            {
                ServeRelease(world, "1.0.1", new Dictionary<string, string> { { "a.txt", "h1" }, { "b.txt", "h1" } });
                RunUpdate(world);
                // a.txt is overwritten locally so the test can tell whether it is downloaded
                // again. The injected old.txt entry checks that entries missing from the new
                // manifest survive the merge.
                File.WriteAllText(InMain(world, "a.txt"), "kept");
                var downloaded = DownloadedList(world);
                downloaded.items.Add(new AssetVersionItem { name = "old.txt", hash = "h0", size = 1 });
                File.WriteAllText(InMain(world, "assetDownloadedVersions.json"), JsonConvert.SerializeObject(downloaded));

                // In the new release a.txt keeps hash h1, b.txt changes to h2 and c.txt is new, so
                // only b.txt and c.txt should be fetched.
                ServeRelease(world, "1.0.2", new Dictionary<string, string> { { "a.txt", "h1" }, { "b.txt", "h2" }, { "c.txt", "h1" } });
                AssetUpdateOperation op = RunUpdate(world);

                Assert.Null(op.Error);
                Assert.Equal("kept", File.ReadAllText(InMain(world, "a.txt")));
                Assert.Equal("b.txt h2", File.ReadAllText(InMain(world, "b.txt")));
                Assert.Equal("c.txt h1", File.ReadAllText(InMain(world, "c.txt")));
                var names = DownloadedList(world).items.ConvertAll(i => i.name + ":" + i.hash);
                // The merge updates existing entries in place (b.txt to h2), keeps the unknown
                // old.txt where it was, and appends the new c.txt at the end.
                Assert.Equal(new[] { "a.txt:h1", "b.txt:h2", "old.txt:h0", "c.txt:h1" }, names);

                // The same app version again is not lower than the local one: nothing is loaded.
                File.WriteAllText(InMain(world, "b.txt"), "kept");
                Assert.Null(RunUpdate(world).Error);
                Assert.Equal("kept", File.ReadAllText(InMain(world, "b.txt")));
            }
        }

        [Fact]
        public void ATemporaryAppVersionOfTheSameReleaseResumesAndAnotherOverwrites()
        {
            using (var world = TestWorld.WithFileModules())
            {
                // The tmp folder records the same app version as the server (1.0.1) and holds a
                // 3-byte partial a.txt.tmp.
                ServeRelease(world, "1.0.1", new Dictionary<string, string> { { "a.txt", "h1" } });
                string temporary = world.DataPath + "tmp/";
                Directory.CreateDirectory(temporary);
                File.WriteAllText(temporary + "appVersion.json", "1.0.1");
                File.WriteAllText(temporary + "a.txt.tmp", "XXX");

                // The served text "a.txt h1" is 8 bytes; resuming at byte 3 appends "xt h1" after
                // the existing "XXX", giving "XXXxt h1".
                Assert.Null(RunUpdate(world).Error);
                // Resumed from the three bytes already there.
                Assert.Equal("XXXxt h1", File.ReadAllText(InMain(world, "a.txt")));

                ServeRelease(world, "1.0.2", new Dictionary<string, string> { { "a.txt", "h2" } });
                // The tmp version 1.0.0 differs from the served 1.0.2, so the partial file is
                // discarded and a.txt is downloaded whole.
                File.WriteAllText(temporary + "appVersion.json", "1.0.0");
                File.WriteAllText(temporary + "a.txt.tmp", "XXX");

                Assert.Null(RunUpdate(world).Error);
                Assert.Equal("a.txt h2", File.ReadAllText(InMain(world, "a.txt")));
            }
        }

        /// <summary>
        /// Each name climbs out through ".." segments or is absolute. Rejecting one item rejects
        /// the whole manifest: the error is Invalid and neither install nor resource is created.
        /// </summary>
        [Theory]
        [InlineData("../x")]
        [InlineData("lua/../../x")]
        [InlineData("/tmp/x")]
        public void ANameLeavingTheFoldersIsInvalidAndNothingIsDownloaded(string name)
        {
            using (var world = TestWorld.WithFileModules())
            {
                ServeRelease(world, "1.0.1", new Dictionary<string, string> { { "a.txt", "h1" } });
                world.Serve("1.0.0/mainVersions.json", "{\"version\":\"1.0.1\",\"items\":[{\"name\":\"a.txt\",\"hash\":\"h1\",\"size\":8},{\"name\":\"" + name + "\",\"hash\":\"e\",\"size\":4}]}");
                // Serving "x" gives the escaping name a real target, so a download that was
                // attempted would have left a file behind.
                world.Serve("x", "evil");

                AssetUpdateOperation op = RunUpdate(world);

                Assert.Equal(AssetUpdateOperation.Invalid, op.Error);
                Assert.False(Directory.Exists(world.DataPath + "install"));
                Assert.False(Directory.Exists(world.DataPath + "resource"));
                Assert.False(File.Exists(world.DataPath + "x"));
            }
        }

        [Fact]
        public void AMissingVersionFileIsNotFoundAndAFailedDownloadFailsWithoutRecordingIt()
        {
            using (var world = TestWorld.WithFileModules())
            {
                // When nothing is served, the missing appVersion.json gives NotFound.
                Assert.Equal(AssetUpdateOperation.NotFound, RunUpdate(world).Error);

                // With the app version present but no manifest, the result is still NotFound and
                // the message names the asset version.
                world.Serve("1.0.0/appVersion.json", "1.0.1");
                AssetUpdateOperation op = RunUpdate(world);
                Assert.Equal(AssetUpdateOperation.NotFound, op.Error);
                Assert.Contains("asset version", op.Message);

                ServeRelease(world, "1.0.1", new Dictionary<string, string> { { "a.txt", "h1" } });
                // The manifest lists a.txt but the file is gone, so the update fails. Neither
                // appVersion.json nor the downloaded list is written, so a later run tries again.
                File.Delete(world.ServerFolder + "/1.0.0/a.txt");
                op = RunUpdate(world);
                Assert.Equal(AssetUpdateOperation.Fail, op.Error);
                Assert.False(File.Exists(InMain(world, "appVersion.json")));
                Assert.False(File.Exists(InMain(world, "assetDownloadedVersions.json")));

                // Nor is a downloaded file that cannot be moved into place.
                world.Serve("1.0.0/a.txt", "a.txt h1");
                // A directory at a.txt's target path stops the downloaded file from being moved
                // into place.
                Directory.CreateDirectory(InMain(world, "a.txt"));
                Assert.Equal(AssetUpdateOperation.Fail, RunUpdate(world).Error);
                Assert.False(File.Exists(InMain(world, "assetDownloadedVersions.json")));
            }
        }

        [Fact]
        public void DownloadsFailWhenAnyFileFailsAndStartAgainWhenTheServerSendsTheWholeFile()
        {
            using (var world = TestWorld.WithFileModules())
            {
                // Without early stop the other files still come, but the failure is reported.
                world.Serve("1.0.0/a.txt", "a");
                // The arguments are the tmp folder, the ".tmp" suffix, the install folder, an
                // empty string and the base URL. Start is called first, then Update is polled
                // until it returns false.
                var multi = new AssetMultiHttpDownloadOperation(world.DataPath + "tmp", ".tmp", world.DataPath + "install", string.Empty, world.Url + "1.0.0/");
                multi.AddFile(new AssetMultiHttpDownloadOperation.FileItem { fileName = "a.txt", fileSize = 1 });
                multi.AddFile(new AssetMultiHttpDownloadOperation.FileItem { fileName = "none.txt", fileSize = 1 });
                multi.Start();
                Assert.True(TestWorld.WaitFor(() => !multi.Update()));
                Assert.Equal("Failed download", multi.Error);
                // a.txt is still installed even though none.txt failed.
                Assert.True(File.Exists(world.DataPath + "install/a.txt"));

                // A resumed file whose range the server ignores is written from its start.
                File.WriteAllText(world.DataPath + "tmp/r.tmp", "abc");
                // The 3 bytes "abc" already in r.tmp are dropped instead of being kept in front,
                // so the result is the 10-byte body alone.
                var single = new AssetHttpDownloadOperation(world.Answer("0123456789", "whole") + "r", world.DataPath + "tmp/r.tmp", world.DataPath + "install/r");
                single.Start();
                Assert.True(TestWorld.WaitFor(single.IsDone));
                Assert.Null(single.Error);
                Assert.Equal("0123456789", File.ReadAllText(world.DataPath + "install/r"));
            }
        }

        [Fact]
        public void UpgradingEmptiesTheMainPathForANewAppVersionAndUpdatesTheStartScene()
        {
            // A plain TestWorld is used here because GameMain performs the whole start itself.
            using (var world = new TestWorld())
            {
                // With start scene "Level1" the test expects the lowercased files v_level1.json
                // and version/scene_level1.json. The finally block restores "{}" so later tests
                // are unaffected.
                IOSToUnity.InitParams = "{\"StartSceneName\":\"Level1\"}";
                try
                {
                    world.Serve("1.0.0/v_level1.json", "1.0.1");
                    world.Serve("1.0.0/version/scene_level1.json", "{\"version\":\"1.0.1\",\"items\":[{\"name\":\"lua/Main.lua\",\"hash\":\"h1\",\"size\":44}]}");
                    // MainRan is defined only inside Main, so it exists only once Main has
                    // actually run.
                    world.Serve("1.0.0/lua/Main.lua", "function Main() function MainRan() end end");
                    Directory.CreateDirectory(world.DataPath + "resource/main");
                    File.WriteAllText(world.DataPath + "resource/main/stale.txt", "from 0.9");
                    // A stored AppVersion of 0.9, different from the app's 1.0.0, makes the start
                    // empty resource/main (stale.txt disappears) and store 1.0.0.
                    PlayerPrefs.SetString("AppVersion", "0.9");
                    new GameObject("Main Camera").AddComponent<Camera>();
                    GameMain gameMain = new GameObject("GameMain").AddComponent<GameMain>();

                    Assert.True(TestWorld.WaitFor(() => gameMain.GetComponent<GameState_Ready>() != null, 60));
                    Assert.False(File.Exists(world.DataPath + "resource/main/stale.txt"));
                    Assert.Equal("1.0.0", PlayerPrefs.GetString("AppVersion", string.Empty));
                    Assert.Equal("1.0.1", File.ReadAllText(world.DataPath + "resource/main/v_level1.json"));
                    Assert.True(File.Exists(world.DataPath + "resource/main/version/scene_level1.json"));
                    Assert.True(TestWorld.WaitFor(() => LuaClient.GetMainState().GetFunction("MainRan") != null));
                }
                finally
                {
                    IOSToUnity.InitParams = "{}";
                }
            }
        }
    }
}
