/*
 * Bundles the outcome of an update check: a status, an optional exception, and the version and
 * update found. With no constructor, all four start null or zero until a caller sets them.
 */
using System;

namespace Dratavo.UpdaterCore
{
    public class UpdateCheckResult
    {
        private Exception _exception;
        private UpdateCheckStatus _status;
        private AppVersion _version;
        private AppUpdate _update;

        public Exception Error
        {
            get { return _exception; }
            set { _exception = value; }
        }

        public UpdateCheckStatus Status
        {
            get { return _status; }
            set { _status = value; }
        }

        public AppVersion Version
        {
            get { return _version; }
            set { _version = value; }
        }

        /// <summary>
        /// Not checked against Status, so any combination can be stored.
        /// </summary>
        public AppUpdate Update
        {
            get { return _update; }
            set { _update = value; }
        }
    }
}
