using System;
using System.IO.Packaging;

namespace Dratavo.UpdaterCore
{
    #region UpdateCompleteEventArgs

    /// <summary>
    /// Represents the event arguments of an update operation.
    /// </summary>
    public class UpdateCompleteEventArgs : EventArgs
    {
        private AppUpdate _update;
        private Exception _error;
        private bool _isComplete;

        public AppUpdate Update
        {
            get { return _update; }
            set { _update = value; }
        }

        public Exception Error
        {
            get { return _error; }
            set { _error = value; }
        }

        public bool IsComplete
        {
            get { return _isComplete; }
            set { _isComplete = value; }
        }
    }

    #endregion UpdateCompleteEventArgs

    /// <summary>
    /// Represents the event arguments of an update check operation.
    /// </summary>
    public class UpdateEventArgs : EventArgs
    {
        private AppUpdate _update;
        private bool _needsUpdate;
        private Exception _error;
        private bool _updateSynchronously = false;
        private bool _startTrayed = false;

        /// <summary>
        /// The AppUpdate instance containing details about the update.
        /// </summary>
        public AppUpdate Update
        {
            get { return _update; }
            set { _update = value; }
        }

        /// <summary>
        /// True if a new update is available, otherwise false.
        /// </summary>
        public bool NeedsUpdate
        {
            get { return _needsUpdate; }
            set { _needsUpdate = value; }
        }

        /// <summary>
        /// The error generated while performing the operation.
        /// </summary>
        public Exception Error
        {
            get { return _error; }
            set { _error = value; }
        }

        public bool UpdateSynchronously
        {
            get { return _updateSynchronously; }
            set { _updateSynchronously = value; }
        }

        public bool StartTrayed
        {
            get { return _startTrayed; }
            set { _startTrayed = value; }
        }
    }
}
