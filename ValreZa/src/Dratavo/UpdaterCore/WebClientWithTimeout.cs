using System;
using System.Net;

namespace Dratavo.UpdaterCore
{
    public class WebClientWithTimeout: WebClient
    {
        private int _timeout;
        private string _userAgent;

        public int Timeout
        {
            get { return _timeout;}
            set{ _timeout = value;}
        }

        public string UserAgent
        {
            get { return _userAgent;}
            set { _userAgent = value; }
        }

        /// <summary>
        /// Constructs an instance of a WebClientWithTimeout, which allows for a request timeout
        /// and user agent that are absent in the normal WebClient.
        /// </summary>
        /// <param name="timeoutInSeconds">The timeout value in seconds (e.g. 30 is 30 seconds)</param>
        public WebClientWithTimeout(int timeoutInSeconds)
        {
            _timeout = 10 * 1000;
            this.Timeout = timeoutInSeconds * 1000;
        }

        public WebClientWithTimeout(int timeoutInSeconds, string useragent)
        {
            _timeout = 10 * 1000;
            this.Timeout = timeoutInSeconds * 1000;
            this.UserAgent = useragent;
        }

        protected override WebRequest GetWebRequest(Uri address)
        {
            WebRequest result = base.GetWebRequest(address);
            if (this.Timeout > 0)
            {
                result.Timeout = this.Timeout;
            }

            if (this.UserAgent != null)
            {
                (result as HttpWebRequest).UserAgent = this.UserAgent;
            }
            return result;
        }
    }
}
