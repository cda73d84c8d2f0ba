/*
 * Checks a list of update hosts for a newer release and installs it, publishing progress through
 * bindable properties and outcomes through two events. CheckForUpdates and CheckForUpdatesAsync
 * both run CheckAndInstall. It asks each host in turn through DoCheckForUpdates (root manifest,
 * best version, then that version's Update.xml) and either raises UpdateAvailable or calls
 * InstallUpdate. DoInstallUpdate closes the app's processes, hashes local files against the
 * update's list, downloads and verifies differing ones into a per-version temp folder, copies them
 * into AppDirectory and deletes unlisted files. All steps append to one log file shared under a
 * static lock.
 */
using System;
namespace Dratavo.UpdaterCore
{
	using System.ComponentModel;
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Reflection;
	using System.Diagnostics;
	using System.IO;
	using System.Linq;
	using System.Net;
	using Dratavo.UpdaterCore;
	using System.Windows.Forms;
	using System.Threading;
	using System.Threading.Tasks;
	
	/// <summary>
	/// Implements INotifyPropertyChanged so a UI can bind to the message, step and progress
	/// properties; each setter below raises PropertyChanged with its own property name.
	/// </summary>
	public class UpdateManager : INotifyPropertyChanged
	{
		/// <summary>
		/// Created on first read of Instance; the constructor is public as well, so other instances
		/// can exist beside this one.
		/// </summary>
		private static UpdateManager mInstance = null;
		
		public static UpdateManager Instance
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

			get
			{
				if (mInstance == null)
				{
					mInstance = new UpdateManager();
				}
				
				return mInstance;
			}
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

		public UpdateManager()
		{
			// The starting values show an indeterminate "please wait" state until DoInstallUpdate
			// sets IsProgressUnknown to false.
			_updateMessage = "Please wait...";
			_updateStep = "Preparing";
			updateIsProgressUnknown = true;
			// Every construction writes a header block to the log, so each new UpdateManager adds
			// these lines.
			InitializeLogging();
		}
		
		//********************************************************************************
		// NotifyPropertyChanged (Binding) [Events]
		//********************************************************************************
		
		[field: System.NonSerialized]
		public event PropertyChangedEventHandler PropertyChanged;
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

		protected void OnPropertyChanged(string name)
		{
			// Copying the delegate to a local first means a handler removed on another thread
			// between the null check and the call cannot cause a null reference.
			PropertyChangedEventHandler handler = PropertyChanged;
			if (handler != null)
			{
				handler(this, new PropertyChangedEventArgs(name));
			}
		}
		
		//--------------------------------------------------------------------------------
		// Properties
		//--------------------------------------------------------------------------------
		
		public string UpdateMessage
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

			get
			{
				return _updateMessage;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

			set
			{
				_updateMessage = value;
				OnPropertyChanged("UpdateMessage");
			}
		} // Property UpdateMessage
		private string _updateMessage;
		
		public string UpdateStep
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

			get
			{
				return _updateStep;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

			set
			{
				_updateStep = value;
				OnPropertyChanged("UpdateStep");
			}
		} // Property UpdateStep
		private string _updateStep;
		
		public double UpdateProgress
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

			get
			{
				return _updateProgress;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

			set
			{
				_updateProgress = value;
				OnPropertyChanged("UpdateProgress");
			}
		} // Property UpdateProgress
		private double _updateProgress;
		
		public double UpdateProgressMaximum
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

			get
			{
				return _updateProgressMaximum;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

			set
			{
				_updateProgressMaximum = value;
				OnPropertyChanged("UpdateProgressMaximum");
			}
		} // Property UpdateProgressMaximum
		private double _updateProgressMaximum;
		
		public bool IsProgressUnknown
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

			get
			{
				return updateIsProgressUnknown;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

			set
			{
				updateIsProgressUnknown = value;
				OnPropertyChanged("IsProgressUnknown");
			}
		} // Property IsProgressUnknown
		/// <summary>
		/// The field initializer runs before the constructor, which then sets this to true.
		/// </summary>
		private bool updateIsProgressUnknown = false;
		
		//********************************************************************************
		// AppDirectory [Property]
		//********************************************************************************
		
		public string AppDirectory
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

			get
			{
				// Recomputed on each read from the process's entry assembly; this is the folder
				// files are verified against and installed into, not necessarily the folder of
				// this class's assembly.
				return Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
			}
		}
		
		//********************************************************************************
		// IncrementProgress [Method]
		//********************************************************************************
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

