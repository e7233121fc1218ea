/*
 * Holds one lazily created AppFacade shared by the whole program. Initialize must give it a root
 * GameObject before any AddModule call, because modules are added as components on that root.
 */
using Zenlarel.Modules;
using UnityEngine;

namespace Zenlarel
{

    public class AppFacade : Facade
    {
        private static AppFacade instance;

        public AppFacade()
            : base()
        {
                    
        }

        public static AppFacade Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new AppFacade();
                }

                return instance;
            }
           
        }

        public void Initialize(GameObject root)
        {
            m_Root = root;
        }
    }



}
