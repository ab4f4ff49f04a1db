// Replacement of the IB client library: the signal between the reader thread and the thread that
// processes its messages. A signal given before the wait is not lost.
using System.Threading;

namespace IBApi
{
    public interface EReaderSignal
    {
        void issueSignal();
        void waitForSignal();
    }

    public class EReaderMonitorSignal : EReaderSignal
    {
        private readonly object _lock = new object();
        private bool _isOpen;

        public void issueSignal()
        {
            lock (_lock)
            {
                _isOpen = true;
                Monitor.PulseAll(_lock);
            }
        }

        public void waitForSignal()
        {
            lock (_lock)
            {
                while (!_isOpen)
                {
                    Monitor.Wait(_lock);
                }
                _isOpen = false;
            }
        }
    }
}
