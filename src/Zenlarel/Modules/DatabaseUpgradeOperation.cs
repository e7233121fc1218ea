/*
 * Brings a set of SQLite databases up to the schema versions described in a JSON config under the
 * streaming assets folder, running only the SQL scripts each database has not yet seen. Start
 * begins loading the config. Update polls it, parses it and calls StartUpgrade, which reads stored
 * versions from PlayerPrefs and gets one access object per database before handing the script work
 * to a task. That task moves the state to AfterUpgrade, and the next Update writes the new
 * versions to PlayerPrefs and finishes. Progress spends its first half on the config load and its
 * second half on the upgrade.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Zenlarel.Utilities;
using U3D.Threading.Tasks;

namespace Zenlarel.Modules
{
    public class DatabaseUpgradeOperation : Operation
    {
        private enum State
        {
            Init,
            LoadConfig,
            Upgrade,
            AfterUpgrade,

            Done
        }

        private UnityEngine.WWW m_LoadConfigOp;
        /// <summary>
        /// Keyed by database name; -1 means no usable version, which makes Upgrade rebuild that
        /// database from its first script.
        /// </summary>
        private Dictionary<string, int> m_OldDatabaseVersions = new Dictionary<string, int>();
        /// <summary>
        /// Only databases whose version actually moved get an entry, so only those are written back
        /// to PlayerPrefs.
        /// </summary>
        private Dictionary<string, int> m_NewDatabaseVersions = new Dictionary<string, int>();

        private Dictionary<string, string> m_UpgradingErrors = new Dictionary<string, string>();

        private string m_ConfigFileName;
        private JObject m_JsonRoot;
        private string m_DatabasePath;

        private State m_State;
        private string m_Error;
        private float m_Progress;

        private Dictionary<string, SQLiteAccess> m_DbAccesses = new Dictionary<string, SQLiteAccess>();

        /// <summary>
        /// Share of Progress given to the upgrade phase; the config load fills the rest.
        /// </summary>
        private float m_ProgressRatioForUpgrade = 0.5f;

        public DatabaseUpgradeOperation()
        {
            m_ConfigFileName = "Configs/database.json";
            m_State = State.Init;
            m_DatabasePath = SettingManager.Instance.databasePath;
            m_Progress = 0.0f;
        }

        public override string Error
        {
            get { return m_Error; }
        }

        public override float Progress
        {
            get { return m_Progress; }
        }

        /// <summary>
        /// Must be called before Update, because Update reads m_LoadConfigOp in the LoadConfig
        /// state.
        /// </summary>
        public override void Start()
        {
            string url = PathUtil.WrapWWWPath(Application.streamingAssetsPath + "/" + m_ConfigFileName);
            m_LoadConfigOp = new UnityEngine.WWW(url);
            m_State = State.LoadConfig;
        }

        public override bool Update()
        {
            // 加载数据库配置信息
            if(m_State == State.LoadConfig)
            {
                // With the ratio at 0.5, a config download at 0.6 reports 0.6 × 0.5 = 0.3.
                m_Progress = m_LoadConfigOp.progress * (1.0f - m_ProgressRatioForUpgrade);
                if (!string.IsNullOrEmpty(m_LoadConfigOp.error))
                {
                    m_LoadConfigOp.Dispose();
                    m_Error = "fail to find " + m_ConfigFileName;
                    m_State = State.Done;
                    return false;
                }

                if (m_LoadConfigOp.isDone)
                {
                    // The finally block disposes the WWW whether parsing succeeds or throws, and
                    // clears the field so it is not disposed twice.
                    try
                    {
                        m_JsonRoot = JsonConvert.DeserializeObject<JObject>(m_LoadConfigOp.text);
                    }
                    catch
                    {
                        m_Error = "invalid json format of " + m_ConfigFileName;
                        m_State = State.Done;
                        return false;
                    }
                    finally
                    {
                        if(m_LoadConfigOp != null)
                        {
                            m_LoadConfigOp.Dispose();
                            m_LoadConfigOp = null;
                        }
                    }

                    // StartUpgrade runs only after a successful parse. Until the task sets
                    // AfterUpgrade, Update falls through and returns true.
                    StartUpgrade();
                }
            }
            else if(m_State == State.AfterUpgrade)
            {
                // The database named zenlarel keeps its version under the plain DatabaseVersion
                // key, and every other one under DatabaseVersion_ plus its name; StartUpgrade
                // reads the same keys.
                foreach(KeyValuePair<string, int> entry in m_NewDatabaseVersions)
                {
                    // 这个数据库用于存储内部的信息等等，不允许修改结构
                    if (entry.Key.CompareTo("zenlarel") == 0)
                    {
                        PlayerPrefs.SetInt("DatabaseVersion", entry.Value);
                    }
                    else
                    {
                        PlayerPrefs.SetInt("DatabaseVersion_" + entry.Key, entry.Value);
                    }

                    Debug.Log(string.Format("[DatabaseUpgradeOperation] Update: new version of {0}.db is {1}", entry.Key, entry.Value));
                }

                m_Progress = 1.0f;
                // Errors are joined per database, so one failing database does not stop the others
                // from being upgraded and recorded.
                m_Error = FindError();
                m_State = State.Done;
                return false;
            }

            return true;
        }

        // 启动更新数据库操作
        private void StartUpgrade()
        {
            m_State = State.Upgrade;

            // 获取数据库旧的版本号
            foreach (JProperty jDatabase in m_JsonRoot.Properties())
            {
                // A missing PlayerPrefs key and a missing .db file both leave the version at -1,
                // so every script whose version is above -1 is replayed.
                int oldVersion = -1;

                // 这个数据库用于存储内部的信息等等，不允许修改结构
                if (jDatabase.Name.CompareTo("zenlarel") == 0)
                {
                    oldVersion = PlayerPrefs.GetInt("DatabaseVersion", -1);
                }
                else
                {
                    oldVersion = PlayerPrefs.GetInt("DatabaseVersion_" + jDatabase.Name, -1);
                }

                string dbFilePath = m_DatabasePath + jDatabase.Name + ".db";
                if (!File.Exists(dbFilePath))
                {
                    oldVersion = -1;
                }

                if(!m_OldDatabaseVersions.ContainsKey(jDatabase.Name))
                {
                    m_OldDatabaseVersions.Add(jDatabase.Name, oldVersion);
                }
            }

            // 初始化数据库
            SQLiteManager sqlite = SQLiteManager.Instance;
            SQLiteAccess dbAccess = null;
            // Access objects are fetched here, before the task starts, and Upgrade only looks them
            // up by name.
            foreach(JProperty jDatabase in m_JsonRoot.Properties())
            {
                if(!m_DbAccesses.ContainsKey(jDatabase.Name))
                {
                    dbAccess = sqlite.GetDbAccess(jDatabase.Name);
                    m_DbAccesses.Add(jDatabase.Name, dbAccess);
                }
            }

            // Upgrade runs as a task and reports back only through m_Progress, m_State,
            // m_NewDatabaseVersions and m_UpgradingErrors.
            Task.Run(Upgrade);
        }

        // 进行数据库的升级
        private void Upgrade()
        {
            string databaseName = null;
            int oldVersion = -1;
            int newVersion = -1;
            List<int> versions = new List<int>();
            SQLiteAccess dbAccess = null;

            {
                System.Diagnostics.Stopwatch watch = new System.Diagnostics.Stopwatch();
                watch.Start();

                // The folder that the .db files are written into is created if it is absent.
                string dbDir = Path.GetDirectoryName(m_DatabasePath);
                if (!Directory.Exists(dbDir))
                {
                    Directory.CreateDirectory(dbDir);
                }

                int count = 0;
                int count2 = 0;
                foreach (JProperty jDatabase in m_JsonRoot.Properties())
                {
                    databaseName = jDatabase.Name;

                    // 获取数据库的旧的版本号
                    if (!m_OldDatabaseVersions.TryGetValue(databaseName, out oldVersion))
                    {
                        oldVersion = -1;
                    }
                    // Reset for each database so that a version from the previous database is
                    // never recorded for this one.
                    newVersion = -1;

                    // Everything that can fail for one database is inside the try, so a bad
                    // entry or file is recorded as its error and the others still run.
                    try
                    {
                        // 如果 版本号 小于 0，说明旧版本号不存在了，所以需要重建数据库
                        if (oldVersion < 0)
                        {
                            string dbFilePath = m_DatabasePath + databaseName + ".db";
                            if (File.Exists(dbFilePath))
                            {
                                File.Delete(dbFilePath);
                            }
                        }

                        // 给数据库应用脚本
                        JObject jAllScripts = jDatabase.Value.Value<JObject>();
                        // Each database entry is an object that maps version numbers to arrays of
                        // SQL strings. The list is refilled per database, names that do not parse
                        // as integers are skipped, and the rest are sorted as integers, so 10 runs
                        // after 9 rather than between 1 and 9.
                        versions.Clear();
                        // 获取脚本的版本号
                        foreach (JProperty jScriptVersion in jAllScripts.Properties())
                        {
                            int version = 0;
                            if (int.TryParse(jScriptVersion.Name, out version))
                            {
                                versions.Add(version);
                            }
                        }
                        // 对版本信息进行排序
                        versions.Sort(delegate(int left, int right)
                        {
                            if(left > right)
                            {
                                return 1;
                            }
                            else if(left == right)
                            {
                                return 0;
                            }
                            else
                            {
                                return -1;
                            }
                        });

                        m_DbAccesses.TryGetValue(databaseName, out dbAccess);
                        count2 = 0;
                        foreach (int version in versions)
                        {
                            // Only versions newer than the stored one are applied. Example: stored
                            // 2 with versions 1 to 4 runs the scripts of 3 and 4 and leaves
                            // newVersion at 4.
                            if (oldVersion < version)
                            {
                                JToken jScripts = jAllScripts.GetValue(version.ToString());
                                JArray jArray = jScripts.Value<JArray>();
                                for (int k = 0; k < jArray.Count; k++)
                                {
                                    JToken jScript = jArray.GetItem(k);
                                    string strScript = jScript.Value<string>();
                                    dbAccess.Execute(strScript);
                                }

                                newVersion = version;
                            }

                            count2++;
                            // Progress inside the upgrade half: with 2 databases, the first done
                            // and 2 of the second's 4 versions passed, it is 0.5 + 0.5 × ((1 +
                            // 2/4) / 2) = 0.875.
                            m_Progress = (1.0f - m_ProgressRatioForUpgrade) + m_ProgressRatioForUpgrade * ((count + count2 * 1.0f / versions.Count) / m_JsonRoot.Count);
                        }
                    }
                    catch(System.Exception e)
                    {
                        // The exception is kept as this database's error, and scripts after the
                        // failing one are not run.
                        if(!m_UpgradingErrors.ContainsKey(databaseName))
                        {
                            m_UpgradingErrors.Add(databaseName, e.ToString());
                        }
                    }
                    finally
                    {
                        // 更新数据库的版本号
                        if (newVersion >= 0 && newVersion != oldVersion)
                        {
                            // Runs on success and failure alike, so a script that throws still
                            // records the last version that completed. Example: stored 2, script 3
                            // succeeds and script 4 throws, so 3 is saved and the next run resumes
                            // at 4.
                            if (!m_NewDatabaseVersions.ContainsKey(databaseName))
                            {
                                m_NewDatabaseVersions.Add(databaseName, newVersion);
                            }
                        }
                    }

                    count++;
                    // After each database, progress snaps to its whole share: count divided by the
                    // number of databases.
                    m_Progress = (1.0f - m_ProgressRatioForUpgrade) + m_ProgressRatioForUpgrade * (1.0f * count / m_JsonRoot.Count);
                }

                watch.Stop();
                Debug.Log(string.Format("[DatabaseUpgradeOperation] Upgrade: update database cost time {0}", watch.ElapsedMilliseconds / 1000.0f));
            }

            m_State = State.AfterUpgrade;
        }

        public override bool IsDone()
        {
            return (m_State == State.Done);
        }

        private string FindError()
        {
            // Builds one line per failed database, in the form Fail to update name - exception
            // text.
            System.Text.StringBuilder builder = Utilities.StringBuilderCache.Acquire();
            foreach(KeyValuePair<string, string> entry in m_UpgradingErrors)
            {
                builder.AppendFormat("Fail to update {0} - ", entry.Key);
                builder.Append(entry.Value);
                builder.Append("\n");
            }

            return Utilities.StringBuilderCache.GetStringAndRelease(builder);
        }
    }
}
