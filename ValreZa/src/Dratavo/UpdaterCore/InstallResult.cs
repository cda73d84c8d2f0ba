/*
 * Holds an install outcome as a status and an optional exception. Plain getters and setters expose
 * both, with no checks between them.
 */
using System;

namespace Dratavo.UpdaterCore
{
    public class InstallResult
    {
        private Exception _exception;
        private InstallStatus _status;

        /// <summary>
        /// Marks the result as Error and keeps the exception that caused it.
        /// </summary>
        public InstallResult(Exception ex)
        {
            Status = InstallStatus.Error;
            Error = ex;
        }

        /// <summary>
        /// Leaves Error null and Status at the enum's zero value.
        /// </summary>
        public InstallResult()
        {
        }

        public Exception Error
        {
            get { return _exception; }
            set { _exception = value; }
        }

        public InstallStatus Status
        {
            get{ return _status; }
            set{ _status = value; }
        }
    }
}
