// Stand-in for tolua's LuaInterface.LuaTable and LuaDictTable on KeraLua: read access to a Lua table
// from C#, with values converted as LuaState describes (numbers as double).
using System;
using System.Collections;
using System.Collections.Generic;
using KeraLua;

namespace LuaInterface
{
    public class LuaTable : LuaBaseRef
    {
        internal LuaTable(LuaState state, int reference)
            : base(state, reference)
        {
        }

        /// <summary>
        /// A snapshot of every key/value pair, taken now.
        /// </summary>
        public LuaDictTable ToDictTable()
        {
            Lua l = PushSelf();
            var entries = new List<DictionaryEntry>();
            l.PushNil();
            while (l.Next(-2))
            {
                entries.Add(new DictionaryEntry(m_State.ToObject(l, -2), m_State.ToObject(l, -1)));
                l.Pop(1);
            }
            l.Pop(1);
            return new LuaDictTable(entries);
        }
    }

    /// <summary>
    /// Key/value pairs of a table. Dispose releases the tables and functions among them.
    /// </summary>
    public class LuaDictTable : IEnumerable<DictionaryEntry>, IDisposable
    {
        private List<DictionaryEntry> m_Entries;

        internal LuaDictTable(List<DictionaryEntry> entries)
        {
            m_Entries = entries;
        }

        public IEnumerator<DictionaryEntry> GetEnumerator()
        {
            return m_Entries.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public void Dispose()
        {
            foreach (var entry in m_Entries)
            {
                (entry.Key as LuaBaseRef)?.Dispose();
                (entry.Value as LuaBaseRef)?.Dispose();
            }
            m_Entries.Clear();
        }
    }
}
