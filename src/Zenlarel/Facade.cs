/*
 * Keeps a registry of Module components keyed by the full type name of the type argument, plus a
 * table that maps alias strings to those type names. Both dictionaries are static, so every Facade
 * instance shares one registry. AddModule creates and initializes a module once, GetModule and
 * GetModuleByAlias look it up, and RemoveModule drops its alias, destroys the component and
 * unregisters it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Zenlarel
{
    public class Facade
    {
        protected GameObject m_Root;

        /// <summary>
        /// Keyed by Type.ToString(), e.g. "Zenlarel.Modules.SettingManager", which is the key
        /// RemoveModule expects.
        /// </summary>
        protected static Dictionary<string, Module> m_Modules = new Dictionary<string, Module>();
        /// <summary>
        /// Maps an alias to a type-name key. A later module with the same alias overwrites the
        /// entry.
        /// </summary>
        protected static Dictionary<string, string> m_Aliases = new Dictionary<string, string>();

        public Facade()
        {

        }

        /// <summary>
        /// Repeat calls return the module already registered. Otherwise the module is added as a
        /// component on m_Root, which must be set, registered and initialized.
        /// </summary>
        public T AddModule<T>() where T : Module
        {
            string typeName = typeof(T).ToString();

            Module module = null;
            m_Modules.TryGetValue(typeName, out module);
            if (module != null)
            {
                return (T)module;
            }

            module = m_Root.AddComponent<T>();
            // Registered before Initialize runs, so code inside Initialize can already find this
            // module through GetModule.
            m_Modules.Add(typeName, module);

            if (!string.IsNullOrEmpty(module.Alias))
            {
                m_Aliases[module.Alias] = typeName;
            }

            module.Initialize();

            return (T)module;
        }

        public T GetModule<T>() where T : Module
        {
            string typeName = typeof(T).ToString();
            if (!m_Modules.ContainsKey(typeName))
            {
                return null;
            }

            Module module = null;
            m_Modules.TryGetValue(typeName, out module);

            return (T)module;
        }

        public T GetModuleByAlias<T>(string alias) where T : Module
        {
            string typeName = null;
            if (!m_Aliases.TryGetValue(alias, out typeName))
            {
                return null;
            }

            if (!m_Modules.ContainsKey(typeName))
            {
                return null;
            }

            Module module = null;
            m_Modules.TryGetValue(typeName, out module);

            // The cast throws InvalidCastException when the alias names a module that is not a T.
            return (T)module;
        }

        public void RemoveModule(string typeName)
        {
            if (!m_Modules.ContainsKey(typeName))
            {
                return;
            }

            Module module = null;
            m_Modules.TryGetValue(typeName, out module);
            if (module == null)
            {
                return;
            }

            // The alias is removed only while it is still this module's; a later module may have
            // taken it over.
            string aliasOwner = null;
            if (!string.IsNullOrEmpty(module.Alias) && m_Aliases.TryGetValue(module.Alias, out aliasOwner) && aliasOwner == typeName)
            {
                m_Aliases.Remove(module.Alias);
            }

            Type type = module.GetType();
            if (type.IsSubclassOf(typeof(MonoBehaviour)))
            {
                // Unity destroys the component at the end of the frame, but the registry entry
                // below is removed at once.
                GameObject.Destroy(module);
            }

            m_Modules.Remove(typeName);
        }
    }
}
