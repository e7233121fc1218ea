/*
 * Tests SQLiteManager's upgrade from Configs/database.json, its query and execute calls, and
 * ReleaseAssetsOperation. Each test builds a fresh TestWorld with settings and the SQLiteManager
 * module and disposes it at the end. The Upgrade helper rewrites database.json when given text,
 * then waits until the manager stops waiting for initialization, so every later query sees the
 * upgraded databases. Column and Tables read results back through GetDbAccess.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LuaInterface;
using Microsoft.Data.Sqlite;
using UnityEngine;
using Xunit;
using Zenlarel;
using Zenlarel.Modules;
using Zenlarel.Utilities;

namespace Game.Tests
{
    public class DatabaseTests
    {
        private static TestWorld NewWorld()
        {
            // Every helper reaches the manager added here through SQLiteManager.Instance.
            var world = new TestWorld(false);
            world.AddSettings();
            AppFacade.Instance.AddModule<SQLiteManager>();
            return world;
        }

        private static string DatabaseJson
        {
            get { return Application.streamingAssetsPath + "/Configs/database.json"; }
        }

        private static DatabaseUpgradeOperation Upgrade(string json = null)
        {
            // Null leaves the existing database.json in place.
            if (json != null)
            {
                File.WriteAllText(DatabaseJson, json);
            }
            DatabaseUpgradeOperation operation = SQLiteManager.Instance.Upgrade();
            // If WaitFor returns false, the condition never became true and the test fails here.
            Assert.True(TestWorld.WaitFor(() => !SQLiteManager.Instance.WaitingForInitialize));
            Assert.True(operation.IsDone());
            return operation;
        }

        private static List<object> Column(string database, string sql, string column)
        {
            string error;
            DynamicList rows = SQLiteManager.Instance.GetDbAccess(database).Query(sql, new[] { column }, out error);
            Assert.Null(error);
            // Values come back as SQLite gives them, so integers are long, as with 2L and 10L
            // below.
            return rows.Select(row => row[column]).ToList();
        }

        private static List<object> Tables(string database)
        {
            return Column(database, "select name from sqlite_master where type = 'table' order by name", "name");
        }

        [Fact]
        public void UpgradeCreatesTheDatabasesOfDatabaseJsonAtTheirNewestVersion()
        {
            using (var world = NewWorld())
            {
                DatabaseUpgradeOperation operation = Upgrade();

                // Success leaves Error as the empty string, not null.
                Assert.Equal(string.Empty, operation.Error);
                Assert.Equal(1.0f, operation.Progress);
                // The main database's version is stored under "DatabaseVersion" and every other
                // one under "DatabaseVersion_" plus its name. The -1 default tells a missing key
                // apart from version 0.
                Assert.Equal(0, PlayerPrefs.GetInt("DatabaseVersion", -1));
                Assert.Equal(0, PlayerPrefs.GetInt("DatabaseVersion_zenlarel-download", -1));
                Assert.Contains("level_upgrade_stats", Tables("zenlarel"));
                Assert.Contains("asset_download_files", Tables("zenlarel-download"));
                Assert.True(File.Exists(world.DataPath + "database/zenlarel-download.db"));
            }
        }

        [Fact]
        public void UpgradeRunsNewerVersionsInNumericOrderAndRebuildsMissingOrUnversionedFiles()
        {
            using (var world = NewWorld())
            {
                // The closing brace is left off so the second upgrade can append version "11".
                // Keys run in numeric order 0, 2, 10, not string order, where "10" sorts before
                // "2". "x" is not a number, so its "not sql" never runs and Error stays empty.
                const string zenlarel = "\"zenlarel\": {\"0\": [\"create table log (v integer)\"], \"10\": [\"insert into log values (10)\"], \"2\": [\"insert into log values (2)\"], \"x\": [\"not sql\"]";
                const string other = "\"other\": {\"0\": [\"create table o (a)\"]}";
                Assert.Equal(string.Empty, Upgrade("{" + zenlarel + "}, " + other + "}").Error);
                Assert.Equal(new List<object> { 2L, 10L }, Column("zenlarel", "select v from log order by rowid", "v"));
                Assert.Equal(10, PlayerPrefs.GetInt("DatabaseVersion", -1));

                // other.db is gone; stale.db is on disk with no stored version.
                File.Delete(world.DataPath + "database/other.db");
                SQLiteManager.Instance.GetDbAccess("stale").Execute("create table junk (a)");
                // This closes Microsoft.Data.Sqlite's pooled connections so none stays open on
                // stale.db while the upgrade rebuilds it.
                SqliteConnection.ClearAllPools();
                const string stale = "\"stale\": {\"3\": [\"create table s (a)\"]}";
                Assert.Equal(string.Empty, Upgrade("{" + zenlarel + ", \"11\": [\"insert into log values (11)\"]}, " + other + ", " + stale + "}").Error);

                // Only 11 is added, because 2 and 10 don't run again once version 10 is stored.
                Assert.Equal(new List<object> { 2L, 10L, 11L }, Column("zenlarel", "select v from log order by rowid", "v"));
                Assert.Equal(11, PlayerPrefs.GetInt("DatabaseVersion", -1));
                // other.db was rebuilt from version 0 although its stored version was already 0.
                // stale.db was rebuilt from scratch, losing junk, and starts at its only version,
                // 3.
                Assert.Contains("o", Tables("other"));
                Assert.Equal(new List<object> { "s" }, Tables("stale"));
                Assert.Equal(3, PlayerPrefs.GetInt("DatabaseVersion_stale", -1));
            }
        }

        [Fact]
        public void UpgradeErrorsNameTheirDatabaseAndTheOthersStillUpgrade()
        {
            using (var world = NewWorld())
            {
                // Version 1 of a holds a good statement followed by a bad one, while b upgrades on
                // its own.
                string error = Upgrade("{\"a\": {\"0\": [\"create table t (a)\"], \"1\": [\"create table half (a)\", \"not sql\"], \"2\": [\"create table u (a)\"]}, \"b\": {\"0\": [\"create table t (a)\"]}}").Error;

                Assert.StartsWith("Fail to update a - ", error);
                Assert.DoesNotContain("Fail to update b", error);
                // The last version fully applied is kept; the ones after the failure don't run.
                Assert.Equal(0, PlayerPrefs.GetInt("DatabaseVersion_a", -1));
                Assert.DoesNotContain("u", Tables("a"));
                Assert.Equal(0, PlayerPrefs.GetInt("DatabaseVersion_b", -1));
                Assert.Contains("t", Tables("b"));

                // So does an entry that is not an object of versions.
                error = Upgrade("{\"c\": 3, \"b\": {\"0\": [\"create table t (a)\"], \"1\": [\"create table w (a)\"]}}").Error;
                Assert.StartsWith("Fail to update c - ", error);
                // b is already at version 0, so it needs only version 1 here, which creates w.
                Assert.Contains("w", Tables("b"));

                // Unparsable JSON and a missing file each give one fixed message instead of
                // per-database errors.
                Assert.Equal("invalid json format of Configs/database.json", Upgrade("{\"a\": ").Error);
                File.Delete(DatabaseJson);
                Assert.Equal("fail to find Configs/database.json", Upgrade().Error);
            }
        }

        [Fact]
        public void ScriptsQueryAndChangeTheZenlarelDatabase()
        {
            using (var world = NewWorld())
            {
                Upgrade();
                SQLiteManager sqlite = SQLiteManager.Instance;
                string error;
                int id;
                // ExecuteInsert returns the number of rows changed and puts the new row id in id,
                // 1 and then 2.
                Assert.Equal(1, sqlite.ExecuteInsert("insert into level_upgrade_stats (level_name) values ('Math')", out id, out error));
                Assert.Equal(1, id);
                Assert.Equal(1, sqlite.ExecuteInsert("insert into level_upgrade_stats (level_name) values (null)", out id, out error));
                Assert.Equal(2, id);
                Assert.Null(error);

                DynamicList typed = sqlite.Query("select id, level_name from level_upgrade_stats order by id", new[] { "id", "level_name" }, new[] { "int", "string" }, out error);
                Assert.Null(error);
                // Type names are given here, while the untyped query below is checked against 2L,
                // a long.
                Assert.Equal(1, typed[0]["id"]);
                Assert.Equal("Math", typed[0]["level_name"]);
                Assert.Null(typed[1]["level_name"]);
                DynamicList plain = sqlite.Query("select id from level_upgrade_stats order by id", new[] { "id" }, out error);
                Assert.Equal(2L, plain[1]["id"]);
                // Execute returns the number of changed rows, which here is both rows.
                Assert.Equal(2, sqlite.Execute("update level_upgrade_stats set level_name = 'Art'", out error));

                var lua = new LuaState();
                // The callback reads the rows' names in Lua.
                lua.DoString(@"function cb(e, r)
                    local names = {}
                    for i = 1, r and #r or 0 do names[i] = r[i].level_name end
                    done(e, table.concat(names, ','))
                end
                function set(f) done = f end");
                var answers = new List<Tuple<string, string, int>>();
                // Call passes the C# delegate into Lua, where set stores it as done, and each
                // answer records the thread it ran on.
                lua.GetFunction("set").Call<Action<string, string>>((e, names) => answers.Add(Tuple.Create(e, names, Environment.CurrentManagedThreadId)));
                sqlite.QueryAsync("select level_name from level_upgrade_stats", new[] { "level_name" }, lua.GetFunction("cb"));
                // This selects a column that doesn't exist, so its callback gets an error naming
                // that column.
                sqlite.QueryAsync("select nothing from level_upgrade_stats", new[] { "nothing" }, lua.GetFunction("cb"));
                Assert.True(TestWorld.WaitFor(() => answers.Count == 2));
                // The two answers may arrive in either order, so each is picked by whether it
                // carries an error.
                Assert.Equal("Art,Art", answers.Single(a => a.Item1 == null).Item2);
                Assert.Contains("nothing", answers.Single(a => a.Item1 != null).Item1);
                // Both callbacks run on the test's own thread, the one calling WaitFor, not on a
                // worker.
                Assert.All(answers, a => Assert.Equal(Environment.CurrentManagedThreadId, a.Item3));
                lua.Dispose();

                // Queries on worker threads share the accesses: still one a name.
                var accesses = new System.Collections.Concurrent.ConcurrentBag<SQLiteAccess>();
                // 40000 calls over 10000 names ask for each name four times from parallel threads,
                // and 10000 distinct accesses show that no name got two.
                System.Threading.Tasks.Parallel.For(0, 40000, i => accesses.Add(sqlite.GetDbAccess("db" + i % 10000)));
                Assert.Equal(10000, accesses.Distinct().Count());
            }
        }

        [Fact]
        public void SqlErrorsComeBackThroughErrorAndExecuteAloneThrows()
        {
            using (var world = NewWorld())
            {
                Upgrade();
                SQLiteManager sqlite = SQLiteManager.Instance;
                string error;
                int id;
                // With an out error, a failure comes back as a sentinel: an empty list for Query
                // and -1 for Execute and ExecuteInsert.
                Assert.Empty(sqlite.Query("select * from missing", new[] { "a" }, out error));
                Assert.Contains("missing", error);
                Assert.Equal(-1, sqlite.Execute("delete from missing", out error));
                Assert.Contains("missing", error);
                Assert.Equal(-1, sqlite.ExecuteInsert("insert into missing values (1)", out id, out error));
                Assert.Contains("missing", error);
                // Execute on an access without an out error lets the SqliteException propagate.
                Assert.Throws<SqliteException>(() => sqlite.GetDbAccess("zenlarel").Execute("delete from missing"));
            }
        }

        private static ReleaseAssetsOperation Release(string manifest)
        {
            // Null leaves the manifest as it is, or absent.
            if (manifest != null)
            {
                File.WriteAllText(SettingManager.Instance.mainResourcePath + "math.json", manifest);
            }
            // The arguments are the manifest file, the version file and the module name.
            var operation = new ReleaseAssetsOperation("math.json", "math_version.json", "Kid's Math");
            operation.Start();
            var progress = new List<float>();
            Assert.True(TestWorld.WaitFor(() =>
            {
                // Update is driven by hand, like a frame loop, until it returns false, and
                // Progress is sampled after each step.
                bool running = operation.Update();
                progress.Add(operation.Progress);
                return !running;
            }));
            Assert.True(operation.IsDone());
            // Sorting must leave the list unchanged, which means Progress never went down.
            Assert.Equal(progress.OrderBy(p => p), progress);
            return operation;
        }

        [Fact]
        public void ReleaseDeletesAModulesFilesVideosRowsAndManifest()
        {
            using (var world = NewWorld())
            {
                AppFacade.Instance.AddModule<FileHelper>();
                Upgrade();
                string[] roots = { SettingManager.Instance.mainResourcePath, SettingManager.Instance.moduleResourcePath };
                foreach (string root in roots)
                {
                    Directory.CreateDirectory(root + "video/kid's math");
                    // Every root gets the same files, so deletion is checked in both the main and
                    // the module resource path.
                    foreach (string name in new[] { "a.txt", "b.txt", "keep.txt", "math_version.json", "video/kid's math/v.mp4" })
                    {
                        File.WriteAllText(root + name, name);
                    }
                }
                string error;
                SQLiteManager.Instance.GetDbAccess("zenlarel-download").Execute("insert into asset_download_files (name) values ('a.txt'), ('b.txt'), ('keep.txt')", out error);
                // The doubled quote is SQL's escape, storing Kid's Math, the module name passed to
                // the release.
                SQLiteManager.Instance.Execute("insert into level_upgrade_stats (level_name) values ('Kid''s Math'), ('Art')", out error);

                // a.txt is listed twice, and the duplicate causes no error.
                ReleaseAssetsOperation operation = Release("{\"version\":\"1\",\"items\":[{\"name\":\"a.txt\"},{\"name\":\"b.txt\"},{\"name\":\"a.txt\"}]}");

                // Success leaves Error null here, whereas the database upgrade reports an empty
                // string.
                Assert.Null(operation.Error);
                Assert.Equal(1.0f, operation.Progress);
                foreach (string root in roots)
                {
                    // Only the listed files, the version file and the module's video folder are
                    // removed, and keep.txt survives in each root.
                    Assert.Equal(new[] { "keep.txt" }, Directory.GetFiles(root).Select(Path.GetFileName));
                    Assert.False(Directory.Exists(root + "video/kid's math"));
                }
                // The rows go with them: the download rows of the listed files and the
                // level_upgrade_stats row named after the module.
                Assert.Equal(new List<object> { "keep.txt" }, Column("zenlarel-download", "select name from asset_download_files", "name"));
                Assert.Equal(new List<object> { "Art" }, Column("zenlarel", "select level_name from level_upgrade_stats", "level_name"));
            }
        }

        [Fact]
        public void ReleaseStopsBeforeDeletingWhenTheManifestIsMissingOrInvalid()
        {
            using (var world = NewWorld())
            {
                AppFacade.Instance.AddModule<FileHelper>();
                string version = SettingManager.Instance.mainResourcePath + "math_version.json";
                Directory.CreateDirectory(SettingManager.Instance.mainResourcePath);
                // The version file exists, so the check below shows that a failed release did not
                // delete it.
                File.WriteAllText(version, "1");

                // With no math.json written yet, the manifest cannot be loaded, and the truncated
                // JSON that follows fails to parse instead.
                Assert.StartsWith("fail to load remote manifest version - ", Release(null).Error);
                Assert.Equal("invalid format of remote manifest", Release("{\"items\": [").Error);
                Assert.True(File.Exists(version));

                // A queue starts it too.
                var queue = new QueueOperation();
                // This is not started by hand: the queue's Update starts it and passes its error
                // up through queue.Error.
                queue.addOperation(new ReleaseAssetsOperation("none.json", "none_version.json", "None"));
                Assert.True(TestWorld.WaitFor(() => !queue.Update()));
                Assert.Contains("fail to load remote manifest version - ", queue.Error);
            }
        }
    }
}
