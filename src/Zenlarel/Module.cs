using UnityEngine;

namespace Zenlarel{
    public class Module : MonoBehaviour, IModule
    {
        public virtual void Initialize()
        {

        }
    }
}
