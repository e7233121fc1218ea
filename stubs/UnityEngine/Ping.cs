// Stand-in for Unity's UnityEngine.Ping: sends one ICMP echo on a background task. A host that
// does not answer never becomes done, so callers time out on their own.
using System.Net.NetworkInformation;
using System.Threading.Tasks;

namespace UnityEngine
{
    public sealed class Ping
    {
        private volatile bool m_IsDone;

        public Ping(string address)
        {
            Task.Run(() => Send(address));
        }

        public bool isDone
        {
            get { return m_IsDone; }
        }

        private void Send(string address)
        {
            try
            {
                using (var ping = new System.Net.NetworkInformation.Ping())
                {
                    PingReply reply = ping.Send(address, 5000);
                    if (reply.Status == IPStatus.Success)
                    {
                        m_IsDone = true;
                    }
                }
            }
            catch (PingException)
            {
                // Unresolvable or unreachable: stays pending.
            }
        }
    }
}
