/*
 * Base MonoBehaviour for facade modules, giving a null Alias and an empty Initialize for
 * subclasses to override.
 */
using UnityEngine;

namespace Zenlarel{
    public class Module : MonoBehaviour, IModule
    {
        /// <summary>
        /// A second name the facade finds the module by; none by default.
        /// </summary>
        public virtual string Alias
        {
            get { return null; }
        }

        public virtual void Initialize()
        {

        }
    }
}
