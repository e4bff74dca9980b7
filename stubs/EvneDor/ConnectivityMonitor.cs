// Stands in for the FuzzNet backend client: watches a netter's requests and reports the connection going up or down.
using System;

namespace EvneDor
{
    public class ConnectivityMonitor
    {
        /// <summary>
        /// Shows the offline indicator while the connection is down and the game is in a zone that may show it.
        /// </summary>
        public class IndicatorController
        {
            private readonly ConnectivityMonitor m_Monitor;
            private bool m_IsInsideDisplayableZone;
            private bool m_Showing;

            public event Action<bool> OnDisplayStatusChange;

            public IndicatorController(ConnectivityMonitor pMonitor)
            {
                m_Monitor = pMonitor;
                m_Monitor.OnConnectionUp += lNetter => Refresh();
                m_Monitor.OnConnectionDown += lNetter => Refresh();
            }

            public bool IsInsideDisplayableZone
            {
                get
                {
                    return m_IsInsideDisplayableZone;
                }
                set
                {
                    m_IsInsideDisplayableZone = value;
                    Refresh();
                }
            }

            private void Refresh()
            {
                bool lShow = m_IsInsideDisplayableZone && m_Monitor.m_IsDown;
                if (lShow != m_Showing)
                {
                    m_Showing = lShow;
                    if (OnDisplayStatusChange != null)
                    {
                        OnDisplayStatusChange(lShow);
                    }
                }
            }
        }

        private static ConnectivityMonitor s_Primary;

        private readonly BasicFuzzNetter m_Netter;
        private bool m_IsDown;

        public event Action<BasicFuzzNetter> OnConnectionUp;
        public event Action<BasicFuzzNetter> OnConnectionDown;

        /// <summary>
        /// The monitor of the default netter.
        /// </summary>
        public static ConnectivityMonitor Primary
        {
            get
            {
                if (s_Primary == null)
                {
                    s_Primary = new ConnectivityMonitor(FuzzNetterManager.Instance[FuzzNetterManager.DefaultName]);
                }
                return s_Primary;
            }
        }

        public ConnectivityMonitor(BasicFuzzNetter pNetter)
        {
            m_Netter = pNetter;
            m_Netter.Monitor = this;
        }

        /// <summary>
        /// Called by the netter when a request found no server; reports the connection down once per outage.
        /// </summary>
        internal void ServerUnreachable()
        {
            if (!m_IsDown)
            {
                m_IsDown = true;
                if (OnConnectionDown != null)
                {
                    OnConnectionDown(m_Netter);
                }
            }
        }
    }
}
