/*
 * Wraps calls to a WCF client in a retry loop that returns ServiceResult statuses instead of
 * throwing. TryCall makes sure a usable client exists and runs the caller's delegate on it. After
 * security, endpoint or communication errors, or a renewed session, it closes the channel, builds
 * a new one through CreateClient and retries until attemptLimit is used up. Call throws on any
 * failed result, and CallAsync runs Call on a thread-pool task before passing the response to a
 * callback. All of them share the one Client field.
 */
using System;
using System.ServiceModel;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Dratavo.CloudServices.Models;
using Dratavo.Logging;

namespace Dratavo.CloudServices.Client
{
	/// <summary>
	/// Static fields are kept per closed generic type, so each TSelf gets its own Instance and
	/// Logger; Instance requires TSelf's public parameterless constructor.
	/// </summary>
	public abstract class BaseServiceClient<TSelf, TInterface, TClient> where TSelf : class, new() where TInterface : class where TClient : ClientBase<TInterface>
	{
        public static readonly TSelf Instance = new TSelf();
        protected static readonly LogCategory Logger = new LogCategory(typeof(TSelf).Name);
        
		protected TClient Client;
		protected string CurrentToken = null;

        private bool _enableCallLogging = true;
        /// <summary>
        /// Only suppresses the Info entries of Call and CallAsync; warnings and errors are still
        /// logged.
        /// </summary>
        public bool EnableCallLogging { get { return _enableCallLogging; } set { _enableCallLogging = value; } }

        public delegate TResponse CallDelegate<out TResponse>(TClient client);

