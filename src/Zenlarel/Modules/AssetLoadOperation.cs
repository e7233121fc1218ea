/*
 * Abstract Operation base whose Progress reads 0 unless a subclass overrides it.
 */
using UnityEngine;


namespace Zenlarel.Modules
{
    public abstract class AssetLoadOperation : Operation
    {
        protected AssetLoadOperation()
        {
        }

        public override float Progress
        {
            get { return 0; }
        }
    }
}