		private static bool IsInsideDirectory(string baseDir, string path)
		{
			// A null or empty base means the current directory. A separator is appended so that a
			// base of C:\app does not match a sibling path such as C:\app2\x.
			string fullBase = Path.GetFullPath(string.IsNullOrEmpty(baseDir) ? "." : baseDir);
			if (!fullBase.EndsWith(Path.DirectorySeparatorChar.ToString()))
			{
				fullBase += Path.DirectorySeparatorChar;
			}
			
			string fullPath = Path.GetFullPath(path);
			// Case-insensitive prefix test on resolved paths. With base C:\app\, the name
			// "sub\y.dll" gives C:\app\sub\y.dll and returns true. The name "..\x.dll" resolves to
			// C:\x.dll, and a rooted name such as D:\x replaces the base in Path.Combine; both
			// return false.
			return fullPath.StartsWith(fullBase, StringComparison.OrdinalIgnoreCase);
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

		public void IncrementProgress(int step, string message)
		{
			// Moves the bar one tick whatever step is; step only labels the text, so
			// IncrementProgress(2, ...) shows "Step 2 of 3" with TotalSteps at 3.
			UpdateProgress += 1;
			UpdateStep = "Step " + step + " of " + TotalSteps;
			UpdateMessage = message;
		}
		
		//********************************************************************************
		// Logging
		//********************************************************************************
		
		private static readonly object sLock = new object();
		/// <summary>
		/// Static, but each instance's InitializeLogging sets it, so all instances write to the
		/// path set last.
		/// </summary>
		private static string _logPath = null;
		
		//********************************************************************************
		// InitializeLogging [Method]
		//********************************************************************************
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

		public void InitializeLogging()
		{
			// Places the log one level above the app directory: an app directory of C:\app\bin
			// gives C:\app\bin\..\Updater.log, which the file APIs resolve to C:\app\Updater.log.
			_logPath = Path.Combine(AppDirectory, "..", "Updater.log");
			Log("--------------------");
			Log("Operating System: {0}", Environment.OSVersion);
			Log("Application Folder: {0}", AppDirectory);
			Log("--------------------");
		}
		
		//********************************************************************************
		// Log [Method]
		//********************************************************************************
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

		public void Log(string data)
		{
			// Any failure, such as a missing folder or a locked log file, is swallowed, so logging
			// never throws into the update code.
			try
			{
				// The static lock serialises writers across threads and instances, since checks
				// can run on task threads.
				lock (sLock)
				{
					if (!File.Exists(_logPath))
					{
						File.CreateText(_logPath).Dispose();
					}
				
					using (StreamWriter sw = File.AppendText(_logPath))
					{
						// Each line is prefixed with a UTC timestamp to the second, in
						// year-month-day hour:minute:second form.
						sw.WriteLine("[" + DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss") + "] " + data);
					}
				}
			}
			catch
			{
			}
		}
		
		//********************************************************************************
		// Log [Method] (Formatted)
		//********************************************************************************
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

		public void Log(string msg, params object[] pArgs)
		{
			// pArgs go through string.Format, so literal braces in msg must be doubled; a bad
			// placeholder throws FormatException here, before Log's own catch is reached.
			Log(string.Format(msg, pArgs));
		}
		
		//********************************************************************************
		// LogError [Method]
		//********************************************************************************
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

		public void LogError(Exception x, string message = null)
		{
			// When given, the caller's message is put on its own line above the exception text.
			string exMessage = BuildExceptionMessage(x);
			if (message != null)
			{
				exMessage = message + Environment.NewLine + exMessage;
			}
			
			Log(exMessage);
		}
		
		//********************************************************************************
		// BuildExceptionMessage [Method]
		//********************************************************************************
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

		public static string BuildExceptionMessage(Exception x)
		{
			// When x has an inner exception, x itself is skipped and the chain is walked from the
			// inner one down. For A wrapping B wrapping C, the text holds blocks for B then C, and
			// A's message does not appear.
			Exception logException = x;
			if (x.InnerException != null)
			{
				logException = x.InnerException;
			}
				
			string errorMessage = string.Empty;
			for (Exception e=logException; e != null; e=e.InnerException)
			{
				// A newline goes between blocks, not before the first one.
				if (errorMessage != string.Empty)
				{
					errorMessage += Environment.NewLine;
				}
				
				errorMessage += "Type: " + e.GetType().ToString() + Environment.NewLine + Environment.NewLine +
				"Message: " + e.Message + Environment.NewLine + Environment.NewLine +
				"Stack Trace: " + e.StackTrace + Environment.NewLine;
			}
			
			return errorMessage;
		}
		
		//********************************************************************************
		// Update Events
		//********************************************************************************
		
		public event EventHandler<UpdateEventArgs> UpdateAvailable;

		/// <summary>
		/// Reports install outcomes: IsComplete true with no error on success, false with the error
		/// otherwise. UpdateAvailable reports check results instead.
		/// </summary>
		public event EventHandler<UpdateCompleteEventArgs> UpdateComplete;
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

		private void RaiseCheckError(Exception ex)
		{
			// Reports a failed check through UpdateAvailable, carrying the error with NeedsUpdate
			// false and no update.
			if (UpdateAvailable != null)
			{
				UpdateAvailable(this, new UpdateEventArgs()
				{
					Error = ex,
					Update = null,
					NeedsUpdate = false,
				});
			}
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

		private void RaiseUpdateError(Exception ex, AppUpdate update)
		{
			// update is null when the failure came before any install started, as in the
			// check-error branch of CheckAndInstall.
			if (UpdateComplete != null)
			{
				UpdateComplete(this, new UpdateCompleteEventArgs()
				{
					Error = ex,
					IsComplete = false,
					Update = update,
				});
			}
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

		private void RaiseUpdateComplete(AppUpdate update)
		{
			if (UpdateComplete != null)
			{
				UpdateComplete(this, new UpdateCompleteEventArgs()
				{
					Error = null,
					IsComplete = true,
					Update = update,
				});
			}
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

		private void RaiseUpdateAvailable(AppUpdate update)
		{
			if (UpdateAvailable != null)
			{
				UpdateAvailable(this, new UpdateEventArgs()
				{
					Update = update,
					NeedsUpdate = true,
				});
			}
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

		private void RaiseNoUpdateAvailable()
		{
			// Update and Error keep their defaults, so handlers tell this event from
			// RaiseUpdateAvailable only by NeedsUpdate being false.
			if (UpdateAvailable != null)
			{
				UpdateAvailable(this, new UpdateEventArgs()
				{
					NeedsUpdate = false,
				});
			}
		}
		
		//********************************************************************************
		// GetAppManifest [Method]
		//********************************************************************************
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

		public AppManifest GetAppManifest(Uri host)
		{
			byte[] bytes = null;
			Uri rootManifestUrl = new Uri(host + "Manifest.xml");
			
			Log("[GetAppManifest] Getting root manifest from: " + rootManifestUrl);
			try
			{
				// This call passes a timeout argument of 5; GetAppUpdate passes 10, or 5 for
				// integrity checks, and the install downloads pass 600.
				using (WebClientWithTimeout client = new WebClientWithTimeout(5))
				{
					bytes = client.DownloadData(rootManifestUrl);
				}
			}
			catch (Exception x)
			{
				Log("[GetAppManifest] Failed to download root manifest from: " + rootManifestUrl.ToString() + ". Error: " + x.Message + ". Stack: " + x.StackTrace);
				// Download and parse failures are both logged and give null rather than throwing;
				// DoCheckForUpdates turns that null into an Error result.
				return null;
			}
			
			try
			{
				return AppManifest.Deserialize(bytes);
			}
			catch (Exception x)
			{
				Log("[GetAppManifest] Failed to deserialize root manifest XML from: " + rootManifestUrl.ToString() + ". Error: " + x.Message + ". Stack: " + x.StackTrace);
			}
			
			return null;
		}
		
		//********************************************************************************
		// DetermineBestVersion [Method]
		//********************************************************************************
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

		private AppVersion DetermineBestVersion(Version installedVersion, ReleaseTypes installedReleaseType, ReleaseTypes preferredReleaseType, IEnumerable<AppVersion> appVersions)
		{
			// Keeps only versions whose release type is at most the preferred one; this comparison
			// depends on the numeric order of the ReleaseTypes values.
			AppVersion[] versions = appVersions
				.Where(p => p.ReleaseType <= preferredReleaseType)
				.ToArray();

			// Installed version is beta+ and preferred version is release
			if (preferredReleaseType < installedReleaseType)
			{
				Log("[DetermineBestVersion] The preferred release type '" + preferredReleaseType + "' is less than the installed release type '" + installedReleaseType + "'.");
				
				var latestDowngradeVersion = versions.OrderByDescending(p => p.Version).FirstOrDefault();
				
				if (latestDowngradeVersion != null)
				{
					Log("[DetermineBestVersion] Found downgrade version '" + latestDowngradeVersion.VersionString + "' with release type '" + latestDowngradeVersion.ReleaseType + "'");
				}
				else
				{
					Log("[DetermineBestVersion] Unable to find downgrade version!");
				}
				
				return latestDowngradeVersion;
			}

			// Check for upgrades with the preferred release type
			AppVersion latestUpgradeVersion = versions.Where(p => p.Version > installedVersion).OrderByDescending(p => p.Version).FirstOrDefault();
			if (latestUpgradeVersion != null)
			{
				Log("[DetermineBestVersion] Found upgrade version: " + latestUpgradeVersion.VersionString);
				return latestUpgradeVersion;
			}

			// Use fallback version
			AppVersion latestVersion = versions.OrderByDescending(p => p.Version).FirstOrDefault();
			if (latestVersion != null)
			{
				Log("[DetermineBestVersion] Found best version: " + latestVersion.VersionString);
			}
			else
			{
				Log("[DetermineBestVersion] Found no version.");
			}
			
			return latestVersion;
		}
		
		//********************************************************************************
		// DoCheckForUpdates [Method]
		//********************************************************************************
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

		private UpdateCheckResult DoCheckForUpdates(Uri host, ReleaseTypes installedReleaseType, ReleaseTypes preferredReleaseType)
		{
			// Each failure, including a null manifest or a null update, is thrown inside this try
			// and returned as an Error result that carries the exception.
			Version currentVersion = null;
			try
			{
				AppManifest appInfo = GetAppManifest(host);
				if (appInfo == null)
				{
					throw new Exception("The app manifest could not be downloaded from: " + host);
				}
				
				// A relative ExecutableFilename is resolved against the process's current working
				// directory, not against AppDirectory.
				if (File.Exists(appInfo.ExecutableFilename))
				{
					FileVersionInfo executingFileVersion = FileVersionInfo.GetVersionInfo(appInfo.ExecutableFilename);
					// ProductVersion must parse as System.Version; text such as "1.2.3-beta"
					// throws, and the check ends as an Error result.
					currentVersion = new Version(executingFileVersion.ProductVersion);
				}
				else
				{
					Log("The executable '" + appInfo.ExecutableFilename + "' could not be found");
					currentVersion = new Version(0,0,0,0);
				}
				
				AppVersion latestVersion = DetermineBestVersion(currentVersion, installedReleaseType, preferredReleaseType, appInfo.Versions);
				// A NoUpdate result is returned only when no version was found or the best one
				// equals the installed version; any other best version continues to the download
				// below.
				if (latestVersion == null || latestVersion.Version == currentVersion)
				{
					Log("[DoCheckForUpdates] No update found for installed version '" + currentVersion.ToString() + "' of release type '" + installedReleaseType + "' with preferred release type '" + preferredReleaseType + "'");
					
					return new UpdateCheckResult()
					{
						Version = latestVersion,
						Status = UpdateCheckStatus.NoUpdate
					};
				}

				// The update XML is fetched under the chosen version's own release type, which can
				// be lower than the preferred type.
				AppUpdate latestUpdate = GetAppUpdate(host, latestVersion.ReleaseType, latestVersion.Version);
				if (latestUpdate == null)
				{
					throw new Exception("App update failed to download properly.");
				}
				
				return new UpdateCheckResult()
				{
					Version = latestVersion,
					Update = latestUpdate,
					Status = UpdateCheckStatus.UpdateAvailable
				};
			}
			catch (Exception x)
			{
				LogError(x, "[DoCheckForUpdates] General exception occured.");
				return new UpdateCheckResult()
				{
					Status = UpdateCheckStatus.Error,
					Error = x,
				};
			}
		}
		
		//********************************************************************************
		// CheckAndInstall [Method]
		//********************************************************************************
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

		private UpdateCheckResult CheckAndInstall(Uri[] hosts, ReleaseTypes installedReleaseType, ReleaseTypes preferredReleaseType, bool checkOnly, bool raiseEvents)
		{
			// Starts as Error, so if no host gives a usable answer the error branch below runs.
			var result = new UpdateCheckResult() { Status = UpdateCheckStatus.Error };
			
			Log("[CheckAndInstall] Checking for updates from the following hosts: " + string.Join(", ", hosts.Select(p => p.ToString())) + ". Installed type '" + installedReleaseType + "' and preferred type '" + preferredReleaseType + "'");
			
			Uri preferredHost = null;
			
			foreach (var host in hosts)
			{
				Log("[CheckAndInstall] Trying host: " + host);
				UpdateMessage = "Checking for updates...";
				try
				{
					result = DoCheckForUpdates(host, installedReleaseType, preferredReleaseType);
					// A NoUpdate or UpdateAvailable answer ends the search; only an Error result
					// moves on to the next host.
					if (result.Status != UpdateCheckStatus.Error)
					{
						preferredHost = host;
						break;
					}
				}
				catch (Exception x)
				{
					LogError(x, "[CheckAndInstall] Failed to check for updates from host: " + host);
				}
			}
			
			if (preferredHost != null)
			{
				Log("[CheckAndInstall] Preferred host determined to be: " + preferredHost);
				
				// Moves the host that answered to the front and keeps the others in their order,
				// because LINQ ordering is stable; InstallUpdate then tries that host first.
				hosts = hosts.OrderByDescending(p => p.Equals(preferredHost)).ToArray();
			}
			
			switch (result.Status)
			{
				case UpdateCheckStatus.Error:
					LogError(result.Error, "Failed to check for updates!");
					UpdateMessage = "An error occured while connecting to update server.";
					if (raiseEvents)
					{
						RaiseUpdateError(result.Error, null);
					}
					break;
					
				case UpdateCheckStatus.NoUpdate:
					if (result.Version == null)
					{
						Log("[CheckAndInstall] Latest version is NULL");
					}
					else
					{
						Log("[CheckAndInstall] Latest version is release type '{0}' and version '{1}'", result.Version.ReleaseType, result.Version.VersionString);
					}
					
					Log("[CheckAndInstall] No update is available.");
					UpdateMessage = "No updates are available. You are using the latest version of Dratavo.";
					if (raiseEvents)
					{
						RaiseNoUpdateAvailable();
					}
					break;
					
				case UpdateCheckStatus.UpdateAvailable:
					// With checkOnly false the install runs here on the same thread, and its
					// outcome is raised through UpdateComplete whatever raiseEvents says;
					// UpdateAvailable is not raised in that case.
					if (!checkOnly)
					{
						InstallUpdate(hosts, result.Update);
					}
					else if (raiseEvents)
					{
						RaiseUpdateAvailable(result.Update);
					}
					break;
			}

			// The result describes only the check; whether the install succeeded is reported
			// through UpdateComplete, not here.
			return result;
		}
		
		//********************************************************************************
		// GetAppUpdate [Method]
		//********************************************************************************
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

		public AppUpdate GetAppUpdate(Uri host, ReleaseTypes releaseType, Version version, bool isIntegrityCheck = false)
		{
			// A null host is logged and gives null instead of an exception.
			if (host == null)
			{
				Log("Unable to get app update XML. The 'host' parameter is null.");
				return null;
			}
			
			byte[] bytes = null;
			Uri updateUrl = null;
			
			try
			{
				updateUrl = new Uri(host, releaseType + "/" + version + "/Update.xml");
			}
			catch (Exception x)
			{
				LogError(x, "Failed to create valid update URL update XML from host '" + host + "' and release type '" + releaseType + "'");
				return null;
			}

			Log((isIntegrityCheck ? "[IntegrityCheck]" : "[GetAppUpdate]") + " Getting application version manifest from: " + updateUrl);
			
			try
			{
				// Integrity checks use the shorter timeout argument.
				int timeout = isIntegrityCheck ? 5 : 10;
				
				using (WebClientWithTimeout client = new WebClientWithTimeout(timeout))
				{
					bytes = client.DownloadData(updateUrl);
				}
			}
			catch (Exception x)
			{
				// version only changes the wording of the log entry; either way the method returns
				// null.
				if (version == null)
				{
					LogError(x, "Failed to download application update from: " + updateUrl);
				}
				else
				{
					LogError(x, "Version specific application update file failed to download from: " + updateUrl);
				}
				
				return null;
			}
			
			try
			{
				return AppUpdate.Deserialize(bytes);
			}
			catch (Exception x)
			{
				Log("Failed to deserialize update XML from: " + updateUrl.ToString() + ". Error: " + x.Message + ". Stack: " + x.StackTrace);
			}
			
			return null;
		}
		
		//********************************************************************************
		// CheckForUpdates [Method]
		//********************************************************************************
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

		public UpdateCheckResult CheckForUpdates(Uri[] hosts, ReleaseTypes preferredReleaseType, ReleaseTypes installedReleaseType, bool checkOnly, bool raiseEvents)
		{
			try
			{
				var task = new Task<UpdateCheckResult>(() =>
				{
					// CheckAndInstall takes the installed type before the preferred one, the
					// reverse of this method's parameters, so the arguments are swapped here on
					// purpose.
					return CheckAndInstall(hosts, installedReleaseType, preferredReleaseType, checkOnly, raiseEvents);
				});
				
				// RunSynchronously runs the check on the calling thread, and Result returns its
				// value; an exception inside the task comes out of Result as an AggregateException
				// and is caught below.
				task.RunSynchronously();
				return task.Result;
			}
			catch (Exception x)
			{
				LogError(x, "CheckForUpdates failed, due to a task error.");
				
				return new UpdateCheckResult
				{
					Error = x,
					Status = UpdateCheckStatus.Error
				};
			}
		}
		
		//********************************************************************************
		// CheckForUpdatesAsync [Method]
		//********************************************************************************
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

		public void CheckForUpdatesAsync(Uri[] hosts, ReleaseTypes preferredReleaseType, ReleaseTypes installedReleaseType, bool checkOnly, bool raiseEvents)
		{
			try
			{
				// Start queues the work to the thread pool and returns at once. The outcome
				// reaches the caller only through events, and the catch below covers only a
				// failure to start the task.
				var task = new Task(() =>
				{
					CheckAndInstall(hosts, installedReleaseType, preferredReleaseType, checkOnly, raiseEvents);
				});
				
				task.Start();
			}
			catch (Exception x)
			{
				LogError(x, "CheckForUpdatesAsync failed, due to a task error.");
				
				if (raiseEvents)
				{
					RaiseUpdateError(x, null);
				}
			}
		}
		
		//********************************************************************************
		// Installation
		//********************************************************************************

		private const int TotalSteps = 3;

		//********************************************************************************
		// PatchUpdater [Method]
		//********************************************************************************
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

		public bool PatchUpdater(Uri[] hosts, AppUpdate update)
		{
			// Replaces the updater's own exe when it is missing or its hash differs from the
			// update's entry, trying each host until one download succeeds. Returns true when no
			// patch is needed or a download succeeded, and false otherwise.
			try
			{
				// Get the updater's current working directory.
				string updaterDir = Path.GetDirectoryName(typeof(UpdateManager).Assembly.Location);
				// The updater's folder is taken from this class's assembly location rather than
				// from the entry assembly.
				if (updaterDir == null)
				{
					Log("[PatchUpdater] Unable to determine the working directory. The updater will not be patched!");
					return false;
				}

				// Patch the updater.
				var updaterFile = update.Files.FirstOrDefault(p => p.Name.ToLowerInvariant() == "valreza.exe");
				if (updaterFile == null)
				{
					Log("[PatchUpdater] The updater exe is missing from the update's manifest. The updater will not be patched!");
					return false;
				}

				// Compare the clientupdater file hash.
				bool doPatchUpdater = false;
				var currentUpdaterPath = Path.Combine(updaterDir, updaterFile.Name);
				if (!File.Exists(currentUpdaterPath))
				{
					doPatchUpdater = true;
				}
				else
				{
					string fileHash = FileHelper.GetFileHash(currentUpdaterPath);
					if (updaterFile.Hash != fileHash)
					{
						doPatchUpdater = true;
					}
				}

				// Perform the download and patch process.
				bool wasSuccessful = !doPatchUpdater;
				if (doPatchUpdater)
				{
					Log("[PatchUpdater] The updater will be patched!");
					foreach (var host in hosts)
					{
						// Each failed host is logged and the next one tried; if every host fails,
						// false is returned.
						wasSuccessful = DownloadUpdateFile(host, update, updaterFile);
						if (wasSuccessful)
						{
							break;
						}
						else
						{
							Log("[PatchUpdater] Failed to download updater from:" + host);
						}
					}
				}
				
				return wasSuccessful;
			}
			catch (Exception patchError)
			{
				LogError(patchError, "[PatchUpdater] Failed to patch updater!");
				return false;
			}
		}
		
		//********************************************************************************
		// DownloadUpdateFile [Method]
		//********************************************************************************
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

		private bool DownloadUpdateFile(Uri host, AppUpdate update, AppUpdateFile file)
		{
			try
			{
				// Build the paths.
				var appDirPath = AppDirectory;
				var tempFolder = FileHelper.TempPath;
				tempFolder = Path.Combine(tempFolder, update.Version.ToString());
				
				using (WebClient webClient = new WebClient())
				{
					var filePath = Path.Combine(tempFolder, file.Name + ".zip");
					// All three containment tests must pass, for the zip path, the extracted path
					// under the temp folder and the final path under the app directory. A name
					// such as "..\..\x" fails at least one, and the file is refused.
					if (!IsInsideDirectory(tempFolder, filePath) ||
						!IsInsideDirectory(tempFolder, Path.Combine(tempFolder, file.Name)) ||
						!IsInsideDirectory(appDirPath, Path.Combine(appDirPath, file.Name)))
					{
						Log("[PatchUpdater] Invalid file name in update: {0}", file.Name);
						return false;
					}
					var fileDir = Path.GetDirectoryName(filePath);

					if (!Directory.Exists(fileDir))
					{
						Directory.CreateDirectory(fileDir);
					}

					// Manifest names use backslashes, which are turned into URL slashes, so
					// "sub\a.dll" is fetched as host/type/version/sub/a.dll.zip.
					var updateFileUrl = new Uri(host, update.ReleaseType.ToString() + "/" + update.CurrentVersion + "/" + file.Name.Replace(@"\", "/") + ".zip");
					Log("[PatchUpdater] Downloading File: {0}", updateFileUrl.ToString());
					webClient.DownloadFile(updateFileUrl, filePath);

					if (!File.Exists(filePath))
					{
						Log("[PatchUpdater] Error Processing File: {0}", file.Name);
						return false;
					}

					// The hash below is read from tempFolder\Name, so extraction must leave the
					// file there, beside the zip.
					FileHelper.ExtractFile(filePath);
					File.Delete(filePath);

					string extractedFileHash = FileHelper.GetFileHash(Path.Combine(tempFolder, file.Name));
					// On a mismatch the installed file is left untouched and false is returned, so
					// PatchUpdater tries the next host.
					if (file.Hash != extractedFileHash)
					{
						Log("[PatchUpdater] Extracted file different from update: {0} - Expected: {1} | Local: {2}", file.Name, file.Hash, extractedFileHash);
						return false;
					}

					// Deleting first lets File.Copy run without its overwrite flag.
					if (File.Exists(Path.Combine(appDirPath, file.Name)))
					{
						File.Delete(Path.Combine(appDirPath, file.Name));
					}

					File.Copy(Path.Combine(tempFolder, file.Name), Path.Combine(appDirPath, file.Name));
					Log("[PatchUpdater] The updater has been patched!");

					return true;
				}
			}
			catch (Exception x)
			{
				LogError(x, "[PatchUpdater] Error Processing File: " + file.Name);
				return false;
			}
		}
		
		//********************************************************************************
		// InstallUpdate [Method]
		//********************************************************************************
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

		private void InstallUpdate(Uri[] hosts, AppUpdate update, bool retry = false)
		{
			// retry is passed on to DoInstallUpdate, where true means a locked file ends the
			// install without showing the retry dialog.
			try
			{
				Log("[InstallUpdate] Attempting to installing update from the following hosts: " + string.Join(", ", hosts.Select(p => p.ToString())));
				
				var installResult = new InstallResult()
				{
					Status = InstallStatus.Error
				};
				
				foreach (var host in hosts)
				{
					// Any status other than Error stops the host loop; only Successful then raises
					// UpdateComplete as complete, and any other status raises it with the error.
					installResult = DoInstallUpdate(host, update, retry);
					if (installResult.Status != InstallStatus.Error)
					{
						break;
					}
				}
				
				if (installResult.Status != InstallStatus.Successful)
				{
					RaiseUpdateError(installResult.Error, update);
				}
				else
				{
					RaiseUpdateComplete(update);
				}
			}
			catch (Exception x)
			{
				LogError(x, "General error during InstallUpdate!");
				RaiseUpdateError(x, update);
			}
		}
		
		//********************************************************************************
		// Process Methods
		//********************************************************************************
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

		protected bool ProcessIsRunning(string exeName)
		{
			// Strips the extension, because GetProcessesByName takes a bare name: "App.exe"
			// becomes "app". An error while listing processes counts as not running.
			string processName = Path.GetFileNameWithoutExtension(exeName).ToLowerInvariant();
			
			try
			{
				var processQuery = Process.GetProcessesByName(processName);
				return processQuery.Any();
			}
			catch
			{
				return false;
			}
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

		private bool KillProcess(string exeName)
		{
			// Runs up to ten rounds. Each round lists the matching processes in this session and
			// returns true once none remain; otherwise it kills each one and waits a second. If
			// processes are still found after ten rounds, it returns false.
			string processName = Path.GetFileNameWithoutExtension(exeName).ToLowerInvariant();
			
			// Try to kill the process 10 times
			for (int i = 0; i < 10; i++)
			{
				try
				{
					var processQuery = Process.GetProcessesByName(processName);
					try
					{
						int currentSessionID = Process.GetCurrentProcess().SessionId;
						// Limited to the current session so processes of other logged-on users are
						// left alone; if reading SessionId fails, the unfiltered list is used.
						processQuery = processQuery.Where(p => p.SessionId == currentSessionID).ToArray();
					}
					catch (Exception x)
					{
						LogError(x, "Failed to filter process list by session ID.");
					}
					
					if (processQuery.Length == 0)
					{
						return true;
					}
					
					foreach (var process in processQuery)
					{
						try
						{
							process.Kill();
						}
						catch (Exception x)
						{
							LogError(x, "Failed to stop process: " + process.ProcessName);
						}
						finally
						{
							// Each Process handle is disposed whether or not Kill succeeded; the
							// next round queries the processes again.
							process.Dispose();
						}
					}
					
					Thread.Sleep(1000);
				}
				catch (Exception x)
				{
					LogError(x, "Unhandled exception trying to kill process: " + processName);
				}
			}
			
			return false;
		}
		
		//********************************************************************************
		// DoInstallUpdate [Method]
		//********************************************************************************
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

		private InstallResult DoInstallUpdate(Uri host, AppUpdate update, bool retry = false)
		{
			// The stopwatch covers the whole install and is logged only on success.
			Stopwatch stopwatch = Stopwatch.StartNew();
			bool isFileLocked = false;
			string processNameToKill;
			
			try
			{
				Log("[DoInstallUpdate] Installing update from host: " + host);
				
				UpdateMessage = "Preparing to install update...";
				
				// Starts from the manifest's MainExectuable, then two fixed names are checked
				// relative to the working directory. With both present the manifest value is kept,
				// and with only one present that name is used. With neither present, the name
				// assigned last wins.
				processNameToKill = update.MainExectuable;
				
				// Check for Dratavo.exe or FenlaLia.exe
				if (!File.Exists("Dratavo.exe"))
				{
					processNameToKill = "FenlaLia.exe";
				}
				
				if (!File.Exists("FenlaLia.exe"))
				{
					processNameToKill = "Dratavo.exe";
				}
				
				Log("Closing " + processNameToKill);
				
				// The install is abandoned only if killing failed and the process is still seen
				// running afterwards.
				if (!KillProcess(processNameToKill) && ProcessIsRunning(processNameToKill))
				{
					throw new Exception("Unable to kill main exe: " + processNameToKill);
				}
				
				try
				{
					// The UI exe is closed on a best-effort basis; its result is ignored and any
					// error is only logged.
					KillProcess("DratavoUI.exe");
				}
				catch (Exception)
				{
					Log("Error while closing DratavoUI.exe");
				}
			}
			catch (Exception x)
			{
				Log("Error while closing FenlaLia.exe");
				return new InstallResult(x);
			}
			
			string appDir = AppDirectory;

			// From here the bar is determinate, with one tick per listed file during verification.
			IsProgressUnknown = false;
			UpdateProgressMaximum = update.Files.Count;
			
			try
			{
				int fileNum = 0;
				int totalFiles = update.Files.Count;
				
				// Verify local file hashes
				foreach (var file in update.Files)
				{
					IncrementProgress(1, "Verifying file " + (++fileNum) + " of " + totalFiles + "...");
					
					// We're currently running in here. Dont bother checking or updating it.
					if (file.Name.ToLowerInvariant() == "valreza.exe")
					{
						// The updater's own exe is never marked here; PatchUpdater replaces it
						// separately. Because it stays in the list, the obsolete-file cleanup
						// keeps it too.
						file.NeedsUpdate = false;
						continue;
					}

					string path = Path.Combine(appDir, file.Name);
					// A name that resolves outside the app directory aborts the whole install with
					// an error.
					if (!IsInsideDirectory(appDir, path))
					{
						throw new Exception("Invalid file name in update: " + file.Name);
					}
					
					if (!File.Exists(path))
					{
						Log("Missing File: {0}", file.Name);
						// A missing file is marked for download without any lock handling.
						file.NeedsUpdate = true;
						continue;
					}
					
					string fileHash = FileHelper.GetFileHash(path);
					// A matching hash means the file is current, and its NeedsUpdate flag is left
					// as it is.
					if (file.Hash == fileHash)
					{
						continue;
					}
					
					// Hash mismatch. Try to kill the process so we can update the file.
					
					var curFile = new FileInfo(path);
				
					// Keep trying to kill the process 3 times, in case something weird happens
					for (int i = 1; i <= 3; i++)
					{
						// Up to three rounds. Each checks the lock, kills the file's own process
						// if it is an exe, then the main exe and the UI exe, waits a second and
						// checks again. A lock still present at the end of the third round sets
						// isFileLocked.
						if (!FileHelper.IsFileLocked(curFile))
						{
							break;
						}
						
						Log("File in Use (Attempt" + i + ") " + curFile.Name);
						
						if (curFile.Extension.ToLower() == ".exe")
						{
							Log("Unable to update an exe file. We will attempt to kill the running process...");
							if (!KillProcess(curFile.Name) && ProcessIsRunning(curFile.Name))
							{
								Log("Failed to stop process '" + curFile.Name + "'");
							}
							else
							{
								Log("Process '" + curFile.Name + "' has been killed!");
							}
						}
						
						if (ProcessIsRunning(processNameToKill))
						{
							Log("Main exe is still running. We will attempt to kill it again!");
							if (!KillProcess(processNameToKill))
							{
								Log("Unable to kill main process!");
							}
						}
						else
						{
							Log("Main exe is not running. File must be held by another process.");
						}
						
						if (ProcessIsRunning("DratavoUI.exe"))
						{
							Log("DratavoUI is still running. We will attempt to kill it again!");
							if (!KillProcess("DratavoUI.exe"))
							{
								Log("Unable to kill DratavoUI process!");
							}
						}
						else
						{
							Log("DratavoUI is not running. File must be held by another process.");
						}
						
						Thread.Sleep(1000);
						
						if (!FileHelper.IsFileLocked(curFile))
						{
							break;
						}
						else if (i == 3)
						{
							// Set only when the file is still locked after the third round's wait.
							isFileLocked = true;
						}
					}
					
					// The if/else structure above could not overcome the error.
					if (isFileLocked)
					{
						// Stops verifying the remaining files and falls through to the locked-file
						// handling below.
						break;
					}
					
					Log("Installed file different from update: {0} - Expected: {1} | Local: {2}", file.Name, file.Hash, fileHash);
					// A differing file that was never locked, or became unlocked, is marked for
					// download.
					file.NeedsUpdate = true;
				} // End Hash Verification
			}
			catch (Exception x)
			{
				Log("Error checking local files.");
				return new InstallResult(x);
			}

			// If a file is locked...
			if (isFileLocked)
			{
				// Dont bother retrying if the update step has already been retried.
				if (!retry)
				{
					// First pass only. The dialog blocks this thread; Retry reruns the whole
					// install with retry true, so a second lock ends it without asking again, and
					// Cancel ends it with a "File in use" error.
					DialogResult result = MessageBox.Show("A file is in use by another application, please make sure you close any games you may have open.", "Dratavo Update", MessageBoxButtons.RetryCancel);
					if (result == DialogResult.Cancel)
					{
						Log("A file is in use, waiting to update.");
						return new InstallResult(new Exception("File in use"));
					}
					else
					{
						// Retry the update.
						return DoInstallUpdate(host, update, true);
					}
				}
				else
				{
					// Cant overcome the file lease error. Cant update this time. Wait until the next time an update is performed to try again.
					Log("A file is in use, waiting to update.");
					return new InstallResult(new Exception("File in use"));
				}
			}

			// Download any updated files.
			var filesToDownload = update.Files.Where(p => p.NeedsUpdate).ToArray();
			
			// The bar restarts for the download phase, with one tick per file to fetch.
			UpdateProgress = 0;
			UpdateProgressMaximum = filesToDownload.Length;
			UpdateMessage = "Downloading update...";
			string tempFolder = FileHelper.TempPath;
			// The same per-version temp folder as DownloadUpdateFile; each extracted file lands at
			// tempFolder\Name with its subfolders, and the whole folder is later copied into the
			// app directory.
			tempFolder = Path.Combine(tempFolder, update.Version.ToString());
			
			int currFile = 1;
			int totalFile = filesToDownload.Count();
			
			// One client with the long timeout argument of 600 is reused for every file.
			using (WebClientWithTimeout webClient = new WebClientWithTimeout(600))
			{
				foreach (var file in filesToDownload)
				{
					try
					{
						var filePath = Path.Combine(tempFolder, file.Name + ".zip");
						if (!IsInsideDirectory(tempFolder, filePath) || !IsInsideDirectory(tempFolder, Path.Combine(tempFolder, file.Name)))
						{
							throw new Exception("Invalid file name in update: " + file.Name);
						}
						var fileDir = Path.GetDirectoryName(filePath);

						// CreateDirectory does nothing when the folder exists, and creates nested
						// folders for names such as sub\a.dll.
						Directory.CreateDirectory(fileDir);

						var updateFileUrl = new Uri(host, update.ReleaseType.ToString() + "/" + update.CurrentVersion + "/" + file.Name.Replace(@"\", "/") + ".zip");
						Log("Downloading File: {0}", updateFileUrl.ToString());
						
						IncrementProgress(2, "Downloading file " + currFile + " of " + totalFile + "...");
						
						// Attempts 1 to 3 download the file, with a one-second pause before
						// attempts 2 and 3; reaching attempt 4 returns an error. A download
						// exception, or a file missing after a download completes, moves on to the
						// next attempt.
						for(int numRetries = 1; ; numRetries++)
						{
							if (numRetries >= 4)
							{
								return new InstallResult(new Exception("File does not exist after downloading: " + file.Name));
							}

							if (numRetries > 1)
							{
								Log("Waiting 1 second before attempting to re-download file: " + file.Name);
								Thread.Sleep(1000);
							}

							try
							{
								webClient.DownloadFile(updateFileUrl, filePath);
							}
							catch (Exception x)
							{
								LogError(x, "Failed to download file from '" + updateFileUrl + "' to '" + filePath + "'");
								continue;
							}

							if (File.Exists(filePath))
							{
								Log("File successfully downloaded: " + file.Name);
								break;
							}
							else
							{
								Log("File '{0}' not found after downloading to '{1}'", file.Name, filePath);
							}
						}
						
						FileHelper.ExtractFile(filePath);
						
						var extractedFile = Path.Combine(tempFolder, file.Name);
						string extractedFileHash = FileHelper.GetFileHash(extractedFile);
						// On a mismatch the zip's own hash is logged next to the expected and
						// extracted hashes, and the install stops at this file without copying
						// anything.
						if (file.Hash != extractedFileHash)
						{
							// Log the hash of the downloaded file
							string downloadedFileHash = FileHelper.GetFileHash(filePath);
							
							Log("[Error] Extracted file different from update: {0} - Expected: {1} | Local: {2} | ZIP: {3}", file.Name, file.Hash, extractedFileHash, downloadedFileHash);
							return new InstallResult(new Exception("Extracted file different from update."));
						}
						
						// The zip is deleted only after its content has been verified, so the temp
						// folder ends up holding only extracted files.
						File.Delete(filePath);
						currFile++;
					}
					catch (Exception x)
					{
						LogError(x, "Unhandled exception while downloading or extracting file: " + file.Name);
						return new InstallResult(x);
					}
				} // End done downloading files.
			} // End use webclient
			
			{
				DirectoryInfo tempDir = null;
				
				UpdateProgress = 0;
				UpdateProgressMaximum = filesToDownload.Count();
				
				// Install in-use files and clean up the temp directory
				try
				{
					tempDir = new DirectoryInfo(tempFolder);
					// When no file needed downloading, this run may never have created the temp
					// folder, and this branch then ends the install with an error.
					if (!tempDir.Exists)
					{
						throw new Exception("Temp folder does not exist after downloading files");
					}
					
					UpdateMessage = "Installing update...";
					
					// Check for main exe process
					if (ProcessIsRunning(processNameToKill))
					{
						Log("[Install Files] Main exe is still running. We will attempt to kill it again!");
						// The main exe is checked again just before copying; if it is running and
						// cannot be killed, nothing is copied.
						if (!KillProcess(processNameToKill))
						{
							Log("[Install Files] Unable to kill main process. The faile update will not continue!");
							throw new Exception("Failed to kill main process, before file installation!");
						}
					}
					
					// Copying the whole staging folder installs every downloaded file at its
					// relative path under the app directory.
					FileHelper.CopyDirectoryContents(tempFolder, appDir);
				}
				catch (Exception x)
				{
					LogError(x, "Unhandled exception while copying files to bin.");
					return new InstallResult(x);
				}
				
				try
				{
					UpdateMessage = "Finishing update...";
					
					// Remove files that are not in the manifest... obsolete files from previous versions.
					var installedFiles = new DirectoryInfo(appDir).GetFiles("*", SearchOption.AllDirectories);
					// Walks every file under the app directory, subfolders included, and deletes
					// any whose lower-cased relative path is not a listed name, including files
					// created at run time. C:\app\old\x.dll, for example, is checked as
					// "old\x.dll".
					foreach (var installedFile in installedFiles)
					{
						// Removing the lower-cased app directory prefix gives the relative path;
						// listed names must use the same separator and no leading slash to match.
						string relativePath = installedFile.FullName.ToLowerInvariant().Replace((appDir.ToLowerInvariant() + Path.DirectorySeparatorChar), "");
						if (!update.Files.Any(p => p.Name.ToLowerInvariant() == relativePath))
						{
							Log("Removing obsolete file: " + relativePath);
							File.Delete(installedFile.FullName);
						}
					}
				}
				catch (Exception x)
				{
					// A cleanup failure is logged but does not fail the install.
					LogError(x);
				}
				
				// Clean up temp files...
				try
				{
					// Removes this version's staging folder and everything in it; a failure here
					// is logged, and success is still reported.
					tempDir.Delete(true);
					
					stopwatch.Stop();
					
					Log("Update completed... Total update time in seconds: {0}", stopwatch.Elapsed.TotalSeconds);
				}
				catch (Exception x)
				{
					LogError(x);
				}
				
				// Success is returned once the copy has finished, whatever happened during
				// cleanup.
				return new InstallResult()
				{
					Status = InstallStatus.Successful
				};
			}
		} // End DoInstallUpdate
	} // End Class UpdateManager
} // End Namespace
