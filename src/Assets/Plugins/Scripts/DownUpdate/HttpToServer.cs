using System.Collections.Generic;
using System.Threading;
using Assets.Plugins.Scripts.Util;

namespace Assets.Plugins.Scripts.DownUpdate
{
    /// <summary>
    /// Sends the queued report URLs one after another, in order, on one background thread. What is
    /// queued before Start waits for it.
    /// </summary>
    public class HttpToServer : Single<HttpToServer>
    {
        private readonly Queue<string> _urls = new Queue<string>();
        private Thread _sender;

        public void Send(string url)
        {
            lock (_urls)
            {
                _urls.Enqueue(url);
                Monitor.Pulse(_urls);
            }
        }

        public void Start()
        {
            if (_sender != null)
            {
                return;
            }
            _sender = new Thread(SendLoop) { IsBackground = true };
            _sender.Start();
        }

        private void SendLoop()
        {
            while (true)
            {
                string url;
                lock (_urls)
                {
                    while (_urls.Count == 0)
                    {
                        Monitor.Wait(_urls);
                    }
                    url = _urls.Dequeue();
                }
                WebHttp.HttpGetString(url);
            }
        }
    }
}
