/*
 * Pings an address with Unity's Ping and gives up after a timeout built by summing Time.deltaTime,
 * so Update must be called once per frame for the timer to advance. A reply sets m_IsDone; a
 * timeout sets Error instead.
 */
using System;
using UnityEngine;
using Zenlarel.Utilities;

namespace Zenlarel.Modules
{
    public class PingOperation : Operation
    {
        private string m_Url;
        private float m_Timer;
        private float m_Timeout;
        private Ping m_Ping;
        private bool m_IsDone;
        private string m_Error;

        public PingOperation(string url, float timeout = 2.0f)
        {
            m_Url = url;
            m_Timer = 0.0f;
            m_Timeout = timeout;
        }

        public override string Error
        {
            get { return m_Error;  }
        }

        public override float Progress
        {
            // Progress reaches 1 only on a reply; a timeout leaves it at 0.
            get { return m_IsDone ? 1.0f : 0.0f; }
        }

        public override void Start()
        {
            m_Ping = new Ping(m_Url);
        }

        public override bool Update()
        {
            if(m_Ping.isDone)
            {
                m_IsDone = true;
                return false;
            }

            m_Timer += Time.deltaTime;
            if(m_Timer > m_Timeout)
            {
                m_Error = "fail";
                return false;
            }
            return true;
        }

        public override bool IsDone()
        {
            return !string.IsNullOrEmpty(m_Error) || m_IsDone;
        }
    }
}
