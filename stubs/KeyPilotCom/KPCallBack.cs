// Stand-in for the driver library of the USB key reader: event mode. A background thread polls
// the readers file and reports keys put on, replaced or taken off and a reader that is gone.
using System;
using System.Threading;

namespace KeyPilotCom
{
    public class KPCallBack
    {
        public delegate void KpEventDelegate(int deviceID_, KP_KEYDATA kpData_, bool disconnected_);

        const int PollMilliseconds = 300;

        static readonly KPCallBack s_instance = new KPCallBack();

        // Each run gets its own token; stopEventMode only marks it, so it never waits for the thread.
        CancellationTokenSource m_run;

        public static KPCallBack getInstance()
        {
            return s_instance;
        }

        public bool EventModeStarted
        {
            get { lock (this) return m_run != null; }
        }

        public KP_RETURN startEventMode(int deviceID_, KpEventDelegate callback_)
        {
            KP_RETURN ret;
            Reader reader = KeyPilot.ConnectedReader(deviceID_, out ret);
            if (reader == null)
                return ret;
            lock (this)
            {
                if (m_run != null)
                    m_run.Cancel();
                m_run = new CancellationTokenSource();
                CancellationToken token = m_run.Token;
                Thread thread = new Thread(() => Poll(deviceID_, callback_, reader.keyID, token));
                thread.IsBackground = true;
                thread.Start();
            }
            return KP_RETURN.KP_ERROR_OK;
        }

        public KP_RETURN stopEventMode(int deviceID_, KpEventDelegate callback_)
        {
            lock (this)
            {
                if (m_run == null)
                    return KP_RETURN.KP_ERROR_NOT_CONNECTED;
                m_run.Cancel();
                m_run = null;
            }
            return KP_RETURN.KP_ERROR_OK;
        }

        void Poll(int deviceID_, KpEventDelegate callback_, String keyID_, CancellationToken token_)
        {
            while (!token_.WaitHandle.WaitOne(PollMilliseconds))
            {
                Reader reader = KeyPilot.FindReader(deviceID_);
                if (reader != null && reader.keyID == keyID_)
                    continue;
                if (token_.IsCancellationRequested)
                    return;
                if (reader == null)
                {
                    callback_(deviceID_, KeyPilot.KeyData(null, "DISCONNECTED"), true);
                    return;
                }
                keyID_ = reader.keyID;
                callback_(deviceID_, KeyPilot.KeyData(reader, reader.HasKey ? "KEY_PRESENT" : "KEY_REMOVED"), false);
            }
        }
    }
}
