using System.Collections;

namespace Zenlarel.Modules
{
    /// <summary>
    /// Base of all operations. As an IEnumerator it can be yielded in a coroutine, which keeps
    /// waiting while IsDone is false.
    /// </summary>
    public abstract class Operation : IEnumerator
    {
        public abstract bool Update();

        public abstract bool IsDone();

        public object Current
        {
            get { return null; }
        }

        public abstract string Error { get; }

        public abstract float Progress { get; }

        public bool MoveNext()
        {
            return !IsDone();
        }

        public void Reset()
        {
        }

        /// <summary>
        /// The queue calls this; a subclass overrides it to begin its work.
        /// </summary>
        public virtual void Start()
        {

        }
    }
}
