/*
 * Runs child operations as a queue, keeping each one in one of four linked lists: pending,
 * running, finished or failed. Each Update calls QueueLooper, which updates the running
 * operations, moves finished or failed ones out, then starts pending ones until
 * MaxIntercurrentCount are running. Subclasses can react through OnOperationFailed and
 * OnOperationFinished and read the lists directly, as a progress calculation does.
 */
using System.Collections.Generic;
using Zenlarel.Utilities;
using System.Text;

namespace Zenlarel.Modules
{
    public class QueueOperation : Operation
    {
        public enum State
        {
            Pending = 1,
            Running = 2,
            Finished = 3,
            Failed = 4,
        }

        protected string m_Error;

        protected LinkedList<Operation> m_OpPending = new LinkedList<Operation>();
        protected LinkedList<Operation> m_OpRunning = new LinkedList<Operation>();
        protected LinkedList<Operation> m_OpFinished = new LinkedList<Operation>();
        protected LinkedList<Operation> m_OpFailed = new LinkedList<Operation>();

        /// <summary>
        /// Upper limit on operations running at once; the default of 1 runs them one after another.
        /// </summary>
        protected int m_MaxIntercurrentCount = 1;
        /// <summary>
        /// When true, the first failure makes the queue finish with an error and start nothing
        /// more.
        /// </summary>
        protected bool m_IsStopErrorOperationRunning = true;

        public QueueOperation() : base()
        {

        }

        public override string Error
        {
            get { return m_Error; }
        }

        public override float Progress
        {
            get { return 0.0f; }
        }

        public int MaxIntercurrentCount
        {
            get { return m_MaxIntercurrentCount; }
            set { m_MaxIntercurrentCount = value; }
        }

        /// <summary>
        /// Any state can be given, so finished or failed operations can be preloaded; a value
        /// outside the four named states is ignored.
        /// </summary>
        public void addOperation(Operation op, State state = State.Pending)
        {
            if(state == State.Pending)
            {
                this.m_OpPending.AddLast(op);
            }
            else if (state == State.Running)
            {
                this.m_OpRunning.AddLast(op);
            }
            else if(state == State.Finished)
            {
                this.m_OpFinished.AddLast(op);
            }
            else if(state == State.Failed)
            {
                this.m_OpFailed.AddLast(op);
            }
        }

        public override bool Update()
        {
            return QueueLooper();
        }

        /// <summary>
        /// Each call updates the running operations, moves finished or failed ones out, then starts
        /// pending ones up to the limit. Returns false when nothing is left, or after a failure,
        /// which starts nothing more.
        /// </summary>
        public bool QueueLooper()
        {
            // 处理过程中
            LinkedListNode<Operation> _op = m_OpRunning.First;
            LinkedListNode<Operation> _opNext;
            while (_op != null)
            {
                // The next node is taken before the current one may be moved, so the walk stays in
                // the running list.
                _opNext = _op.Next;
                Operation operation = _op.Value;
                if (operation != null)
                {
                    operation.Update();
                    // Error is checked before IsDone, so an operation that reports both counts as
                    // failed.
                    if (!string.IsNullOrEmpty(operation.Error))
                    {
                        _op.List.Remove(_op);
                        // The node itself is moved, not a new one, so operations keep their
                        // relative order in the new list.
                        m_OpFailed.AddLast(_op);
                        OnOperationFailed(operation);
                    }
                    else if (operation.IsDone())
                    {
                        _op.List.Remove(_op);
                        m_OpFinished.AddLast(_op);
                        OnOperationFinished(operation);
                    }
                }

                _op = _opNext;
            }

            // 遇到错误，直接返回，不再继续执行
            if (m_IsStopErrorOperationRunning && m_OpFailed.Count > 0)
            {
                // With the flag set, any entry in the failed list, including one preloaded through
                // addOperation, stops the queue here.
                m_Error = FindError();
                return false;
            }

            // 开始等待中的处理
            int _count = m_OpRunning.Count;
            // Slots already taken by running operations count toward the limit. Example: limit 2,
            // one running and three pending starts one this call, and that one is first updated on
            // the next call.
            _op = m_OpPending.First;
            while (_count < m_MaxIntercurrentCount && _op != null)
            {
                ++_count;

                _opNext = _op.Next;
                Operation operation = _op.Value;
                if (operation != null)
                {
                    operation.Start();
                    _op.List.Remove(_op);
                    m_OpRunning.AddLast(_op);
                }

                _op = _opNext;
            }

            // 返回有效的状态，表示有任务在跑
            if (m_OpPending.Count > 0 || m_OpRunning.Count > 0)
            {
                return true;
            }

            return false;
        }

        protected virtual void OnOperationFailed(Operation operation)
        {

        }

        protected virtual void OnOperationFinished(Operation operation)
        {

        }

        protected string FindError()
        {
            StringBuilder _builder = StringBuilderCache.Acquire();
            // The result starts with a header line, then holds each failed operation's Error on
            // its own line.
            _builder.Append("errors - \n");
            Operation _errOp = null;
            LinkedListNode<Operation> _op = m_OpFailed.First;
            LinkedListNode<Operation> _opNext = null;
            while (_op != null)
            {
                _opNext = _op.Next;
                _errOp = _op.Value;
                _builder.Append(_errOp.Error);
                _builder.Append("\n");

                _op = _opNext;
            }

            return StringBuilderCache.GetStringAndRelease(_builder);
        }

        public override bool IsDone()
        {
            // Matches QueueLooper: the queue is done after a failure when stopping on errors, or
            // once nothing is pending or running.
            return (m_IsStopErrorOperationRunning && m_OpFailed.Count > 0)
                || ((m_OpPending.Count <= 0 && m_OpRunning.Count <= 0));
        }
    }
}