        /// <summary>
        /// Never lets an exception escape. With the default attemptLimit of 2, a first
        /// EndpointNotFoundException leaves tryCount at 1, so it reconnects and loops; a second
        /// leaves it at 2 and returns Communication. A limit of 0 or less skips the loop entirely.
        /// </summary>
        public ServiceResult<TResponse> TryCall<TResponse>(CallDelegate<TResponse> call, string failureLogMessage = null, int attemptLimit = 2)
        {
            try
            {
                int tryCount = 0;

                failureLogMessage = failureLogMessage ?? "Service Call Error";

                while (tryCount++ < attemptLimit)
                {
                    try
                    {
                        EnsureClient();
                        return new ServiceResult<TResponse>(call(Client));
                    }
                    catch (System.ServiceModel.Security.SecurityNegotiationException ex)
                    {
                        // SecurityNegotiationException, FaultException and
                        // EndpointNotFoundException all derive from CommunicationException, so
                        // they must be caught before the general CommunicationException handler or
                        // that handler would take them all.
                        Logger.Warn("A security negotiation error has been detected.");
                        if (tryCount >= attemptLimit)
                        {
                            Logger.Error(ex, "A SecurityNegotiationException has occurred after " + tryCount + " attempts.");
                            return new ServiceResult<TResponse>(ServiceResultStatus.Security, ex);
                        }
                        else
                        {
                            Logger.Warn(ex, "A SecurityNegotiationException has occurred. Attempting to reconnect...");
                            Reconnect();
                        }
                    }
                    catch (FaultException ex)
                    {
                        Logger.Error(ex, failureLogMessage);
                        // HandleServiceFault runs even on the last attempt, so a token renewal and
                        // reconnect can happen with no retry after it; only a true result with
                        // attempts left loops again.
                        if (HandleServiceFault<TResponse>(ex) && tryCount < attemptLimit)
                        {
                            continue;
                        }
                        return new ServiceResult<TResponse>(ServiceResultStatus.Fault, ex);
                    }
                    catch (EndpointNotFoundException ex)
                    {
                        if (!IsConnectionAvailable)
                        {
                            Logger.Warn("An active Internet connection is not currently available.");
                        }
                        else
                        {
                            Logger.Error(ex, failureLogMessage);
                        }

                        if (tryCount >= attemptLimit)
                        {
                            return new ServiceResult<TResponse>(ServiceResultStatus.Communication, ex);
                        }

                        Reconnect();
                    }
                    catch (CommunicationException ex)
                    {
                        if (!IsConnectionAvailable)
                        {
                            Logger.Warn("An active Internet connection is not currently available.");
                            return new ServiceResult<TResponse>(ServiceResultStatus.Communication, ex);
                        }

                        Logger.Error(ex, failureLogMessage);

                        // Logger special processing on specific communication error types.
                        var message = ex.Message.ToLowerInvariant();
                        if (message.Contains("certificate") || message.Contains("protocol"))
                        {
                            Logger.Warn("A certitficate or protocol error has been detected.");
                        }

                        if (tryCount >= attemptLimit)
                        {
                            return new ServiceResult<TResponse>(ServiceResultStatus.Communication, ex);
                        }

                        Reconnect();

                    }
                    catch (Exception ex)
                    {
                        // Unexpected.
                        Logger.Error(ex, failureLogMessage);
                        return new ServiceResult<TResponse>(ServiceResultStatus.Exception, ex);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Fatal error during TryCall: " + failureLogMessage);
            }
            // Reached only when the outer catch fires or the loop never runs, so this result
            // carries no exception.
            return new ServiceResult<TResponse>(ServiceResultStatus.Exception);
         }

        /// <summary>
        /// Logs the start synchronously and then returns without waiting; the call and
        /// responseHandler run on a thread-pool task, so the handler must not assume it runs on the
        /// caller's thread.
        /// </summary>
        public void CallAsync<TResponse>(
            string description,
            CallDelegate<TResponse> call,
            Action<TResponse> responseHandler,
            object logEntryArgs = null,
            int attemptLimit = 2)
        {
            if (EnableCallLogging)
            {
                try { Logger.Info(description, logEntryArgs); }
                catch (Exception ex) { Logger.Error(ex, "Failed to write log entry!"); }
            }

            // Run the service call on a separate thread to avoid interfering with the current thread.
            Task.Factory.StartNew(() =>
            {
                // Try to get the response.
                TResponse response;
                // Call throws for any non-successful result, so on failure the error is logged
                // here and responseHandler is never invoked.
                try { response = Call(description, call, attemptLimit); }
                catch (Exception ex)
                {
                    Logger.Error(ex, description, logEntryArgs);
                    return;
                }

                // Call the response handler.
                try { responseHandler(response); }
                catch (Exception ex)
                {
                    Logger.Error(ex, description, logEntryArgs);
                }
            }, CancellationToken.None, TaskCreationOptions.None, TaskScheduler.Default);
        }

        /// <summary>
        /// Turns TryCall's status into an exception: failures are logged with description and
        /// rethrown as a plain Exception whose InnerException is the captured one, which is null
        /// when TryCall returned Exception without one.
        /// </summary>
        public TResponse Call<TResponse>(string description, CallDelegate<TResponse> call, int attemptLimit = 2)
        {
            if (EnableCallLogging) { Logger.Info("Making service call: " + description); }

            var result = TryCall<TResponse>(call, attemptLimit: attemptLimit);

            if (result.Status == ServiceResultStatus.Successful) { return result.Value; }
            
            Logger.Error(result.Exception, description);

            throw new Exception(description, result.Exception);
        }

		/// <summary>
		/// Always closes the connection first. A fault counts as renewable only when its message
		/// parses as an integer that maps to InvalidSession or ExpiredSession; then a successful
		/// RenewToken leads to a reconnect and true, and every other case returns false.
		/// </summary>
		protected virtual bool HandleServiceFault<V>(FaultException ex)
		{
			CloseConnection();

            int status = -1;
            if (!int.TryParse(ex.Message, out status)) { return false; }

			var authStatus = (AuthenticationStatus)status;

			if (authStatus == AuthenticationStatus.InvalidSession || authStatus == AuthenticationStatus.ExpiredSession)
			{
				Logger.Info("Renewing token...");

				if (RenewToken())
				{
					Reconnect();
					return true;
				}
			}
			else
			{
				Logger.Error(ex, "Unexpected service fault!");
			}

            return false;
		}

		/// <summary>
		/// The base version always reports failure, so session faults are not retried unless a
		/// subclass overrides this and refreshes its token.
		/// </summary>
		protected virtual bool RenewToken()
		{
			// No-op
			return false;
		}

		/// <summary>
		/// Keeps a client in the Created, Opening or Opened state and replaces a null, Faulted,
		/// Closing or Closed one.
		/// </summary>
		protected void EnsureClient()
		{
			var client = Client;
			if (client != null &&
                client.State != CommunicationState.Faulted &&
				client.State != CommunicationState.Closing &&
				client.State != CommunicationState.Closed)
			{
				return;
			}

			Reconnect();
		}

		protected void Reconnect()
		{
			CloseConnection();

			Client = CreateClient();
		}

		private void CloseConnection()
		{
			var client = Client;

			try
			{
				if (client == null)
				{
					return;
				}

				if (client.State == CommunicationState.Closed)
				{
					return;
				}

                Logger.Info("Closing service client connection...");

                try
                {
					((ICommunicationObject)client).Close(TimeSpan.FromSeconds(2));
                }
                catch
                {
					client.Abort();
                }
			}
			catch (Exception ex)
			{
                Logger.Error(ex, "General error when closing client.");
			}
			finally
			{
				// Clears the field only if it still refers to the client handled here, so a client
				// stored meanwhile by another caller is left in place.
				if (client == Client)
				{
					Client = null;
				}
			}
		}

		protected abstract TClient CreateClient();

        private bool IsConnectionAvailable
        {
            get
            {
                try
                {
                    // Ping google to see if the Internet connection is up.
                    using (var tcp = new TcpClient("www.google.com", 80))
                    {
                        tcp.Close();
                        return true;
                    }
                }
                catch
                {
                    return false;
                }
            }
        }

        public void Close()
        {
            CloseConnection();
        }
	}
}
