/*
 * Caches one SQLiteAccess per database name, runs queries against the default "zenlarel" database
 * and tracks database upgrades. Upgrades start at once and are polled from Update each frame until
 * they finish; WaitingForInitialize reports whether any remain. QueryAsync runs a query on a
 * worker task and hands the error and the results to a Lua function on the main thread.
 */
using LuaInterface;
using Zenlarel.Utilities;
using System.Collections.Generic;
using U3D.Threading.Tasks;
using UnityEngine;

namespace Zenlarel.Modules
{
    public class SQLiteManager : Module
    {
        private Dictionary<string, SQLiteAccess> m_dbAccesses = new Dictionary<string, SQLiteAccess>();
        /// <summary>
        /// Filled by Upgrade and pruned by Update.
        /// </summary>
        private List<DatabaseUpgradeOperation> m_InProgressOperations = new List<DatabaseUpgradeOperation>();

        public SQLiteManager()
            : base()
        {
        }

        /// <summary>
        /// Null until AddModule&lt;SQLiteManager&gt; has run on AppFacade.
        /// </summary>
        public static SQLiteManager Instance
        {
            get { return AppFacade.Instance.GetModule<SQLiteManager>(); }
        }

        /// <summary>
        /// True while an upgrade is running.
        /// </summary>
        public bool WaitingForInitialize
        {
            get { return m_InProgressOperations.Count > 0; }
        }

        /// <summary>
        /// The cache key is the name exactly as given. "zenlarel" and "zenlarel.db" therefore get
        /// two separate accesses to the same file. QueryAsync calls this from a worker thread, so
        /// the cache is locked.
        /// </summary>
        public SQLiteAccess GetDbAccess(string databaseName)
        {
            lock (m_dbAccesses)
            {
                SQLiteAccess dbaccess = null;
                if (m_dbAccesses.TryGetValue(databaseName, out dbaccess))
                {
                    return dbaccess;
                }

                string connectionString = GetConnectionString(databaseName);
                dbaccess = new SQLiteAccess(connectionString);
                m_dbAccesses.Add(databaseName, dbaccess);
                return dbaccess;
            }
        }

        /// <summary>
        /// Appends ".db" when it is missing, e.g. "zenlarel" becomes databasePath + "zenlarel.db".
        /// Android gets the "URI=file:" form; other platforms get "data source=".
        /// </summary>
        private string GetConnectionString(string databaseName)
        {
            string databasePath = SettingManager.Instance.databasePath;
            if (!databaseName.EndsWith(".db"))
            {
                databaseName = databaseName + ".db";
            }

            if (Application.platform == RuntimePlatform.Android)
            {
                return "URI=file:" + databasePath + databaseName;
            }

            return "data source=" + databasePath + databaseName;
        }

        public DatabaseUpgradeOperation Upgrade()
        {
            DatabaseUpgradeOperation operation = new DatabaseUpgradeOperation();
            // Started before it is tracked. Update then polls it each frame until its Update
            // returns false.
            operation.Start();
            m_InProgressOperations.Add(operation);
            return operation;
        }

        /// <summary>
        /// Unity calls this each frame on the module's component.
        /// </summary>
        private void Update()
        {
            // The index advances only when nothing was removed, so the element shifted into slot i
            // is still checked, e.g. removing index 1 of 3 moves the old index 2 into slot 1,
            // which is checked next.
            for (int i = 0; i < m_InProgressOperations.Count;)
            {
                if (!m_InProgressOperations[i].Update())
                {
                    m_InProgressOperations.RemoveAt(i);
                }
                else
                {
                    i++;
                }
            }
        }

        /// <summary>
        /// These helpers all target the default "zenlarel" database.
        /// </summary>
        public DynamicList Query(string sql, string[] columns, string[] types, out string error)
        {
            SQLiteAccess access = GetDbAccess("zenlarel");
            return access.Query(sql, columns, types, out error);
        }

        public DynamicList Query(string sql, string[] columns, out string error)
        {
            SQLiteAccess access = GetDbAccess("zenlarel");
            return access.Query(sql, columns, out error);
        }

        public int Execute(string sql, out string error)
        {
            SQLiteAccess access = GetDbAccess("zenlarel");
            return access.Execute(sql, out error);
        }

        public int ExecuteInsert(string sql, out int lastInsertRowId, out string error)
        {
            SQLiteAccess access = GetDbAccess("zenlarel");
            return access.ExecuteInsert(sql, out lastInsertRowId, out error);
        }

        /// <summary>
        /// The query runs on a worker task through the cached "zenlarel" access. Its error and
        /// results are captured in locals that the continuation reads after the task ends, when it
        /// calls luaFunc on the main thread with (error, results).
        /// </summary>
        public void QueryAsync(string sql, string[] items, LuaFunction luaFunc)
        {
            DynamicList results = null;
            string error = null;
            Task.Run(() =>
            {
                results = Query(sql, items, out error);
            }).ContinueInMainThreadWith((Task task) =>
            {
                luaFunc.Call<string, DynamicList>(error, results);
            });
        }
    }

}
