/*
 * Carries either a successful value or a failure status together with the exception that caused
 * it.
 */
using System;

namespace Dratavo.CloudServices.Client
{
    public class ServiceResult<V>
    {
        public ServiceResultStatus Status { get; private set; }
        public Exception Exception { get; private set; }
        public V Value { get; private set; }

        public ServiceResult(V value)
        {
            Value = value;
            Status = ServiceResultStatus.Successful;
        }

        /// <summary>
        /// Value stays default(V) here, so check Status before reading it.
        /// </summary>
        public ServiceResult(ServiceResultStatus status, Exception ex = null)
        {
            Status = status;
            Exception = ex;
        }
    }
}
