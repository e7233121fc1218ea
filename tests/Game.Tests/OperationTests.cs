/*
 * Drives the asset and file operations the modules run: module updates, HTTP downloads, per-item
 * file downloads, unzips, queues and file loads. Each is started with Start and then given Update
 * once a frame until Update returns false. The tests then check Error, Message, Progress and the
 * files left on disk. Module updates read a served JSON list of items with name, hash and size,
 * fetch what changed through the temporary path, and move the files and the list into the module
 * resource folder. Downloads resume from a .tmp file before installing, and unzips drop entries
 * whose names leave their folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;
using Zenlarel;
using Zenlarel.Modules;
using HttpDownload = Zenlarel.Modules.AssetHttpDownloadOperation;

namespace Game.Tests
{
    public class OperationTests
    {
        /// <summary>
        /// Drives an operation as the modules do: Update once a frame until it returns false.
        /// </summary>
        static void Drive(Func<bool> update)
        {
            // WaitFor is called with no limit here, so it uses its own; an operation that never
            // finishes fails the assert instead of hanging.
            Assert.True(TestWorld.WaitFor(() => !update()));
        }

        static void WriteZip(string path, Dictionary<string, string> entries)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            // ZipArchiveMode.Create refuses an existing file, so any archive left by an earlier
            // call is deleted first.
            File.Delete(path);
            using (ZipArchive archive = ZipFile.Open(path, ZipArchiveMode.Create))
            {
                foreach (var entry in entries)
                {
                    // Disposing the writer flushes and closes each entry before the next one is
                    // created.
                    using (var writer = new StreamWriter(archive.CreateEntry(entry.Key).Open()))
                    {
                        writer.Write(entry.Value);
                    }
                }
            }
        }

        /// <summary>
        /// Serves a module list of the given version: two plain files (hash of b.txt given) and a zip.
        /// </summary>
        static void ServeModule(TestWorld world, string version, string hashOfB)
        {
            world.Serve("m/a.txt", "a");
            // b.txt's text includes its hash, so a hash change also changes the bytes, and a test
            // can read which version got installed.
            world.Serve("m/b.txt", "b " + hashOfB);
            WriteZip(world.ServerFolder + "/m/z.zip", new Dictionary<string, string> { { "z1.txt", "z1" } });
            var items = new List<AssetVersionItem>
            {
                new AssetVersionItem { name = "a.txt", hash = "h1", size = 1 },
                new AssetVersionItem { name = "b.txt", hash = hashOfB, size = 3 + hashOfB.Length },
                new AssetVersionItem { name = "z.zip", hash = "h1", size = (int)new FileInfo(world.ServerFolder + "/m/z.zip").Length },
            };
            // The list is the only file that names the version, and the update compares it against
            // the installed list.
            world.Serve("m/list.json", JsonConvert.SerializeObject(new AssetVersionList { version = version, items = items }));
        }

        static AssetUpdateModuleOperation UpdateModule(TestWorld world, bool skipVersionCompare = false)
        {
            SettingManager settings = SettingManager.Instance;
            // The folders come from SettingManager: temporary, install and module resource;
            // skipVersionCompare true installs even when the served version is not newer.
            var op = new AssetUpdateModuleOperation("list.json", world.Url + "m/", settings.tmpPath, settings.installPath, settings.moduleResourcePath, skipVersionCompare);
            op.Start();
            Drive(op.Update);
            return op;
        }

        static string InModule(string name)
        {
            // Plain concatenation, so moduleResourcePath has to end with a separator.
            return SettingManager.Instance.moduleResourcePath + name;
        }

        [Fact]
        public void AModuleUpdateMovesItsFilesAndListAndSkipsAVersionNotNewer()
        {
            using (var world = TestWorld.WithFileModules())
            {
                // Version 1.0.1 with hash h1 for b.txt.
                ServeModule(world, "1.0.1", "h1");

                Assert.Null(UpdateModule(world).Error);
                Assert.Equal("a", File.ReadAllText(InModule("a.txt")));
                Assert.Equal("b h1", File.ReadAllText(InModule("b.txt")));
                // The zip unpacks into a folder named after the archive without its extension:
                // z.zip gives z/z1.txt.
                Assert.Equal("z1", File.ReadAllText(InModule("z/z1.txt")));
                Assert.Contains("1.0.1", File.ReadAllText(InModule("list.json")));

                // Same version, one hash changed: skipped unless told to skip the compare, and then
                // only the changed file comes.
                ServeModule(world, "1.0.1", "h2");
                // a.txt is changed locally but its listed hash stays h1, so the forced update
                // below leaves "kept"; only a hash change makes a file be fetched.
                File.WriteAllText(InModule("a.txt"), "kept");
                // The served 1.0.1 equals the installed 1.0.1, which is not newer, so the update
                // stops with this message and b.txt keeps h1.
                Assert.Contains("not lower", UpdateModule(world).Message);
                Assert.Equal("b h1", File.ReadAllText(InModule("b.txt")));
                Assert.Null(UpdateModule(world, true).Error);
                Assert.Equal("b h2", File.ReadAllText(InModule("b.txt")));
                Assert.Equal("kept", File.ReadAllText(InModule("a.txt")));
            }
        }

        [Fact]
        public void AModuleUpdateOverwritesThePartialFilesOfAnotherTemporaryListVersion()
        {
            using (var world = TestWorld.WithFileModules())
            {
                ServeModule(world, "1.0.2", "h1");
                string temporary = SettingManager.Instance.tmpPath;
                Directory.CreateDirectory(temporary);
                // A temporary list of version 1.0.1 and a partial b.txt.tmp holding XX; the served
                // list is 1.0.2, so the partial is discarded rather than resumed, and b.txt ends
                // as "b h1" instead of XX followed by the rest.
                File.WriteAllText(temporary + "list.json", "{\"version\":\"1.0.1\",\"items\":[]}");
                File.WriteAllText(temporary + "b.txt.tmp", "XX");

                Assert.Null(UpdateModule(world).Error);
                Assert.Equal("b h1", File.ReadAllText(InModule("b.txt")));
            }
        }

        [Fact]
        public void AModuleUpdateEndsNotFoundInvalidStopOrFailForANameLeavingItsFolders()
        {
            using (var world = TestWorld.WithFileModules())
            {
                // Nothing is served under m/ yet, so the list request ends NotFound.
                Assert.Equal(AssetUpdateOperation.NotFound, UpdateModule(world).Error);

                world.Serve("m/list.json", "not json");
                // A list that does not parse ends Invalid.
                Assert.Equal(AssetUpdateOperation.Invalid, UpdateModule(world).Error);

                // An item whose name climbs two folders up; the file is also served at the root,
                // where that name would land, so only the name check keeps it out.
                world.Serve("m/list.json", "{\"version\":\"1.0.1\",\"items\":[{\"name\":\"../../x\",\"hash\":\"h1\",\"size\":4}]}");
                world.Serve("x", "evil");
                AssetUpdateModuleOperation op = UpdateModule(world);
                Assert.Equal(AssetUpdateOperation.Fail, op.Error);
                Assert.Contains("../../x", op.Message);
                Assert.False(File.Exists(world.Folder + "/x"));
                // The failed update installs no list, so the next run starts from scratch.
                Assert.False(File.Exists(InModule("list.json")));

                ServeModule(world, "1.0.1", "h1");
                SettingManager settings = SettingManager.Instance;
                op = new AssetUpdateModuleOperation("list.json", world.Url + "m/", settings.tmpPath, settings.installPath, settings.moduleResourcePath);
                op.Start();
                // A stop requested before the first Update: that Update returns false at once with
                // Error Stop.
                op.RequestStop();
                Assert.False(op.Update());
                Assert.Equal(AssetUpdateOperation.Stop, op.Error);
            }
        }

        [Fact]
        public void AnHttpDownloadResumesItsTemporaryFileAndAnInstalledFileIsNotFetched()
        {
            using (var world = TestWorld.WithFileModules())
            {
                world.Serve("d.txt", "0123456789");
                string temporary = world.DataPath + "tmp/d.txt.tmp";
                string installed = world.DataPath + "install/d.txt";
                Directory.CreateDirectory(world.DataPath + "tmp");
                // The .tmp already holds abcd, so the download asks for the rest from byte 4 and
                // appends 456789, giving abcd456789.
                File.WriteAllText(temporary, "abcd");
                var op = new HttpDownload(world.Url + "d.txt", temporary, installed);
                // RetainData keeps the downloaded bytes readable through text once the operation
                // ends.
                op.RetainData = true;
                op.Start();
                Drive(op.Update);

                Assert.True(string.IsNullOrEmpty(op.Error));
                Assert.Equal("abcd456789", File.ReadAllText(installed));
                Assert.Equal("abcd456789", op.text);
                // Installing moves the temporary file away, and Progress ends at exactly 1.
                Assert.False(File.Exists(temporary));
                Assert.Equal(1.0f, op.Progress);

                // Installed: no request (the server's file is gone), the bytes read back.
                File.Delete(world.ServerFolder + "/d.txt");
                // The installed file exists, so it is read back without a request, which would now
                // get 404.
                op = new HttpDownload(world.Url + "d.txt", temporary, installed);
                op.RetainData = true;
                op.Start();
                Drive(op.Update);
                Assert.True(string.IsNullOrEmpty(op.Error));
                Assert.Equal("abcd456789", op.text);
            }
        }

        [Fact]
        public void AnHttpDownloadStartsOverWhenTheRangeIsIgnoredAndTakesUnsizedAndRetriedCutAnswers()
        {
            using (var world = TestWorld.WithFileModules())
            {
                string temporary = world.DataPath + "tmp/d.tmp";
                string installed = world.DataPath + "install/d";
                Directory.CreateDirectory(world.DataPath + "tmp");
                Directory.CreateDirectory(world.DataPath + "install");
                foreach (var answers in new[] { new[] { "whole" }, new[] { "unsized" }, new[] { "cut", "range" } })
                {
                    // Each round starts from a two-byte partial, "ab", that is not a prefix of the
                    // real content, so any result other than 0123456789 means the partial was
                    // wrongly kept.
                    File.WriteAllText(temporary, "ab");
                    File.Delete(installed);
                    var op = new HttpDownload(world.Answer("0123456789", answers), temporary, installed);
                    op.RetainData = true;
                    // One try per scripted answer: the cut-then-range round needs a second try to
                    // resume.
                    op.Tries = answers.Length;
                    op.Start();
                    Drive(op.Update);

                    Assert.True(string.IsNullOrEmpty(op.Error), answers[0] + ": " + op.Error);
                    Assert.Equal("0123456789", File.ReadAllText(installed));
                    Assert.Equal("0123456789", op.text);
                }
            }
        }

        [Fact]
        public void AnHttpDownloadStopsOnRequestFailsOn404AndRetriesConnectFailures()
        {
            using (var world = TestWorld.WithFileModules())
            {
                world.Serve("d.txt", "0123456789");
                var op = new HttpDownload(world.Url + "d.txt", world.DataPath + "tmp/d.tmp", world.DataPath + "install/d");
                op.Start();
                // Stopping before the first Update ends with Error "stop" and installs nothing.
                op.RequestStop();
                Drive(op.Update);
                Assert.Equal("stop", op.Error);
                Assert.False(File.Exists(world.DataPath + "install/d"));

                op = new HttpDownload(world.Url + "none.txt", world.DataPath + "tmp/n.tmp", world.DataPath + "install/n");
                op.Start();
                Drive(op.Update);
                // A 404 is an error and is not retried into success.
                Assert.Contains("404", op.Error);

                // A refused connect is retried: each try logs its warning.
                var warnings = new StringWriter();
                TextWriter error = Console.Error;
                // Warnings are captured from Console.Error and restored in finally, so later tests
                // write to the real stream.
                Console.SetError(warnings);
                try
                {
                    op = new HttpDownload("http://127.0.0.1:1/x", world.DataPath + "tmp/r.tmp", world.DataPath + "install/r");
                    op.Tries = 3;
                    op.Start();
                    Drive(op.Update);
                }
                finally
                {
                    Console.SetError(error);
                }
                Assert.Contains("refused", op.Error);
                // Splitting on "Warning: " gives one piece more than there are matches, so three
                // tries give four pieces.
                Assert.Equal(3, warnings.ToString().Split("Warning: ").Length - 1);
            }
        }

        [Fact]
        public void AFileDownloadNamesItsFilesWithTheHashAndTakesVideosFromTheVideoUrl()
        {
            using (var world = TestWorld.WithFileModules())
            {
                // Main-group items are fetched from the 1.0.0 folder and video-group items from
                // video/.
                world.Serve("1.0.0/a.txt", "resource");
                world.Serve("video/v.mp4", "video");
                foreach (var item in new[] { new AssetFileItem { name = "a.txt", hash = "h1", group_ = "main" }, new AssetFileItem { name = "v.mp4", hash = "h2", group_ = "video" } })
                {
                    var op = new AssetFileDownloadOperation(item);
                    op.Start();
                    Drive(op.Update);
                    Assert.True(string.IsNullOrEmpty(op.Error));
                }
                // The installed name joins the item name and hash with a dash: a.txt with h1 gives
                // a.txt-h1.
                Assert.Equal("resource", File.ReadAllText(SettingManager.Instance.installPath + "a.txt-h1"));
                Assert.Equal("video", File.ReadAllText(SettingManager.Instance.installPath + "v.mp4-h2"));
            }
        }

        [Fact]
        public void AnUnzipSkipsEntriesLeavingItsFolderAndAMissingArchiveFailsAtOnce()
        {
            using (var world = new TestWorld(false))
            {
                string zip = world.Folder + "/e.zip";
                // Two entries climb out of the target folder, one directly and one through d/..;
                // only ok.txt should be written.
                WriteZip(zip, new Dictionary<string, string> { { "ok.txt", "ok" }, { "../evil", "evil" }, { "d/../../evil2", "evil" } });
                // The fourth argument, true, removes the archive after unpacking, which the
                // missing zip asserted below relies on.
                var op = new FileUnzipOperation(zip, world.Folder + "/out", string.Empty, true);
                op.Start();
                Drive(op.Update);

                Assert.Null(op.Error);
                Assert.Equal("ok", File.ReadAllText(world.Folder + "/out/ok.txt"));
                Assert.False(File.Exists(world.Folder + "/evil"));
                Assert.False(File.Exists(world.Folder + "/evil2"));
                Assert.False(File.Exists(zip));
                Assert.Equal(1.0f, op.Progress);

                // The archive was removed by the first run, so Start alone sets the error and
                // marks the operation done, before any Update.
                op = new FileUnzipOperation(zip, world.Folder + "/out", string.Empty);
                op.Start();
                Assert.Equal("missing file to unzip", op.Error);
                Assert.True(op.IsDone());
            }
        }

        [Fact]
        public void AnUnzipOpensItsArchiveWithThePasswordIntoTheCurrentFolderWhenNoneIsGiven()
        {
            using (var world = new TestWorld(false))
            {
                string zip = world.Folder + "/p.zip";
                // SharpZipLib writes the archive, since System.IO.Compression cannot set a
                // password on entries.
                using (var stream = new ICSharpCode.SharpZipLib.Zip.ZipOutputStream(File.Create(zip)))
                {
                    stream.Password = "secret";
                    stream.PutNextEntry(new ICSharpCode.SharpZipLib.Zip.ZipEntry("p.txt"));
                    stream.Write(new byte[] { (byte)'o', (byte)'k' }, 0, 2);
                }
                string current = Directory.GetCurrentDirectory();
                // An empty target folder unpacks into the working directory, so the test switches
                // it to world.Folder and restores it in finally.
                Directory.SetCurrentDirectory(world.Folder);
                try
                {
                    var op = new FileUnzipOperation(zip, string.Empty, "secret");
                    op.Start();
                    Drive(op.Update);
                    Assert.Null(op.Error);
                }
                finally
                {
                    Directory.SetCurrentDirectory(current);
                }
                Assert.Equal("ok", File.ReadAllText(world.Folder + "/p.txt"));
            }
        }

        [Fact]
        public void UnzipProgressStaysWithinOneWhileEntriesAreWritten()
        {
            using (var world = new TestWorld(false))
            {
                var entries = new Dictionary<string, string>();
                for (int i = 0; i < 100; i++)
                {
                    // 100 entries of 3000 bytes give many steps at which Progress can be sampled.
                    entries.Add("f" + i, new string('x', 3000));
                }
                WriteZip(world.Folder + "/s.zip", entries);
                var op = new FileUnzipOperation(world.Folder + "/s.zip", world.Folder + "/out", string.Empty);
                float highest = 0;
                op.Start();
                // The loop never calls Update yet ends, so the unpacking runs on its own after
                // Start while Progress is read.
                while (!op.IsDone())
                {
                    highest = Math.Max(highest, op.Progress);
                }
                Assert.InRange(highest, 0.0f, 1.0f);
            }
        }

        /// <summary>
        /// Reads the protected m_OpRunning list; Watch is called once a frame to record the most
        /// operations running at once.
        /// </summary>
        class WatchedQueue : QueueOperation
        {
            public int MostRunning;

            public void Watch()
            {
                MostRunning = Math.Max(MostRunning, m_OpRunning.Count);
            }
        }

        [Fact]
        public void AQueueRunsAtMostItsLimitAndStopsAtTheFirstFailureWithItsErrors()
        {
            using (var world = new TestWorld(false))
            {
                for (int i = 0; i < 3; i++)
                {
                    WriteZip(world.Folder + "/" + i + ".zip", new Dictionary<string, string> { { "f.txt", "zip " + i } });
                }
                var queue = new WatchedQueue();
                // Three archives with a limit of 2: at most two run together, and the third starts
                // when one ends.
                queue.MaxIntercurrentCount = 2;
                for (int i = 0; i < 3; i++)
                {
                    queue.addOperation(new FileUnzipOperation(world.Folder + "/" + i + ".zip", world.Folder + "/out" + i, string.Empty));
                }
                Drive(() => { queue.Watch(); return queue.Update(); });
                Assert.Null(queue.Error);
                Assert.Equal(2, queue.MostRunning);
                Assert.Equal("zip 2", File.ReadAllText(world.Folder + "/out2/f.txt"));

                queue = new WatchedQueue();
                queue.addOperation(new FileUnzipOperation(world.Folder + "/0.zip", world.Folder + "/again", string.Empty));
                queue.addOperation(new FileUnzipOperation(world.Folder + "/missing.zip", world.Folder + "/missing", string.Empty));
                queue.addOperation(new FileUnzipOperation(world.Folder + "/1.zip", world.Folder + "/never", string.Empty));
                Drive(queue.Update);
                // Errors are listed as "errors - " followed by each error on its own line; the
                // third unzip never starts, so "never" is not created, while the first one
                // finished.
                Assert.Equal("errors - \nmissing file to unzip\n", queue.Error);
                Assert.True(File.Exists(world.Folder + "/again/f.txt"));
                Assert.False(Directory.Exists(world.Folder + "/never"));

                // The queue starts what it runs: a ping of this machine answers.
                queue = new WatchedQueue();
                // Never started by the test: the queue calls Start on what it runs.
                queue.addOperation(new PingOperation("127.0.0.1", 5));
                Drive(queue.Update);
                Assert.Null(queue.Error);
            }
        }

        [Fact]
        public void AMultiUnzipUnpacksEachArchiveAndReportsTheirCombinedProgress()
        {
            using (var world = new TestWorld(false))
            {
                var op = new FileMultiUnzipOperation();
                for (int i = 0; i < 2; i++)
                {
                    WriteZip(world.Folder + "/" + i + ".zip", new Dictionary<string, string> { { "f.txt", "zip " + i } });
                    // removeAfterUnzip deletes each archive once it is unpacked.
                    op.AddFile(new FileMultiUnzipOperation.ZipFileItem { fileName = world.Folder + "/" + i + ".zip", unzippedFolder = world.Folder + "/out" + i, password = string.Empty, removeAfterUnzip = true });
                }
                op.Start();
                var progress = new List<float>();
                // Progress is recorded before each Update, so the samples cover the whole run in
                // order.
                Drive(() => { progress.Add(op.Progress); return op.Update(); });

                Assert.Null(op.Error);
                Assert.Equal("zip 0", File.ReadAllText(world.Folder + "/out0/f.txt"));
                Assert.Equal("zip 1", File.ReadAllText(world.Folder + "/out1/f.txt"));
                Assert.False(File.Exists(world.Folder + "/0.zip"));
                for (int i = 1; i < progress.Count; i++)
                {
                    // Each sample is at least the one before and at most 1.
                    Assert.InRange(progress[i], progress[i - 1], 1.0f);
                }
                Assert.Equal(1.0f, op.Progress);
            }
        }

        [Fact]
        public void AFileLoadsFromItsFolderOrItsSearchPathsOrTheAppContentPath()
        {
            using (var world = TestWorld.WithFileModules())
            {
                string main = SettingManager.Instance.mainResourcePath;
                string content = SettingManager.Instance.osAppContentPath;
                Directory.CreateDirectory(main);
                Directory.CreateDirectory(content);
                File.WriteAllText(main + "both.txt", "main");
                File.WriteAllText(content + "both.txt", "content");
                File.WriteAllText(content + "content.txt", "content only");
                File.WriteAllText(world.Folder + "/both.txt", "folder");

                // With no folder, both.txt comes from the search path rather than app content, and
                // content.txt falls back to the app content path; with a folder given, the
                // folder's copy wins over the search path.
                var expected = new[] { ("both.txt", "", "main"), ("content.txt", "", "content only"), ("both.txt", world.Folder + "/", "folder") };
                foreach (var (name, folder, text) in expected)
                {
                    var op = new AssetLoadFileOperation(name, folder);
                    op.AddSearchPath(main);
                    op.Start();
                    Drive(op.Update);
                    Assert.Null(op.Error);
                    Assert.Equal(text, op.WWW.text);
                }

                // No search path and no such file anywhere ends with a non-empty Error rather than
                // an empty result.
                var missing = new AssetLoadFileOperation("none.txt");
                missing.Start();
                Drive(missing.Update);
                Assert.False(string.IsNullOrEmpty(missing.Error));
            }
        }
    }
}
