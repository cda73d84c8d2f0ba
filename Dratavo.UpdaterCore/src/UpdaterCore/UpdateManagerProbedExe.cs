/*
 * Checks one or more update hosts for a newer build of the application and, unless told only to
 * check, installs it in place. A root manifest lists the available versions. DetermineBestVersion
 * picks one by release type and installed version, and GetAppUpdate fetches that version's file
 * list with hashes. Installing closes running executables, hashes each local file against that
 * list, downloads and unzips only the files that differ into a per-version temp folder, copies
 * them over the app folder and deletes files the list does not name. Callers get results through
 * UpdateAvailable and UpdateComplete, and get progress through properties that raise
 * PropertyChanged; each step is appended to one shared log file under a lock.
 */
namespace Dratavo.UpdaterCore
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Reflection;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows.Forms;
    using ICSharpCode.SharpZipLib.Zip;

    /// <summary>
    /// Holds both the UI-bindable progress state and the whole check/download/install pipeline. Its
    /// progress setters raise PropertyChanged on whichever thread runs the update, which for
    /// CheckForUpdatesAsync is a task thread rather than the caller's.
    /// </summary>
    public class UpdateManager : INotifyPropertyChanged
    {
        #region Singleton Stuff
        /// <summary>
        /// Created on first read of Instance. The constructor is public, so other instances can
        /// also exist; they share the static log path and the lock.
        /// </summary>
        private static UpdateManager mInstance = null;
        /// <summary>
        /// Serializes Log calls so lines from concurrent checks or installs are appended one at a
        /// time rather than interleaved or failing on a shared file handle.
        /// </summary>
        private static readonly object sLock = new object();

        /// <summary>
        /// Lazily builds the shared instance. Construction runs InitializeLogging, so the first
        /// read of this property also writes the log header.
        /// </summary>
        public static UpdateManager Instance
        {
            get
            {
                if (mInstance == null)
                {
                    mInstance = new UpdateManager();
                }

                return mInstance;
            }
        }
        #endregion

        /// <summary>
        /// Each construction resets the static log path and appends a new separator-and-environment
        /// header, so every instance marks the start of a session in the same log file.
        /// </summary>
        public UpdateManager()
        {
            this.InitializeLogging();
        }

        #region Notify Property Changed

        /// <summary>
        /// Keeps the event's backing delegate out of binary serialization, so serializing this
        /// object does not drag its subscribers along.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            // Copying the delegate to a local first means that a subscriber removed on another
            // thread between the null check and the call cannot cause a null invocation.
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

        #endregion

        #region Update Progress Properties

        /// <summary>
        /// These defaults are what a bound UI shows before any check has reported progress: an
        /// indeterminate bar with a generic waiting message.
        /// </summary>
        private string _updateMessage = "Please wait...";

        private string _updateStep = "Preparing";

        private bool updateIsProgressUnknown = true;

        private double _updateProgress;

        private double _updateProgressMaximum;

        /// <summary>
        /// Used only to build the "Step n of 3" text. The install path reports step 1 while
        /// verifying and step 2 while downloading.
        /// </summary>
        private const int TotalSteps = 3;

        /// <summary>
        /// Static, so every instance writes to the same file. It is set by InitializeLogging and
        /// read under sLock by Log.
        /// </summary>
        private static string _logPath;

        public string UpdateMessage
        {
            get
            {
                return this._updateMessage;
            }

            set
            {
                this._updateMessage = value;
                this.OnPropertyChanged("UpdateMessage");
            }
        }

        public string UpdateStep
        {
            get
            {
                return this._updateStep;
            }

            set
            {
                this._updateStep = value;                
                this.OnPropertyChanged("UpdateStep");
            }
        }

        public double UpdateProgress
        {
            get
            {
                return this._updateProgress;
            }

            set
            {
                this._updateProgress = value;
                this.OnPropertyChanged("UpdateProgress");
            }
        }

        public double UpdateProgressMaximum
        {
            get
            {
                return this._updateProgressMaximum;
            }

            set
            {
                this._updateProgressMaximum = value; 
                this.OnPropertyChanged("UpdateProgressMaximum");
            }
        }

        public bool IsProgressUnknown
        {
            get
            {
                return this.updateIsProgressUnknown;
            }

            set
            {
                this.updateIsProgressUnknown = value;
                this.OnPropertyChanged("IsProgressUnknown");
            }
        }

        /// <summary>
        /// Recomputed on every read from the entry assembly's location, not this library's. It is
        /// where the update is installed and where the log path is anchored.
        /// </summary>
        public string AppDirectory
        {
            get
            {
                var path = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
                return path;
            }
        }

        /// <summary>
        /// Moves the bar by exactly one unit and relabels the step, raising three PropertyChanged
        /// events. For example, calling it with step 2 while progress is 4 of 10 leaves progress at
        /// 5 and the step text at "Step 2 of 3".
        /// </summary>
        public void IncrementProgress(int step, string message)
        {
            this.UpdateProgress++;
            this.UpdateStep = "Step " + step + " of " + TotalSteps;
            this.UpdateMessage = message;
        }
        #endregion

        #region Event Log Methods

        public void InitializeLogging()
        {
            // The log goes one folder above the application folder. The ".." segment is left for
            // the file system to resolve, so the log sits outside the folder that DoInstallUpdate
            // later sweeps for obsolete files.
            _logPath = Path.Combine(this.AppDirectory, "..", "Updater.log");

            this.Log("--------------------");
            this.Log("Operating System: {0}", Environment.OSVersion);
            this.Log("Application Folder: {0}", this.AppDirectory);
            this.Log("Application: {0}", Assembly.GetEntryAssembly().Location);
        }

        /// <summary>
        /// Appends a single timestamped line. Every exception, including an unset or unwritable
        /// path, is swallowed, so logging can never make a check or install fail.
        /// </summary>
        public void Log(string data)
        {
            lock (sLock)
            {
                try
                {
                    // The file is created empty first and then reopened for appending; the
                    // temporary writer is disposed at once so the append below can open it.
                    if (!File.Exists(_logPath))
                    {
                        File.CreateText(_logPath).Dispose();
                    }

                    using (StreamWriter w = File.AppendText(_logPath))
                    {
                        // Timestamps are UTC to whole seconds in a sortable year-month-day order,
                        // so entries from different sessions compare correctly as text.
                        w.WriteLine("[" + DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss") + "] " + data);
                    }
                }
                catch
                {
                    /* throw away logging errors */
                }
            }
        }

        /// <summary>
        /// Format overload. When arguments are passed, any literal brace in the message must be
        /// doubled or String.Format throws, and Log has no catch around this call.
        /// </summary>
        public void Log(string msg, params object[] pArgs)
        {
            this.Log(String.Format(msg, pArgs));
        }

        /// <summary>
        /// The caller's context line comes first, then the exception chain on the following lines,
        /// written as one log entry.
        /// </summary>
        public void LogError(Exception x, string message = null)
        {
            string msg = UpdateManager.BuildExceptionMessage(x);

            if (message != null)
            {
                msg = message + System.Environment.NewLine + msg;
            }

            this.Log(msg);
        }

        /// <summary>
        /// Formats an exception chain for the log, but starts at the first inner exception when
        /// there is one. For a chain A→B→C it writes blocks for B and C only, so A's type and
        /// message are dropped; with no inner exception A itself is written.
        /// </summary>
        public static string BuildExceptionMessage(Exception x)
        {
            Exception logException = x;
            if (x.InnerException != null)
            {
                logException = x.InnerException;
            }

            var message = String.Empty;
            // Walks the InnerException links until null. A blank line separates the blocks, added
            // only before the second and later ones.
            for (Exception ex = logException; ex != null; ex = ex.InnerException)
            {
                if (message != String.Empty)
                {
                    message += Environment.NewLine;
                }

                message +=
                    "Type: " + ex.GetType().ToString() + Environment.NewLine +
                    Environment.NewLine +
                    "Message: " + ex.Message + Environment.NewLine +
                    Environment.NewLine +
                    "Stack Trace: " + ex.StackTrace + Environment.NewLine;
            }

            return message;
        }
        #endregion

        #region Updater Events

        /// <summary>
        /// Raised with the outcome of a check-only run: an available update, no update, or an error
        /// through RaiseCheckError.
        /// </summary>
        public event EventHandler<UpdateEventArgs> UpdateAvailable;

        /// <summary>
        /// Raised when an install finishes or fails. CheckAndInstall also raises it with a null
        /// Update when the check itself fails.
        /// </summary>
        public event EventHandler<UpdateCompleteEventArgs> UpdateComplete;

        /// <summary>
        /// Reports a failed check through UpdateAvailable, with NeedsUpdate false and no update
        /// attached.
        /// </summary>
        private void RaiseCheckError(Exception ex)
        {
            if (this.UpdateAvailable != null)
            {
                this.UpdateAvailable(this, new UpdateEventArgs() { Error = ex, Update = null, NeedsUpdate = false });
            }
        }

        /// <summary>
        /// Used for both install failures and check failures. Handlers tell the two apart by
        /// whether Update is null.
        /// </summary>
        private void RaiseUpdateError(Exception ex, AppUpdate update)
        {
            if (this.UpdateComplete != null)
            {
                this.UpdateComplete(this, new UpdateCompleteEventArgs() { Error = ex, IsComplete = false, Update = update });
            }
        }

        private void RaiseUpdateComplete(AppUpdate update)
        {
            if (this.UpdateComplete != null)
            {
                this.UpdateComplete(this, new UpdateCompleteEventArgs() { Error = null, IsComplete = true, Update = update });
            }
        }

        /// <summary>
        /// Sent only on a check-only run. A normal run installs straight away and reports through
        /// UpdateComplete instead.
        /// </summary>
        private void RaiseUpdateAvailable(AppUpdate update)
        {
            if (this.UpdateAvailable != null)
            {
                UpdateAvailable(this, new UpdateEventArgs() { Update = update, NeedsUpdate = true });
            }
        }

        /// <summary>
        /// Carries no version and no error, only NeedsUpdate set to false.
        /// </summary>
        private void RaiseNoUpdateAvailable()
        {
            if (this.UpdateAvailable != null)
            {
                this.UpdateAvailable(this, new UpdateEventArgs() { NeedsUpdate = false });
            }
        }

        /// <summary>
        /// Downloads and parses the root manifest listing every published version. Both a failed
        /// download and a failed parse are logged and turned into null, and DoCheckForUpdates
        /// converts that null into an error.
        /// </summary>
        public AppManifest GetAppManifest(Uri host)
        {
            byte[] xml = null;
            // The host's text is simply joined with the file name, so the host must end with a
            // slash. Without one, "Manifest.xml" is glued onto the last path segment.
            Uri manifestFile = new Uri(host + "Manifest.xml");
            this.Log("[GetAppManifest] Getting root manifest from: " + manifestFile);
            try
            {
                // The manifest request uses a timeout value of 5, half the value GetAppUpdate uses
                // for a normal version request.
                using (var wc = new WebClientWithTimeout(5))
                {
                    xml = wc.DownloadData(manifestFile);
                }
            }
            catch (Exception x)
            {
                this.Log("[GetAppManifest] Failed to download root manifest from: " + manifestFile.ToString() + ". Error: " + x.Message + ". Stack: " + x.StackTrace);
                return null;
            }

            try
            {
                return AppManifest.Deserialize(xml);
            }
            catch (Exception x)
            {
                this.Log("[GetAppManifest] Failed to deserialize root manifest XML from: " + manifestFile.ToString() + ". Error: " + x.Message + ". Stack: " + x.StackTrace);
                return null;
            }
        }

        /// <summary>
        /// Picks the target version from the manifest. It keeps only versions whose ReleaseType is
        /// at or below the preferred one in enum order, then chooses among them depending on how
        /// the preferred type compares with the installed type.
        /// </summary>
        private AppVersion DetermineBestVersion(Version installedVersion, ReleaseTypes installedReleaseType, ReleaseTypes preferredReleaseType, IEnumerable<AppVersion> appVersions)
        {
            var validTypes = appVersions.Where(p => p.ReleaseType <= preferredReleaseType).ToArray();

            // Preferred type below installed type: the highest eligible version is returned even
            // if it is lower than the installed one, which is how a switch of release channel
            // moves backwards.
            if (preferredReleaseType < installedReleaseType)
            {
                this.Log("[DetermineBestVersion] The preferred release type '" + preferredReleaseType + "' is less than the installed release type '" + installedReleaseType + "'.");
                AppVersion downgradeVersion = validTypes.OrderByDescending(p => p.Version).FirstOrDefault();
                if (downgradeVersion != null)
                {
                    this.Log("[DetermineBestVersion] Found downgrade version '" + downgradeVersion.VersionString + "' with release type '" + downgradeVersion.ReleaseType + "'");
                }
                else
                {
                    this.Log("[DetermineBestVersion] Unable to find downgrade version!");
                }

                return downgradeVersion;
            }

            // Normal case: the highest eligible version strictly above the installed one. For
            // example, with 2.0 installed and eligible versions 1.5, 2.0 and 2.1, this returns
            // 2.1.
            AppVersion upgradeVersion = validTypes.Where(p => p.Version > installedVersion).OrderByDescending(p => p.Version).FirstOrDefault();
            if (upgradeVersion != null)
            {
                this.Log("[DetermineBestVersion] Found upgrade version: " + upgradeVersion.VersionString);
                return upgradeVersion;
            }

            // Nothing is newer, so the highest eligible version overall is returned. With 2.0
            // installed and eligible versions 1.5 and 2.0 this gives 2.0, which DoCheckForUpdates
            // treats as no update; if 2.0 were not published it would give 1.5, which differs and
            // leads to installing 1.5.
            AppVersion bestVersion = validTypes.OrderByDescending(p => p.Version).FirstOrDefault();
            if (bestVersion != null)
            {
                this.Log("[DetermineBestVersion] Found best version: " + bestVersion.VersionString);
            }
            else
            {
                this.Log("[DetermineBestVersion] Found no version.");
            }

            return bestVersion;
        }

        /// <summary>
        /// Runs one check against one host and never throws: every failure is caught below and
        /// returned as an Error result carrying the exception.
        /// </summary>
        private UpdateCheckResult DoCheckForUpdates(Uri host, ReleaseTypes installedReleaseType, ReleaseTypes preferredReleaseType)
        {
            try
            {
                AppManifest manifest = this.GetAppManifest(host);
                if (manifest == null)
                {
                    // Thrown so the single catch below builds the Error result in one place.
                    throw new Exception("The app manifest could not be downloaded from: " + host);
                }

                Version installedVersion = null;

                // These relative existence checks use the process's current directory, not
                // AppDirectory. When one of these names is found it replaces the manifest's
                // executable name.
                if (File.Exists("Twitch.exe"))
                {
                    manifest.ExecutableFilename = "Twitch.exe";
                }
                else if(File.Exists("Dratavo.exe"))
                {
                    manifest.ExecutableFilename = "Dratavo.exe";
                }

                // The installed version is read from the executable's ProductVersion. Text the
                // Version constructor cannot parse throws and ends the check as an Error.
                if (File.Exists(manifest.ExecutableFilename))
                {
                    FileVersionInfo fileVersionInfo = FileVersionInfo.GetVersionInfo(manifest.ExecutableFilename);
                    installedVersion = new Version(fileVersionInfo.ProductVersion);
                }
                else
                {
                    this.Log("The executable '" + manifest.ExecutableFilename + "' could not be found");
                    installedVersion = new Version(0, 0, 0, 0);
                }

                AppVersion best = this.DetermineBestVersion(installedVersion, installedReleaseType, preferredReleaseType, manifest.Versions);

                if (best == null || best.Version == installedVersion)
                {
                    this.Log("[DoCheckForUpdates] No update found for installed version '" + installedVersion.ToString() + "' of release type '" + installedReleaseType + "' with preferred release type '" + preferredReleaseType + "'");
                    return new UpdateCheckResult() { Version = best, Status = UpdateCheckStatus.NoUpdate };
                }

                // Fetches the chosen version's file list from the same host. This is done during
                // the check so that an update is only reported once its file list is known to be
                // downloadable.
                AppUpdate appUpdate = this.GetAppUpdate(host, best.ReleaseType, best.Version, false);
                if (appUpdate == null)
                {
                    throw new Exception("App update failed to download properly.");
                }

                return new UpdateCheckResult() { Version = best, Update = appUpdate, Status = UpdateCheckStatus.UpdateAvailable };
            }
            catch (Exception x)
            {
                this.LogError(x, "[DoCheckForUpdates] General exception occured.");
                return new UpdateCheckResult() { Status = UpdateCheckStatus.Error, Error = x };
            }
        }

        /// <summary>
        /// Tries the hosts in order until one gives a definite answer (update or no update), then
        /// acts on that answer. Installing also receives the hosts, reordered so the host that
        /// answered is tried first.
        /// </summary>
        private UpdateCheckResult CheckAndInstall(Uri[] hosts, ReleaseTypes installedReleaseType, ReleaseTypes preferredReleaseType, bool checkOnly, bool raiseEvents)
        {
            // Starts as Error with no exception, which is what stays if the host array is empty.
            UpdateCheckResult checkResult = new UpdateCheckResult() { Status = UpdateCheckStatus.Error };

            this.Log("[CheckAndInstall] Checking for updates from the following hosts: " + String.Join(", ", hosts.Select(p => p.ToString())) + ". Installed type '" + installedReleaseType + "' and preferred type '" + preferredReleaseType + "'");

            Uri preferredHost = null;
            foreach (Uri host in hosts)
            {
                this.Log("[CheckAndInstall] Trying host: " + host);
                this.UpdateMessage = "Checking for updates...";
                try
                {
                    checkResult = this.DoCheckForUpdates(host, installedReleaseType, preferredReleaseType);
                    // An Error from one host moves on to the next. Both NoUpdate and
                    // UpdateAvailable stop the loop, so a host saying "no update" is trusted
                    // without asking the rest.
                    if (checkResult.Status == UpdateCheckStatus.Error)
                    {
                        continue;
                    }
                    else
                    {
                        preferredHost = host;
                        break;
                    }
                }
                catch (Exception x)
                {
                    this.LogError(x, "[CheckAndInstall] Failed to check for updates from host: " + host);
                }
            }

            if (preferredHost != null)
            {
                this.Log("[CheckAndInstall] Preferred host determined to be: " + preferredHost);
                // Sorting on a bool key, descending, puts the matching host first, and the stable
                // sort keeps the others in their original order. For example, [A, B, C] with B
                // answering becomes [B, A, C].
                hosts = hosts.OrderByDescending(p => p.Equals(preferredHost)).ToArray();
            }

            // When raiseEvents is false the error and no-update cases only log. An install still
            // raises UpdateComplete regardless, because InstallUpdate always reports.
            switch (checkResult.Status)
            {
                case UpdateCheckStatus.Error:
                    this.LogError(checkResult.Error, "Failed to check for updates!");
                    this.UpdateMessage = "An error occured while connecting to update server.";

                    if (raiseEvents)
                    {
                        this.RaiseUpdateError(checkResult.Error, null);
                    }
                    break;
                case UpdateCheckStatus.NoUpdate:
                    if (checkResult.Version == null)
                    {
                        this.Log("[CheckAndInstall] Latest version is NULL");
                    }
                    else
                    {
                        this.Log("[CheckAndInstall] Latest version is release type '{0}' and version '{1}'", checkResult.Version.ReleaseType, checkResult.Version.VersionString);
                    }
                    this.Log("[CheckAndInstall] No update is available.");
                    this.UpdateMessage = "No updates are available. You are using the latest version of Dratavo.";

                    if (raiseEvents)
                    {
                        this.RaiseNoUpdateAvailable();
                    }
                    break;
                // Without checkOnly, the install runs on this same thread before the method
                // returns.
                case UpdateCheckStatus.UpdateAvailable:
                    if (!checkOnly)
                    {
                        this.InstallUpdate(hosts, checkResult.Update, false);
                    }
                    else if (raiseEvents)
                    {
                        this.RaiseUpdateAvailable(checkResult.Update);
                    }
                    break;
            }

            return checkResult;
        }

        /// <summary>
        /// Fetches the Update.xml for one release type and version, the file list with hashes that
        /// installation works from. Any failure is logged and returned as null.
        /// </summary>
        public AppUpdate GetAppUpdate(Uri host, ReleaseTypes releaseType, Version version, bool isIntegrityCheck = false)
        {
            if (host == null) 
            {
                this.Log("Unable to get app update XML. The 'host' parameter is null.");
                return null;
            }

            byte[] xml = null;

            Uri manifestFile = null;
            try
            {
                manifestFile = new Uri(host, releaseType + "/" + version + "/Update.xml");
            }
            catch (Exception x)
            {
                LogError(x, "Failed to create valid update URL update XML from host '" + host + "' and release type '" + releaseType + "'");
                return null;
            }
            this.Log((isIntegrityCheck ? "[IntegrityCheck]" : "[GetAppUpdate]") + " Getting application version manifest from: " + manifestFile);

            // The integrity-check path uses the shorter value 5; a normal update fetch uses 10.
            int timeout = isIntegrityCheck ? 5 : 10;

            try
            {
                using (var wc = new WebClientWithTimeout(timeout))
                {
                    xml = wc.DownloadData(manifestFile);
                }
            }
            catch (Exception x)
            {
                if (version == null)
                {
                    this.LogError(x, "Failed to download application update from: " + manifestFile);
                }
                else
                {
                    this.LogError(x, "Version specific application update file failed to download from: " + manifestFile);
                }
                return null;
            }

            try
            {
                return AppUpdate.Deserialize(xml);
            }
            catch (Exception x)
            {
                this.Log("Failed to deserialize update XML from: " + manifestFile.ToString() + ". Error: " + x.Message + ". Stack: " + x.StackTrace);
                return null;
            }
        }

        /// <summary>
        /// Blocking form of the check: the caller waits until the check and any install it starts
        /// have finished. The public signature lists the preferred type before the installed type,
        /// and the lambda swaps them into CheckAndInstall's order.
        /// </summary>
        public UpdateCheckResult CheckForUpdates(Uri[] hosts, ReleaseTypes preferredReleaseType, ReleaseTypes installedReleaseType, bool checkOnly, bool raiseEvents)
        {
            try
            {
                var t = new Task<UpdateCheckResult>(() =>
                {
                    return CheckAndInstall(hosts, installedReleaseType, preferredReleaseType, checkOnly, raiseEvents);
                });
                // Runs the task on the calling thread where the scheduler allows it. An exception
                // inside arrives from Result wrapped in an AggregateException, which the catch
                // below turns into an Error result.
                t.RunSynchronously();
                return t.Result;
            }
            catch (Exception x)
            {
                LogError(x, "CheckForUpdates failed, due to a task error.");
                return new UpdateCheckResult() { Error = x, Status = UpdateCheckStatus.Error };
            }
        }

        /// <summary>
        /// Fire-and-forget form: it returns as soon as the task is queued, and the outcome reaches
        /// the caller only through the events, so raiseEvents false leaves nothing but the log.
        /// </summary>
        public void CheckForUpdatesAsync(Uri[] hosts, ReleaseTypes preferredReleaseType, ReleaseTypes installedReleaseType, bool checkOnly, bool raiseEvents)
        {
            try
            {
                var t = new Task(() =>
                {
                    CheckAndInstall(hosts, installedReleaseType, preferredReleaseType, checkOnly, raiseEvents);
                    return;
                });
                // The catch covers only creating and starting the task. Exceptions thrown later
                // inside the task body are not seen here.
                t.Start();
            }
            catch (Exception x)
            {
                LogError(x, "CheckForUpdatesAsync failed, due to a task error.");

                if (raiseEvents)
                {
                    this.RaiseUpdateError(x, null);
                }
            }
        }

        /// <summary>
        /// This method takes an app update and determines if the updater executable requires patching.
        /// </summary>
        /// <param name="update">The app update to check</param>
        public bool PatchUpdater(Uri[] hosts, AppUpdate update)
        {
            try
            {
                // Resolved from this library's location, which can differ from AppDirectory when
                // the entry assembly sits in another folder.
                string workingDirectory = Path.GetDirectoryName(typeof(UpdateManager).Assembly.Location);
                if (workingDirectory == null)
                {
                    this.Log("[PatchUpdater] Unable to determine the working directory. The updater will not be patched!");
                    return false;
                }

                // The entry is matched by a fixed, case-insensitive file name. If the manifest
                // does not list it, patching is declined.
                AppUpdateFile updaterAppUpdate = update.Files.FirstOrDefault(p => p.Name.ToLowerInvariant() == "valreza.exe");
                if (updaterAppUpdate == null)
                {
                    this.Log("[PatchUpdater] The updater exe is missing from the update's manifest. The updater will not be patched!");
                    return false;
                }

                // An updater copy that is missing, or whose hash differs from the manifest's, is
                // replaced; a matching hash returns true with nothing downloaded.
                bool needsUpdate = false;
                string updaterLocalPath = Path.Combine(workingDirectory, updaterAppUpdate.Name);
                if (!File.Exists(updaterLocalPath))
                {
                    needsUpdate = true;
                }
                else
                {
                    string localHash = FileHelper.GetFileHash(updaterLocalPath);
                    if (updaterAppUpdate.Hash != localHash)
                    {
                        needsUpdate = true;
                    }
                }

                if (!needsUpdate)
                {
                    return true;
                }

                this.Log("[PatchUpdater] The updater will be patched!");

                bool success = false;
                // Tries the hosts in order and stops at the first successful download and
                // verification. It returns false only after every host has failed, or at once if
                // the array is empty.
                foreach (Uri host in hosts)
                {
                    success = this.DownloadUpdateFile(host, update, updaterAppUpdate);
                    if (success)
                    {
                        break;
                    }

                    this.Log("[PatchUpdater] Failed to download updater from:" + host);
                }

                return success;
            }
            catch (Exception ex)
            {
                this.LogError(ex, "[PatchUpdater] Failed to patch updater!");
                return false;
            }
        }

        /// <summary>
        /// Downloads one zipped file, unzips it into the per-version temp folder, checks its hash
        /// and then swaps it into AppDirectory. Every failure is logged and returned as false,
        /// leaving the current file in place.
        /// </summary>
        private bool DownloadUpdateFile(Uri host, AppUpdate update, AppUpdateFile pUpdateFile)
        {
            try
            {
                string workingDirectory = this.AppDirectory;
                // The temp folder is named after update.Version, while the download URL below is
                // built from update.CurrentVersion.
                string unpackingPath = FileHelper.TempPath;
                unpackingPath = Path.Combine(unpackingPath, update.Version.ToString());

                // A plain WebClient, so this download has no custom timeout, unlike the install
                // downloads.
                using (var webClient = new WebClient())
                {
                    string downloadPath = Path.Combine(unpackingPath, pUpdateFile.Name + ".zip");
                    string downloadDirectory = Path.GetDirectoryName(downloadPath);
                    if (!Directory.Exists(downloadDirectory))
                    {
                        Directory.CreateDirectory(downloadDirectory);
                    }

                    // Backslashes in the manifest's relative name become URL separators, so
                    // "sub\\x.exe" is fetched from ".../sub/x.exe.zip".
                    Uri downloadUrl = new Uri(host, update.ReleaseType + "/" + update.CurrentVersion + "/" + pUpdateFile.Name.Replace("\\", "/") + ".zip");
                    this.Log("[PatchUpdater] Downloading File: {0}", downloadUrl.ToString());
                    webClient.DownloadFile(downloadUrl, downloadPath);

                    if (!File.Exists(downloadPath))
                    {
                        this.Log("[PatchUpdater] Error Processing File: {0}", pUpdateFile.Name);

                        return false;
                    }

                    FileHelper.ExtractFile(downloadPath);
                    File.Delete(downloadPath);

                    // The hash is read from the temp folder joined with the file name, so
                    // ExtractFile has to leave the unzipped file exactly there.
                    string extractedFileHash = FileHelper.GetFileHash(Path.Combine(unpackingPath, pUpdateFile.Name));
                    if (pUpdateFile.Hash != extractedFileHash)
                    {
                        this.Log("[PatchUpdater] Extracted file different from update: {0} - Expected: {1} | Local: {2}", pUpdateFile.Name, pUpdateFile.Hash, extractedFileHash);
                        return false;
                    }

                    // The existing copy is deleted first because File.Copy without the overwrite
                    // flag throws when the target exists.
                    if (File.Exists(Path.Combine(workingDirectory, pUpdateFile.Name)))
                    {
                        File.Delete(Path.Combine(workingDirectory, pUpdateFile.Name));
                    }

                    File.Copy(Path.Combine(unpackingPath, pUpdateFile.Name), Path.Combine(workingDirectory, pUpdateFile.Name));

                    this.Log("[PatchUpdater] The updater has been patched!");

                    return true;
                }
            }
            catch (Exception x)
            {
                this.LogError(x, "[PatchUpdater] Error Processing File: " + pUpdateFile.Name);
                return false;
            }
        }

        /// <summary>
        /// Runs the install against each host in turn and reports the outcome once, through
        /// UpdateComplete, whatever raiseEvents was in the caller.
        /// </summary>
        private void InstallUpdate(Uri[] hosts, AppUpdate update, bool retry = false)
        {
            try
            {
                this.Log("[InstallUpdate] Attempting to installing update from the following hosts: " + String.Join(", ", hosts.Select(p => p.ToString())));
                InstallResult result = new InstallResult() { Status = InstallStatus.Error };
                // Stops at the first result that is not Error. An empty host list leaves the
                // initial Error result, which has no exception attached.
                foreach (Uri host in hosts)
                {
                    result = this.DoInstallUpdate(host, update, retry);
                    if (result.Status != InstallStatus.Error)
                    {
                        break;
                    }
                }

                // Any status other than Successful is reported as a failure, together with the
                // result's exception.
                if (result.Status != InstallStatus.Successful)
                {
                    this.RaiseUpdateError(result.Error, update);
                }
                else
                {
                    this.RaiseUpdateComplete(update);
                }
            }
            catch (Exception x)
            {
                this.LogError(x, "General error during InstallUpdate!");
                this.RaiseUpdateError(x, update);
            }
        }

        /// <summary>
        /// Name-based check across all sessions, unlike KillProcess, which only looks at the
        /// current session. Any exception counts as not running.
        /// </summary>
        protected bool ProcessIsRunning(string exeName)
        {
            string processName = Path.GetFileNameWithoutExtension(exeName).ToLowerInvariant();
            try
            {
                // GetProcessesByName expects the name without ".exe", which is why the extension
                // was stripped above.
                return Process.GetProcessesByName(processName).Any();
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Ends every process with this name in the current session, re-listing up to 10 times with
        /// a one-second pause. It returns true as soon as none remain and false after about ten
        /// seconds of failed rounds.
        /// </summary>
        private bool KillProcess(string exeName)
        {
            string processName = Path.GetFileNameWithoutExtension(exeName).ToLowerInvariant();

            for (int i = 0; i < 10; i++)
            {
                try
                {
                    Process[] processes = Process.GetProcessesByName(processName);
                    try
                    {
                        // Limits the kill to this user session. If reading session IDs fails, the
                        // unfiltered list is used instead.
                        int currentSessionID = Process.GetCurrentProcess().SessionId;
                        processes = processes.Where(p => p.SessionId == currentSessionID).ToArray();
                    }
                    catch (Exception x)
                    {
                        this.LogError(x, "Failed to filter process list by session ID.");
                    }

                    // The list is rebuilt each round, so processes that died after the previous
                    // round's kill now count as success.
                    if (processes.Length == 0)
                    {
                        return true;
                    }

                    // Each kill is guarded on its own so that one process that refuses to die does
                    // not stop the others from being killed.
                    foreach (Process process in processes)
                    {
                        try
                        {
                            process.Kill();
                        }
                        catch (Exception x)
                        {
                            this.LogError(x, "Failed to stop process: " + process.ProcessName);
                        }
                    }

                    // Give the processes a chance to close
                    Thread.Sleep(1000);
                }
                catch (Exception x)
                {
                    this.LogError(x, "Unhandled exception trying to kill process: " + processName);
                }
            }

            return false;
        }

        /// <summary>
        /// Tells whether a path, once ".." segments are resolved and a relative path is anchored,
        /// lies under the base folder. An empty base means the current directory.
        /// </summary>
        private static bool IsInsideDirectory(string baseDirectory, string path)
        {
            string baseFullPath = Path.GetFullPath(String.IsNullOrEmpty(baseDirectory) ? Directory.GetCurrentDirectory() : baseDirectory);
            // A trailing separator is forced so that a sibling folder sharing the prefix, such as
            // "app2" beside "app", does not count as inside.
            baseFullPath = baseFullPath.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            // GetFullPath collapses ".." segments. A name like "..\\..\\x.dll" resolves above the
            // base and fails the prefix test, and so does a rooted name, which Path.Combine
            // returns unchanged.
            string fullPath = Path.GetFullPath(path);
            return fullPath.StartsWith(baseFullPath, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Installs an update from one host in four stages: close running executables, hash local
        /// files to find what changed, download and verify the changed files, then copy them in and
        /// clean up. Each failing stage returns an error result instead of throwing.
        /// </summary>
        private InstallResult DoInstallUpdate(Uri host, AppUpdate update, bool retry = false)
        {
            Stopwatch elapsedTime = System.Diagnostics.Stopwatch.StartNew();
            bool isFileUnlocked = false;
            string execName;

            try
            {
                this.Log("[DoInstallUpdate] Installing update from host: " + host);
                this.UpdateMessage = "Preparing to install update...";

                // Every branch below overwrites this value, so the name used depends only on which
                // of the fixed executable names exists in the current directory.
                execName = update.MainExectuable;
                if (File.Exists("Twitch.exe"))
                {
                    execName = "Twitch.exe";
                }
                else if (File.Exists("FenlaLia.exe"))
                {
                    execName = "FenlaLia.exe";
                }
                else if (File.Exists("Dratavo.exe"))
                {
                    execName = "Dratavo.exe";
                }
                else
                {
                    execName = "Twitch.exe";
                }
                this.Log("Closing " + execName);
                // This throws only when the kill gave up and the process is still visible. A
                // process left running in another session therefore also stops the install.
                if (!KillProcess(execName) && ProcessIsRunning(execName))
                {
                    throw new Exception("Unable to kill main exe: " + execName);
                }

                // Force app to close one final time
                try
                {
                    // Each fixed name is killed in its own try, so a failure on one still lets the
                    // remaining ones be closed.
                    KillProcess("Twitch.exe");                    
                }
                catch (Exception)
                {
                    Log("Error while closing TwitchUI.exe");
                }
                // Force app to close one final time
                try
                {
                    KillProcess("Dratavo.exe");                    
                }
                catch (Exception)
                {
                    Log("Error while closing TwitchUI.exe");
                }

                // Force app to close one final time
                try
                {
                    KillProcess("TwitchUI.exe");                    
                }
                catch (Exception)
                {
                    Log("Error while closing TwitchUI.exe");
                }

                // Force app to close one final time
                try
                {
                    KillProcess("DratavoUI.exe");                    
                }
                catch (Exception)
                {
                    Log("Error while closing TwitchUI.exe");
                }
            }
            catch (Exception x)
            {
                this.Log("Error while closing FenlaLia.exe");

                return new InstallResult(x);
            }

            // Final Process list check
            try
            {
                // Also closes any other executable the update replaces, apart from the updater
                // entry. The test is a case-sensitive ".exe" suffix.
                foreach (AppUpdateFile file in update.Files.Where(p => p.Name.EndsWith(".exe")))
                {
                    if (file.Name.ToLowerInvariant() == "valreza.exe")
                    {
                        continue;
                    }

                    string exeName = Path.GetFileName(file.Name);
                    if (this.ProcessIsRunning(exeName))
                    {
                        this.Log("Killing process: " + exeName);
                        this.KillProcess(exeName);
                    }
                }
            }
            catch (Exception) { this.Log("Error closing open processes"); }

            string workingDirectory = this.AppDirectory;

            this.IsProgressUnknown = false;
            // One progress unit per manifest entry during verification, including the updater
            // entry, which is skipped.
            this.UpdateProgressMaximum = update.Files.Count;

            try
            {
                int i = 0;
                int count = update.Files.Count;
                foreach (AppUpdateFile updateFile in update.Files)
                {
                    this.IncrementProgress(1, "Verifying file " + ++i + " of " + count + "...");

                    // The updater entry is never marked here; PatchUpdater is the method in this
                    // class that replaces that file.
                    if(updateFile.Name.ToLowerInvariant() == "valreza.exe")
                    {
                        updateFile.NeedsUpdate = false;
                        continue;
                    }

                    string localFilePath = Path.Combine(workingDirectory, updateFile.Name);
                    // A missing file is always downloaded, and no lock check is needed for it.
                    if (!File.Exists(localFilePath))
                    {
                        this.Log("Missing File: {0}", updateFile.Name);

                        updateFile.NeedsUpdate = true;
                        continue; // no file
                    }

                    string localFileHash = FileHelper.GetFileHash(localFilePath);
                    // Only changed files go through the lock check. A file whose hash matches
                    // keeps whatever NeedsUpdate value it already had.
                    if (updateFile.Hash != localFileHash)
                    {                        
                        FileInfo fileInfo = new FileInfo(localFilePath);
                        // Up to three rounds of killing processes that may hold the file, each
                        // ending with a one-second wait and a fresh lock test. An unlocked file
                        // breaks out at once.
                        for (int j = 1; j <= 3; j++)
                        {
                            if (!FileHelper.IsFileLocked(fileInfo))
                            {
                                break;
                            }

                            this.Log("File in Use (Attempt" + j + ") " + fileInfo.Name);

                            if (fileInfo.Extension.ToLower() == ".exe")
                            {
                                this.Log("Unable to update an exe file. We will attempt to kill the running process...");
                                if (!this.KillProcess(fileInfo.Name) && this.ProcessIsRunning(fileInfo.Name))
                                {
                                    this.Log("Failed to stop process '" + fileInfo.Name + "'");                                    
                                }
                                else
                                {
                                    this.Log("Process '" + fileInfo.Name + "' has been killed!");
                                }
                            }

                            // These fixed names are checked on every round whether or not the
                            // locked file is an executable, because any of them may hold the file.
                            if (this.ProcessIsRunning("Dratavo.exe"))
                            {
                                this.Log("Main exe is still running. We will attempt to kill it again!");
                                if (!this.KillProcess("Dratavo.exe"))
                                {
                                    this.Log("Unable to kill main process!");                                    
                                }
                            }
                            else
                            {
                                this.Log("Main exe is not running. File must be held by another process.");
                            }

                            if (this.ProcessIsRunning("Twitch.exe"))
                            {
                                this.Log("Twitch.exe is still running. We will attempt to kill it again!");
                                if (!this.KillProcess("Twitch.exe"))
                                {
                                    this.Log("Unable to kill Twitch.exe process!");
                                }
                            }
                            else
                            {
                                this.Log("Main exe is not running. File must be held by another process.");
                            }

                            if (this.ProcessIsRunning("TwitchUI.exe"))
                            {
                                this.Log("TwitchUI is still running. We will attempt to kill it again!");
                                if (!this.KillProcess("TwitchUI.exe"))
                                {
                                    this.Log("Unable to kill TwitchUI process!");
                                }
                            }
                            else
                            {
                                this.Log("TwitchUI is not running. File must be held by another process.");
                            }

                            if (this.ProcessIsRunning("DratavoUI.exe"))
                            {
                                this.Log("TwitchUI is still running. We will attempt to kill it again!");
                                if (!this.KillProcess("DratavoUI.exe"))
                                {
                                    this.Log("Unable to kill TwitchUI process!");
                                }
                            }
                            else
                            {
                                this.Log("TwitchUI is not running. File must be held by another process.");
                            }

                            // Give the process looks a chance to close
                            Thread.Sleep(1000);

                            if (!FileHelper.IsFileLocked(fileInfo))
                            {
                                break;
                            }

                            // If the file is still locked at the end of the third round, the flag
                            // is set. Despite its name, the flag means a file stayed locked.
                            if (j == 3)
                            {
                                isFileUnlocked = true;
                            }
                        }

                        // One file that stays locked stops verification at once, so later files
                        // are never checked in this pass.
                        if (isFileUnlocked)
                        {
                            break;
                        }

                        this.Log("Installed file different from update: {0} - Expected: {1} | Local: {2}", updateFile.Name, updateFile.Hash, localFileHash);
                        updateFile.NeedsUpdate = true;

                    }
                }
            }
            catch (Exception x)
            {
                this.Log("Error checking local files.");

                return new InstallResult(x);
            }

            // On a retry a still-locked file fails quietly, so the user sees the dialog at most
            // once per install.
            if (isFileUnlocked && retry)
            {
                this.Log("A file is in use, waiting to update.");
                return new InstallResult(new Exception("File in use"));
            }
            else if (isFileUnlocked)
            {
                // The user is asked once. Cancel ends the install as an error, and Retry recurses
                // with retry set, so a file that is still locked on that second pass returns the
                // error without asking again.
                DialogResult result = MessageBox.Show(
                    "A file is in use by another application, please make sure you close any games you may have open.",
                    "Twitch Update",
                    MessageBoxButtons.RetryCancel);

                if (result == DialogResult.Cancel)
                {
                    this.Log("A file is in use, waiting to update.");
                    return new InstallResult(new Exception("File in use"));
                }

                return this.DoInstallUpdate(host, update, true);
            }

            // Download files that require an update
            AppUpdateFile[] filesToUpdate = update.Files.Where(p => p.NeedsUpdate).ToArray();
            // Progress is reset and rescaled to the number of files that will actually be
            // downloaded.
            this.UpdateProgress = 0;
            this.UpdateProgressMaximum = filesToUpdate.Length;
            this.UpdateMessage = "Downloading update...";

            string unpackingPath = FileHelper.TempPath;
            unpackingPath = Path.Combine(unpackingPath, update.Version.ToString());
            int fileIdx = 1;
            int totalFiles = filesToUpdate.Count();

            // One client is reused for every file, with a timeout value of 600 for these large
            // downloads.
            using (var webClient = new WebClientWithTimeout(600))
            {
                foreach (AppUpdateFile pUpdateFile in filesToUpdate)
                {
                    try
                    {
                        string downloadPath = Path.Combine(unpackingPath, pUpdateFile.Name + ".zip");
                        // Both the temp zip path and the final install path must stay inside their
                        // folders. A manifest name with ".." or a rooted path aborts the whole
                        // install before anything is written.
                        if (!IsInsideDirectory(unpackingPath, downloadPath) || !IsInsideDirectory(workingDirectory, Path.Combine(workingDirectory, pUpdateFile.Name)))
                        {
                            throw new Exception("Update file name resolves outside the application folder: " + pUpdateFile.Name);
                        }

                        string downloadDirectory = Path.GetDirectoryName(downloadPath);
                        Directory.CreateDirectory(downloadDirectory);

                        // Same URL layout as in DownloadUpdateFile: release type, CurrentVersion,
                        // then the relative name with forward slashes and ".zip".
                        Uri downloadUrl = new Uri(host, update.ReleaseType + "/" + update.CurrentVersion + "/" + pUpdateFile.Name.Replace("\\", "/") + ".zip");
                        this.Log("Downloading File: {0}", downloadUrl.ToString());

                        this.IncrementProgress(2, "Downloading file " + fileIdx + " of " + totalFiles + "...");

                        // Try to download and verify file a maximum of 3 times
                        for (int i = 1; i <= 3; i++)
                        {
                            // If this isn't the first attempt to download the file, sleep for a moment
                            if (i > 1)
                            {
                                this.Log("Waiting 1 second before attempting to re-download file: " + pUpdateFile.Name);
                                Thread.Sleep(1000);
                            }

                            try
                            {
                                // A failed download is logged and retried after the pause. A
                                // download that reports success but leaves no file is also
                                // retried.
                                webClient.DownloadFile(downloadUrl, downloadPath);
                            }
                            catch (Exception x)
                            {
                                this.LogError(x, "Failed to download file from '" + downloadUrl + "' to '" + downloadPath + "'");
                                continue;
                            }


                            if (File.Exists(downloadPath))
                            {
                                this.Log("File successfully downloaded: " + pUpdateFile.Name);
                                break;
                            }
                            else
                            {
                                this.Log("File '{0}' not found after downloading to '{1}'", pUpdateFile.Name, downloadPath);
                            }
                        }

                        // Extraction runs after the three attempts whether or not one of them
                        // succeeded.
                        FileHelper.ExtractFile(downloadPath);

                        string extractedFilePath = Path.Combine(unpackingPath, pUpdateFile.Name);
                        string extractedFileHash = FileHelper.GetFileHash(extractedFilePath);
                        // A hash mismatch stops the install before any file is copied into the app
                        // folder. The zip is kept and its own hash is logged, so a bad archive can
                        // be told apart from a bad extraction.
                        if (pUpdateFile.Hash != extractedFileHash)
                        {
                            string sourceFileHash = FileHelper.GetFileHash(downloadPath);
                            this.Log("[Error] Extracted file different from update: {0} - Expected: {1} | Local: {2} | ZIP: {3}", pUpdateFile.Name, pUpdateFile.Hash, extractedFileHash, sourceFileHash);

                            return new InstallResult(new Exception("Extracted file different from update."));
                        }

                        // The zip is deleted only after verification, so the temp folder ends up
                        // holding just the unpacked files that CopyDirectoryContents will copy.
                        File.Delete(downloadPath);
                        fileIdx++;
                    }
                    catch (Exception x)
                    {
                        LogError(x, "Unhandled exception while downloading or extracting file: " + pUpdateFile.Name);
                        return new InstallResult(x);
                    }
                }
            }

            // Install files
            DirectoryInfo dir = null;
            this.UpdateProgress = 0;
            this.UpdateProgressMaximum = filesToUpdate.Count();

            try
            {
                // This is the folder that received every verified file; it is copied in as a whole
                // and deleted at the end.
                dir = new DirectoryInfo(unpackingPath);

                if (!dir.Exists)
                {
                    throw new Exception("Temp folder does not exist after downloading files");
                }

                this.UpdateMessage = "Installing update...";

                // The main executable is checked one last time just before copying, since it may
                // have been restarted while the downloads ran.
                if (this.ProcessIsRunning(execName))
                {
                    this.Log("[Install Files] Main exe is still running. We will attempt to kill it again!");
                    if (!this.KillProcess(execName))
                    {
                        this.Log("[Install Files] Unable to kill main process. The faile update will not continue!");
                        throw new Exception("Failed to kill main process, before file installation!");
                    }
                }

                // Copy new files
                FileHelper.CopyDirectoryContents(unpackingPath, workingDirectory);
            }
            catch (Exception x)
            {
                LogError(x, "Unhandled exception while copying files to bin.");

                return new InstallResult(x);
            }

            // Cleanup old files
            try
            {
                this.UpdateMessage = "Finishing update...";

                // Cleanup compares every file under the app folder, at any depth, with the
                // update's list and deletes each file the list does not name. The log file
                // survives because it sits one level up.
                var appUpdateFiles = Directory.GetFiles(workingDirectory, "*", SearchOption.AllDirectories);

                foreach (var appFile in appUpdateFiles)
                {
                    // The relative path comes from removing the lowercased app folder plus a
                    // backslash. For example, "...\\bin\\plugins\\a.dll" becomes "plugins\\a.dll",
                    // so manifest names must use backslashes to match.
                    string relativePath = appFile.ToLowerInvariant().Replace(workingDirectory.ToLowerInvariant() + "\\", "");

                    // Names are compared lowercased, so a manifest entry matches a local file
                    // whatever the case of either.
                    if (!update.Files.Any(p => p.Name.ToLowerInvariant() == relativePath))
                    {
                        this.Log("Removing obsolete file: " + relativePath);
                        File.Delete(appFile);
                    }
                }
            }
            catch (Exception x)
            {
                LogError(x);
            }

            // This only cleans up temp files and directories that seem to have been missed
            // all the updated files have been cleaned up already
            try
            {
                // Removes the whole per-version temp tree. A failure here, or in the cleanup
                // above, is only logged and the install still reports success.
                dir.Delete(true);
                elapsedTime.Stop();

                this.Log("Update completed... Total update time in seconds: {0}", elapsedTime.Elapsed.TotalSeconds);
            }
            catch (Exception x)
            {
                LogError(x);
            }

            // Success means every changed file was verified and copied; the cleanup steps above do
            // not affect it.
            return new InstallResult() { Status = InstallStatus.Successful };
        }
    }
    #endregion
}
