/*
 * Singleton that updates the application from a list of hosts: it downloads a root XML manifest,
 * picks a target version by comparing against the installed executable's product version, fetches
 * that version's update XML and, unless only checking, installs it. Installing closes the main and
 * UI processes, hashes the listed local files, downloads each mismatched file as a zip into a
 * per-version temp folder and verifies its hash. It then copies that folder over the application
 * folder and deletes files there that the update does not list. Progress and status text are
 * bindable properties raising PropertyChanged, outcomes arrive through the UpdateAvailable and
 * UpdateComplete events, and each step is appended to Updater.log, whose path the constructor sets
 * before anything else logs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.IO.Compression;

namespace Dratavo.UpdaterCore
{
  public class UpdateManager : INotifyPropertyChanged
  {
    #region Singleton

    /// <summary>
    /// Created on the first Instance read; constructing it runs InitializeLogging, so the log path
    /// is set before any other member logs.
    /// </summary>
    private static UpdateManager mInstance = null;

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

    #region The Event

    #region Notify Property Changed

    /// <summary>
    /// The attribute targets the compiler-generated delegate field, so binary serialization of the
    /// manager leaves the subscribers out.
    /// </summary>
    [field: NonSerialized]
    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Copying the delegate to a local first means a subscriber removed on another thread between
    /// the null check and the call cannot cause a null invocation.
    /// </summary>
    protected void OnPropertyChanged(string name)
    {
      PropertyChangedEventHandler handler = PropertyChanged;
      if (handler != null)
      {
        handler(this, new PropertyChangedEventArgs(name));
      }
    }

    #endregion

    #endregion

    #region Properties

    /// <summary>
    /// Each setter below raises PropertyChanged with a literal that must equal its property name,
    /// otherwise bound UI does not refresh.
    /// </summary>
    private string _updateMessage = "Please wait...";
    public String UpdateMessage
    {
      get { return _updateMessage; }
      set
      {
        _updateMessage = value;
        OnPropertyChanged("UpdateMessage");
      }
    }

    private string _updateStep = "Preparing";
    public String UpdateStep
    {
      get { return _updateStep; }
      set
      {
        _updateStep = value;
        OnPropertyChanged("UpdateStep");
      }
    }

    /// <summary>
    /// Counted up by one per file through IncrementProgress and reset to zero between phases, while
    /// UpdateProgressMaximum is set to that phase's file count.
    /// </summary>
    private double _updateProgress;
    public double UpdateProgress
    {
      get { return _updateProgress; }
      set
      {
        _updateProgress = value;
        OnPropertyChanged("UpdateProgress");
      }
    }

    private double _updateProgressMaximum;
    /// <summary>
    /// Only used in the step label: step 2 gives "Step 2 of 3".
    /// </summary>
    private const int TotalSteps = 3;

    public double UpdateProgressMaximum
    {
      get { return _updateProgressMaximum; }
      set
      {
        _updateProgressMaximum = value;
        OnPropertyChanged("UpdateProgressMaximum");
      }
    }

    /// <summary>
    /// Starts true so the UI can show indeterminate progress until DoInstallUpdate knows the file
    /// count and sets it false.
    /// </summary>
    private bool updateIsProgressUnknown = true;
    public bool IsProgressUnknown
    {
      get { return updateIsProgressUnknown; }
      set
      {
        updateIsProgressUnknown = value;
        OnPropertyChanged("IsProgressUnknown");
      }
    }

    /// <summary>
    /// Static, so every instance logs to whichever path InitializeLogging set last.
    /// </summary>
    private static string _logPath;

    /// <summary>
    /// Folder of the entry assembly (the running executable), recomputed on each read; PatchUpdater
    /// looks in this library's own assembly folder instead, which can differ when another
    /// executable hosts the library.
    /// </summary>
    public string AppDirectory
    {
      get
      {
        var path = System.IO.Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
        return path;
      }
    }
    #endregion

    public UpdateManager()
    {
      InitializeLogging();
    }

    /// <summary>
    /// Advances the bar by exactly one whatever the step, which only feeds the label; with
    /// UpdateProgress at 4 and step 1 it becomes 5 and the label "Step 1 of 3".
    /// </summary>
    public void IncrementProgress(int step, string message)
    {
      UpdateProgress = UpdateProgress + 1;
      UpdateStep = "Step " + step + " of " + TotalSteps;
      UpdateMessage = message;
    }

    #region Logging

    public void InitializeLogging()
    {
      // The log sits one level above the application folder: an application folder ending in bin
      // gives Updater.log beside bin. That also keeps it out of the obsolete-file sweep in
      // DoInstallUpdate, which deletes only inside the application folder.
      _logPath = System.IO.Path.Combine(AppDirectory, "..", "Updater.log");
      Log("--------------------");
      Log("Operating System: {0}", Environment.OSVersion);
      Log("Application Folder: {0}", AppDirectory);
      Log("--------------------");
    }

    /// <summary>
    /// Static lock, so writes from the async check's worker thread and from the caller never
    /// interleave within the file.
    /// </summary>
    private static readonly object sLock = new object();

    /// <summary>
    /// Opens, appends one line stamped in UTC and closes on every call, so each line is on disk
    /// even if the process is killed afterwards; any I/O failure is swallowed so logging can never
    /// stop an update.
    /// </summary>
    public void Log(string data)
    {
      try
      {
        lock (sLock)
        {
          if (!File.Exists(_logPath))
          {
            File.CreateText(_logPath).Dispose();
          }

          using (var sw = File.AppendText(_logPath))
          {
            sw.WriteLine("[" + DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss") + "] " + data);
          }
        }
      }
      catch
      {
        // If the log file can't be accessed, just dump the error
      }
    }

    /// <summary>
    /// The message is a composite format string, so literal braces in it must be doubled;
    /// string.Format runs outside Log's try, so a malformed format throws to the caller.
    /// </summary>
    public void Log(string msg, params object[] pArgs)
    {
      Log(string.Format(msg, pArgs));
    }

    /// <summary>
    /// x must not be null, since BuildExceptionMessage reads its InnerException; the optional
    /// message becomes the first line.
    /// </summary>
    public void LogError(Exception x, string message = null)
    {
      string msg = BuildExceptionMessage(x);

      if (message != null)
      {
        msg = message + Environment.NewLine + msg;
      }

      Log(msg);
    }

    /// <summary>
    /// Starts from the inner exception when there is one, so a wrapper's own type, message and
    /// stack trace are not logged: for A wrapping B wrapping C the output holds a block for B, then
    /// one for C, separated by an extra newline.
    /// </summary>
    public static string BuildExceptionMessage(Exception x)
    {
      Exception logException = x;
      if (x.InnerException != null)
      {
        logException = x.InnerException;
      }

      string errorMessage = string.Empty;
      while (logException != null)
      {
        if (errorMessage != string.Empty)
        {
          errorMessage += Environment.NewLine;
        }
        errorMessage += "Type: " + logException.GetType().ToString() + Environment.NewLine + Environment.NewLine +
                   "Message: " + logException.Message + Environment.NewLine + Environment.NewLine +
                   "Stack Trace: " + logException.StackTrace + Environment.NewLine;
        logException = logException.InnerException;
      }

      return errorMessage;
    }

    #endregion

    #region Events

    /// <summary>
    /// UpdateAvailable reports check-only outcomes; UpdateComplete reports install results and
    /// check errors. Both are raised on the thread running CheckAndInstall, which after
    /// CheckForUpdatesAsync is usually not the UI thread.
    /// </summary>
    public event EventHandler<UpdateEventArgs> UpdateAvailable;
    public event EventHandler<UpdateCompleteEventArgs> UpdateComplete;

    private void RaiseCheckError(Exception ex)
    {
      if (UpdateAvailable != null)
      {
        UpdateAvailable(this, new UpdateEventArgs
          {
            Error = ex,
            Update = null,
            NeedsUpdate = false
          });
      }
    }

    /// <summary>
    /// IsComplete is false; update is null when the failure happened during the check.
    /// </summary>
    private void RaiseUpdateError(Exception ex, AppUpdate update)
    {
      if (UpdateComplete != null)
      {
        UpdateComplete(this, new UpdateCompleteEventArgs
          {
            Error = ex,
            IsComplete = false,
            Update = update
          });
      }
    }
    private void RaiseUpdateComplete(AppUpdate update)
    {
      if (UpdateComplete != null)
      {
        UpdateComplete(this, new UpdateCompleteEventArgs
          {
            Error = null,
            IsComplete = true,
            Update = update
          });
      }
    }
    private void RaiseUpdateAvailable(AppUpdate update)
    {
      if (UpdateAvailable != null)
      {
        UpdateAvailable(this, new UpdateEventArgs
        {
          Update = update,
          NeedsUpdate = true
        });
      }
    }
    private void RaiseNoUpdateAvailable()
    {
      if (UpdateAvailable != null)
      {
        UpdateAvailable(this, new UpdateEventArgs
        {
          NeedsUpdate = false
        });
      }
    }

    #endregion Events

    /// <summary>
    /// Returns null, after logging, when the manifest cannot be downloaded or deserialized.
    /// </summary>
    public AppManifest GetAppManifest(Uri host)
    {
      byte[] manifest = null;
      // Host and file name are joined by plain string concatenation, so host must end with a
      // slash: a host ending in /updates/ yields /updates/Manifest.xml, while one ending in
      // /updates yields /updatesManifest.xml.
      Uri rootURI = new Uri(host + "Manifest.xml");

      Log("[GetAppManifest] Getting root manifest from: " + rootURI);

      try
      {
        using (var wc = new WebClientWithTimeout(5))
        {
          manifest = wc.DownloadData(rootURI);
        }
      }
      catch (Exception x)
      {
        Log("[GetAppManifest] Failed to download root manifest from: " + rootURI.ToString() + ". Error: " + x.Message + ". Stack: " + x.StackTrace);
        return null;
      }

      try
      {
        return AppManifest.Deserialize(manifest);
      }
      catch (Exception x)
      {
        Log("[GetAppManifest] Failed to deserialize root manifest XML from: " + rootURI.ToString() + ". Error: " + x.Message + ". Stack: " + x.StackTrace);
        return null;
      }
    }

    /// <summary>
    /// Only versions whose release type is at or below the preferred one are candidates. Moving to
    /// a lower release type than the installed one returns the newest candidate, even if it is
    /// older than what is installed. Otherwise the newest candidate above the installed version
    /// wins, and failing that the newest candidate of any version: installed 2.0 with candidates
    /// 1.5 and 1.8 returns 1.8, which DoCheckForUpdates then treats as an update because it differs
    /// from 2.0. Null means there are no candidates.
    /// </summary>
    private AppVersion DetermineBestVersion(Version installedVersion, ReleaseTypes installedReleaseType, ReleaseTypes preferredReleaseType, IEnumerable<AppVersion> appVersions)
    {
      var useableVersions = appVersions.Where(p => p.ReleaseType <= preferredReleaseType).ToArray();

      if (preferredReleaseType < installedReleaseType)
      {
        Log("[DetermineBestVersion] The preferred release type '" + preferredReleaseType + "' is less than the installed release type '" + installedReleaseType + "'.");
        // User wishes to move to a lower release type, get newest
        var downgradeVersion = useableVersions.OrderByDescending(p => p.Version).FirstOrDefault();
        if (downgradeVersion != null)
        {
          Log("[DetermineBestVersion] Found downgrade version '" + downgradeVersion.VersionString + "' with release type '" + downgradeVersion.ReleaseType + "'");
        }
        else
        {
          Log("[DetermineBestVersion] Unable to find downgrade version!");
        }
        return downgradeVersion;
      }

      // Get newest compatible version to install
      var preferredVersion = useableVersions.Where(p => p.Version > installedVersion).OrderByDescending(p => p.Version).FirstOrDefault();
      if (preferredVersion != null)
      {
        Log("[DetermineBestVersion] Found upgrade version: " + preferredVersion.VersionString);
        return preferredVersion;
      }

      // Get newest version from selected release type
      preferredVersion = useableVersions.OrderByDescending(p => p.Version).FirstOrDefault();
      if (preferredVersion != null)
      {
        Log("[DetermineBestVersion] Found best version: " + preferredVersion.VersionString);
      }
      else
      {
        Log("[DetermineBestVersion] Found no version.");
      }

      return preferredVersion;
    }

    /// <summary>
    /// Never throws: every failure, including an unreachable manifest, becomes an Error result
    /// carrying the exception, which lets CheckAndInstall move on to the next host.
    /// </summary>
    private UpdateCheckResult DoCheckForUpdates(Uri host, ReleaseTypes installedReleaseType, ReleaseTypes preferredReleaseType)
    {
      try
      {
        var appManifest = GetAppManifest(host);
        if (appManifest == null)
        {
          throw new Exception("The app manifest could not be downloaded from: " + host);
        }

        Version installedVersion = null;

        // ExecutableFilename is resolved against the process's current directory, and
        // ProductVersion must parse as a Version; if it does not, for example because of a text
        // suffix, the Version constructor throws and the whole check reports Error.
        if (File.Exists(appManifest.ExecutableFilename))
        {
          FileVersionInfo versionInfo = FileVersionInfo.GetVersionInfo(appManifest.ExecutableFilename);
          installedVersion = new Version(versionInfo.ProductVersion);
        }
        else
        {
          Log("The executable '" + appManifest.ExecutableFilename + "' could not be found");
          installedVersion = new Version(0, 0, 0, 0); // zero the installed version in case the user simply deleted their exe but left the rest of the app
        }

        var updateVersion = DetermineBestVersion(installedVersion, installedReleaseType, preferredReleaseType, appManifest.Versions);
        // Equal versions mean no update; Version may be null here, and the result carries it so
        // CheckAndInstall can log which version was found.
        if (updateVersion == null || updateVersion.Version == installedVersion)
        {
          Log("[DoCheckForUpdates] No update found for installed version '" + installedVersion.ToString() +
            "' of release type '" + installedReleaseType + "' with preferred release type '" +
            preferredReleaseType + "'");
          return new UpdateCheckResult
            {
              Version = updateVersion,
              Status = UpdateCheckStatus.NoUpdate
            };
        }

        // Check for updates
        var appUpdate = GetAppUpdate(host, updateVersion.ReleaseType, updateVersion.Version);
        // The update XML is fetched for the chosen version's own release type, which may differ
        // from the preferred one.
        if (appUpdate == null)
        {
          throw new Exception("App update failed to download properly.");
        }

        return new UpdateCheckResult
          {
            Version = updateVersion,
            Update = appUpdate,
            Status = UpdateCheckStatus.UpdateAvailable
          };
      }
      catch (Exception x)
      {
        LogError(x, "[DoCheckForUpdates] General exception occured.");
        return new UpdateCheckResult
        {
          Status = UpdateCheckStatus.Error,
          Error = x
        };
      }
    }

    private UpdateCheckResult CheckAndInstall(Uri[] hosts, ReleaseTypes installedReleaseType, ReleaseTypes preferredReleaseType, bool checkOnly, bool raiseEvents)
    {
      // With an empty host list the loop never runs, and this Error result, whose Error is null,
      // is what the switch below sees.
      UpdateCheckResult result = new UpdateCheckResult
      {
        Status = UpdateCheckStatus.Error,
      };

      Log("[CheckAndInstall] Checking for updates from the following hosts: " +string.Join(", ", hosts.Select(p=>p.ToString())) + ". Installed type '" + installedReleaseType + "' and preferred type '" + preferredReleaseType + "'");

      // Cycle through all "hosts" checking for an update.
      Uri preferredHost = null;
      // Hosts are tried in order, and the first that returns NoUpdate or UpdateAvailable ends the
      // search; a failing host leaves its Error result and the next is tried, so when all fail,
      // result holds the last host's error.
      foreach (Uri host in hosts)
      {
        Log("[CheckAndInstall] Trying host: " + host);
        UpdateMessage = "Checking for updates...";
        try
        {
          result = DoCheckForUpdates(host, installedReleaseType, preferredReleaseType);
          if (result.Status != UpdateCheckStatus.Error)
          {
            // host found and available
            preferredHost = host;
            break;
          }
        }
        catch (Exception ex)
        {
          LogError(ex, "[CheckAndInstall] Failed to check for updates from host: " + host);
        }
      }

      // Set preferred host
      if (preferredHost != null)
      {
        Log("[CheckAndInstall] Preferred host determined to be: " + preferredHost);
        // OrderByDescending on a bool puts the answering host first and, being stable, keeps the
        // rest in order: [A, B, C] with B answering becomes [B, A, C]. Only the local array
        // changes, so installation starts with the host that answered.
        hosts = hosts.OrderByDescending(p => p.Equals(preferredHost)).ToArray();
      }

      switch (result.Status)
      {
        // Check failures are reported through UpdateComplete with IsComplete false, not through
        // UpdateAvailable.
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
            Log("[CheckAndInstall] Latest version is release type '{0}' and version '{1}'", result.Version.ReleaseType,
                result.Version.VersionString);
          }
          Log("[CheckAndInstall] No update is available.");
          UpdateMessage = "No updates are available. You are using the latest version of Dratavo.";
          if (raiseEvents)
          {
            RaiseNoUpdateAvailable();
          }
          break;
        case UpdateCheckStatus.UpdateAvailable:
          // Installing ignores raiseEvents, because InstallUpdate always raises UpdateComplete.
          if (!checkOnly)
          {
            InstallUpdate(hosts, result.Update);
          }
          else
          {
            if (raiseEvents)
            {
              RaiseUpdateAvailable(result.Update);
            }
          }
          break;
      }
      return result;
    }

    public AppUpdate GetAppUpdate(Uri host, ReleaseTypes releaseType, Version version, bool isIntegrityCheck = false)
    {
      if (host == null)
      {
        Log("Unable to get app update XML. The 'host' parameter is null.");
        return null;
      }

      byte[] update = null;
      Uri updateURI = null;
      try
      {
        updateURI = new Uri(host, releaseType + "/" + version + "/Update.xml");
      }
      catch (Exception ex)
      {
        LogError(ex, "Failed to create valid update URL update XML from host '" + host + "' and release type '" + releaseType + "'");
        return null;
      }
      Log((isIntegrityCheck ? "[IntegrityCheck]" : "[GetAppUpdate]") + " Getting application version manifest from: " + updateURI);

      // Integrity checks get the shorter timeout argument, 5 instead of 10.
      int timeout = isIntegrityCheck ? 5 : 10;

      try
      {
        using (var wc = new WebClientWithTimeout(timeout))
        {
          update = wc.DownloadData(updateURI);
        }
      }
      catch (Exception ex)
      {
        if (version == null)
        {
          LogError(ex, "Failed to download application update from: " + updateURI);
        }
        else
        {
          LogError(ex, "Version specific application update file failed to download from: " + updateURI);
        }
        return null;
      }

      try
      {
        return AppUpdate.Deserialize(update);
      }
      catch (Exception ex)
      {
        Log("Failed to deserialize update XML from: " + updateURI.ToString() + ". Error: " + ex.Message + ". Stack: " + ex.StackTrace);
        return null;
      }
    }

    public UpdateCheckResult CheckForUpdates(Uri[] hosts, ReleaseTypes preferredReleaseType, ReleaseTypes installedReleaseType, bool checkOnly, bool raiseEvents)
    {
      try
      {
        // RunSynchronously executes on the calling thread, and Result wraps any escaping exception
        // in an AggregateException, which the catch turns into an Error result. The public
        // signature takes preferred before installed and CheckAndInstall takes them the other way
        // round, so the lambda swaps them.
        var task = new Task<UpdateCheckResult>(() => CheckAndInstall(hosts, installedReleaseType, preferredReleaseType, checkOnly, raiseEvents));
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

    public void CheckForUpdatesAsync(Uri[] hosts, ReleaseTypes preferredReleaseType, ReleaseTypes installedReleaseType, bool checkOnly, bool raiseEvents)
    {
      try
      {
        // Start returns at once, so results arrive only through the events when raiseEvents is
        // true; the catch covers starting the task, not failures inside it, and the task's
        // UpdateCheckResult is discarded.
        var task = new Task(() => CheckAndInstall(hosts, installedReleaseType, preferredReleaseType, checkOnly, raiseEvents));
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

    /// <summary>
    /// Brings the updater executable itself, matched case-insensitively as valreza.exe in the
    /// update's file list, up to date, since DoInstallUpdate always skips it. Returns true when the
    /// local copy already matches the listed hash or a host delivered it, and false when the file
    /// is absent from the update, every host fails or hosts is empty.
    /// </summary>
    public bool PatchUpdater(Uri[] hosts, AppUpdate update)
    {
      try
      {
        // This library's own folder, which is where the local copy is looked for.
        string workingDirectory = System.IO.Path.GetDirectoryName(typeof(UpdateManager).Assembly.Location);

        if (workingDirectory == null)
        {
          Log("[PatchUpdater] Unable to determine the working directory. The updater will not be patched!");
          return false;
        }

        // See if the updater is even on the update
        var updaterFile = update.Files.FirstOrDefault(p => p.Name.ToLowerInvariant() == "valreza.exe");
        if (updaterFile == null)
        {
          Log("[PatchUpdater] The updater exe is missing from the update's manifest. The updater will not be patched!");
          return false;
        }

        bool updateUpdater = false;
        string updaterLocalPath = System.IO.Path.Combine(workingDirectory, updaterFile.Name);
        // A missing local copy and a hash different from the update's listed hash both call for a
        // download.
        if (!File.Exists(updaterLocalPath))
        {
          updateUpdater = true;
        }
        else
        {
          string updaterHash = FileHelper.GetFileHash(updaterLocalPath);
          if (updaterFile.Hash != updaterHash)
          {
            updateUpdater = true;
          }
        }

        if (!updateUpdater)
        {
          // no need to update the updater
          return true;
        }

        Log("[PatchUpdater] The updater will be patched!");
        bool result = false;
        // Hosts are tried in order until one download verifies.
        foreach (Uri host in hosts)
        {
          result = DownloadUpdateFile(host, update, updaterFile);
          if (result)
          {
            break;
          }

          Log("[PatchUpdater] Failed to download updater from:" + host);
        }

        return result;
      }
      catch (Exception x)
      {
        LogError(x, "[PatchUpdater] Failed to patch updater!");
        return false;
      }
    }

    /// <summary>
    /// Downloads one zipped file into a temp folder named after update.Version, extracts it, checks
    /// its hash against the listing and replaces the copy in AppDirectory. The download URL path
    /// uses update.CurrentVersion, while the temp folder uses update.Version.
    /// </summary>
    private bool DownloadUpdateFile(Uri host, AppUpdate update, AppUpdateFile file)
    {
      try
      {
        var workingDirectory = AppDirectory;
        var tempFolder = FileHelper.TempPath;
        tempFolder = Path.Combine(tempFolder, update.Version.ToString());

        using (WebClient WC = new WebClient())
        {
          string destinationPath = System.IO.Path.Combine(tempFolder, file.Name + ".zip");
          string destinationDirectory = Path.GetDirectoryName(destinationPath);

          if (!Directory.Exists(destinationDirectory))
          {
            Directory.CreateDirectory(destinationDirectory);
          }

          // Rejects names that would leave either folder after normalisation: a name such as
          // ..\..\x.dll resolves above tempFolder and fails the check.
          if (!IsInsideDirectory(tempFolder, destinationPath) ||
              !IsInsideDirectory(tempFolder, Path.Combine(tempFolder, file.Name)) ||
              !IsInsideDirectory(workingDirectory, Path.Combine(workingDirectory, file.Name)))
          {
            Log("[PatchUpdater] File path is outside the target folder: {0}", file.Name);
            return false;
          }

          // Backslashes in the listed name become URL slashes, so sub\a.dll is fetched as
          // sub/a.dll.zip under the release type and version folders.
          Uri downloadLocation = new Uri(host, update.ReleaseType + "/" + update.CurrentVersion + "/" + file.Name.Replace("\\", "/") + ".zip");
          Log("[PatchUpdater] Downloading File: {0}", downloadLocation.ToString());

          WC.DownloadFile(downloadLocation, destinationPath);

          if (!File.Exists(destinationPath))
          {
            Log("[PatchUpdater] Error Processing File: {0}", file.Name);
            return false;
          }

          FileHelper.ExtractFile(destinationPath);

          File.Delete(destinationPath);

          // The hash is read from tempFolder plus the file name, so extraction must leave the file
          // right beside its zip.
          string fileHash = FileHelper.GetFileHash(Path.Combine(tempFolder, file.Name));
          if (file.Hash != fileHash)
          {
            Log("[PatchUpdater] Extracted file different from update: {0} - Expected: {1} | Local: {2}", file.Name, file.Hash, fileHash);
            return false;
          }

          // File.Copy without the overwrite flag throws when the target exists, hence the delete
          // first.
          if (File.Exists(Path.Combine(workingDirectory, file.Name)))
          {
            File.Delete(Path.Combine(workingDirectory, file.Name));
          }

          File.Copy(Path.Combine(tempFolder, file.Name), Path.Combine(workingDirectory, file.Name));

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

    /// <summary>
    /// Tries each host with DoInstallUpdate until one returns anything but Error, then raises
    /// exactly one UpdateComplete, reporting either success or failure with the last result's
    /// exception.
    /// </summary>
    private void InstallUpdate(Uri[] hosts, AppUpdate update, bool retry = false)
    {
      try
      {
        Log("[InstallUpdate] Attempting to installing update from the following hosts: " +
                          string.Join(", ", hosts.Select(p => p.ToString())));

        InstallResult result = new InstallResult
          {
            Status = InstallStatus.Error
          };

        foreach (Uri host in hosts)
        {
          result = DoInstallUpdate(host, update, retry);
          if (result.Status != InstallStatus.Error)
          {
            // host found and available
            break;
          }
        }

        if (result.Status != InstallStatus.Successful)
        {
          RaiseUpdateError(result.Error, update);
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

    #region App Update

    /// <summary>
    /// Appending the separator stops a sibling folder that shares the prefix from passing: a base
    /// ending in app matches app\x.dll but not app2\x.dll. GetFullPath resolves .. segments first,
    /// and the comparison ignores case.
    /// </summary>
    private static bool IsInsideDirectory(string baseDirectory, string path)
    {
      string basePath = Path.GetFullPath(baseDirectory).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
      string fullPath = Path.GetFullPath(path);
      return fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Process names carry no extension, so DratavoUI.exe is looked up as dratavoui. Any failure
    /// reads as not running.
    /// </summary>
    protected bool ProcessIsRunning(string exeName)
    {
      var processName = System.IO.Path.GetFileNameWithoutExtension(exeName).ToLowerInvariant();
      try
      {
        return Process.GetProcessesByName(processName).Any();
      }
      catch
      {
        return false;
      }
    }

    private bool KillProcess(string exeName)
    {
      var processName = Path.GetFileNameWithoutExtension(exeName).ToLowerInvariant();
      // Up to 10 rounds of listing, killing and a one-second sleep; returns true as soon as a
      // round finds no matching process, and false if some survive all 10 rounds (about ten
      // seconds).
      for (int i = 0; i < 10; i++)
      {
        try
        {
          var processes = Process.GetProcessesByName(processName);
          try
          {
            // Only kill processes that in the same session ID as us so no other user loses their data.
            int currentSessionID = Process.GetCurrentProcess().SessionId;
            // If session filtering fails, the unfiltered list is used, which can include other
            // sessions' processes.
            processes = processes.Where(p => p.SessionId == currentSessionID).ToArray();
          }
          catch (Exception e)
          {
            LogError(e, "Failed to filter process list by session ID.");
          }

          if (processes.Length == 0)
          {
            // no matching processes
            return true;
          }

          foreach (var p in processes)
          {
            try
            {
              p.Kill();
            }
            catch (Exception x)
            {
              LogError(x, "Failed to stop process: " + p.ProcessName);
              continue;
            }
          }

          System.Threading.Thread.Sleep(1000);
          continue;
        }
        catch (Exception x)
        {
          LogError(x, "Unhandled exception trying to kill process: " + processName);
          continue;
        }
      }
      return false;
    }

    /// <summary>
    /// Three phases, each returning an InstallResult error on failure: verify local files and mark
    /// those needing an update, download and verify those files into the temp folder, then copy
    /// them over the application folder. Obsolete-file removal and temp cleanup afterwards only log
    /// their failures, so the install still reports success.
    /// </summary>
    private InstallResult DoInstallUpdate(Uri host, AppUpdate update, bool retry = false)
    {
      var stopwatch = Stopwatch.StartNew();
      bool filesInUse = false;
      string mainExe;
      try
      {
        Log("[DoInstallUpdate] Installing update from host: " + host);

        // Step 1: Kill Main Process
        UpdateMessage = "Preparing to install update...";

        // The file checks use the process's current directory. With both Dratavo.exe and
        // FenlaLia.exe present the manifest's executable is kept, with only one present that one
        // is chosen, and with neither Dratavo.exe wins because the second check runs last.
        mainExe = update.MainExectuable;
        if (!File.Exists("Dratavo.exe"))
        {
          mainExe = "FenlaLia.exe";
        }
        if (!File.Exists("FenlaLia.exe"))
        {
          mainExe = "Dratavo.exe";
        }

        Log("Closing " + mainExe);
        // Kill process
        if (!KillProcess(mainExe))
        {
          // A failed kill aborts the install only if the process is in fact still running.
          if (ProcessIsRunning(mainExe))
          {
            throw new Exception("Unable to kill main exe: " + mainExe);
          }
        }


        // The UI is closed on a best-effort basis; failing to close it does not stop the install.
        try
        {
          // Kill the GUI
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

      var workingDirectory = AppDirectory;

      // Progress becomes determinate here, one step per listed file during verification.
      IsProgressUnknown = false;
      UpdateProgressMaximum = update.Files.Count;
      try
      {
        int fileCount = 0;
        int fileTotal = update.Files.Count;
        foreach (var file in update.Files)
        {
          IncrementProgress(1, "Verifying file " + (++fileCount) + " of " + fileTotal + "...");

          // Never update the updater
          if (file.Name.ToLowerInvariant() == "valreza.exe")
          {
            // The updater executable is never replaced here; PatchUpdater handles it.
            file.NeedsUpdate = false;
            continue;
          }

          var filename = Path.Combine(workingDirectory, file.Name);
          // A listed name that resolves outside the application folder aborts the whole install
          // before anything is downloaded.
          if (!IsInsideDirectory(workingDirectory, filename))
          {
            throw new Exception("Update file path is outside the application folder: " + file.Name);
          }
          if (!File.Exists(filename))
          {
            Log("Missing File: {0}", file.Name);
            file.NeedsUpdate = true;
            continue;
          }

          // Check hash
          var fileHash = FileHelper.GetFileHash(filename);
          // A hash mismatch first checks whether the file is locked. Up to three rounds then try
          // to free it by killing the file's own process when it is an executable, then the main
          // executable and the UI, with a one-second pause after each round.
          if (file.Hash != fileHash)
          {
            var localFile = new FileInfo(filename);
            // Retry up to 3 times if file is in use
            for (int i = 1; i <= 3; i++)
            {
              if (!FileHelper.IsFileLocked(localFile)) { break; }
              Log("File in Use (Attempt" + i + ") " + localFile.Name);

              // kill everything in our way!
              if (localFile.Extension.ToLower() == ".exe")
              {
                Log("Unable to update an exe file. We will attempt to kill the running process...");
                if (!KillProcess(localFile.Name) && ProcessIsRunning(localFile.Name))
                {
                  Log("Failed to stop process '" + localFile.Name + "'");
                }
                else
                {
                  Log("Process '" + localFile.Name + "' has been killed!");
                }
              }

              if (ProcessIsRunning(mainExe))
              {
                Log("Main exe is still running. We will attempt to kill it again!");
                if (!KillProcess(mainExe))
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


              // allow things sometime to finish cleaning up after themselves
              System.Threading.Thread.Sleep(1000);

              if (!FileHelper.IsFileLocked(localFile))
              {
                break;
              }
              // Still locked after the third round: verification stops at this file and leaves
              // later files unchecked.
              if (i == 3)
              {
                // Seems our file is still locked...
                filesInUse = true;
              }
            }

            if (filesInUse)
            {
              // Give up here
              break;
            }

            Log("Installed file different from update: {0} - Expected: {1} | Local: {2}", file.Name, file.Hash, fileHash);
            // Reached only when the file is not locked; mismatched files are queued for download.
            file.NeedsUpdate = true;
          }
        }
      }
      catch (Exception x)
      {
        Log("Error checking local files.");
        return new InstallResult(x);
      }

      // Block install if anything was locking a file
      if (filesInUse && retry)
      {
        // On a retried call, a file still in use fails the install without a second prompt.
        Log("A file is in use, waiting to update.");
        return new InstallResult(new Exception("File in use"));
      }

      if (filesInUse)
      {
        // Cancel fails the install. Retry reruns the whole install once with retry set, which
        // closes the processes again.
        var result = MessageBox.Show("A file is in use by another application, please make sure you close any games you may have open.", "Dratavo Update", MessageBoxButtons.RetryCancel);
        if (result == DialogResult.Cancel)
        {
          Log("A file is in use, waiting to update.");
          return new InstallResult(new Exception("File in use"));
        }
        return DoInstallUpdate(host, update, true);
      }

      // Only files marked during verification are downloaded, and progress restarts at zero
      // against their count.
      var filesToDownload = update.Files.Where(p => p.NeedsUpdate).ToArray();
      UpdateProgress = 0;
      UpdateProgressMaximum = filesToDownload.Length;

      // Step 3: Download updates
      UpdateMessage = "Downloading update...";

      // Files land in TempPath under a folder named by update.Version, keeping their relative
      // names.
      var tempFolder = FileHelper.TempPath;
      tempFolder = Path.Combine(tempFolder, update.Version.ToString());

      int fileIdx = 1;
      int totalFiles = filesToDownload.Count();

      // One client is reused for every file; its timeout argument is 600.
      using (var webClient = new WebClientWithTimeout(600))
      {
        foreach (AppUpdateFile file in filesToDownload)
        {
          try
          {
            var destinationPath = Path.Combine(tempFolder, file.Name + ".zip");
            if (!IsInsideDirectory(tempFolder, destinationPath) || !IsInsideDirectory(tempFolder, Path.Combine(tempFolder, file.Name)))
            {
              throw new Exception("Update file path is outside the temp folder: " + file.Name);
            }
            var destinationDirectory = Path.GetDirectoryName(destinationPath);

            Directory.CreateDirectory(destinationDirectory);

            Uri downloadLocation = new Uri(host, update.ReleaseType + "/" + update.CurrentVersion + "/" + file.Name.Replace("\\", "/") + ".zip");
            Log("Downloading File: {0}", downloadLocation.ToString());

            IncrementProgress(2, "Downloading file " + fileIdx + " of " + totalFiles + "...");

            // Up to three attempts, waiting one second before the second and third; after a call
            // that does not throw, the file must also exist on disk. If all three attempts fail,
            // the loop ends without returning, and the extraction and hash check below decide the
            // outcome.
            int retryCount = 1;
            const int retryLimit = 3;
            while (retryCount <= retryLimit)
            {
              if (retryCount > 1)
              {
                Log("Waiting 1 second before attempting to re-download file: " + file.Name);
                System.Threading.Thread.Sleep(1000);
              }

              try
              {
                webClient.DownloadFile(downloadLocation, destinationPath);
              }
              catch (Exception x)
              {
                LogError(x, "Failed to download file from '" + downloadLocation + "' to '" + destinationPath + "'");

                // Try again
                retryCount++;
                continue;
              }

              if (File.Exists(destinationPath))
              {
                Log("File successfully downloaded: " + file.Name);
                break;
              }
              else
              {
                Log("File '{0}' not found after downloading to '{1}'", file.Name, destinationPath);

                // Try again
                retryCount++;
                continue;
              }
            }

            FileHelper.ExtractFile(destinationPath);
            var extractedFile = Path.Combine(tempFolder, file.Name);
            string fileHash = FileHelper.GetFileHash(extractedFile);
            // Any mismatched extracted file aborts the install, and the zip's own hash is logged
            // alongside. The zip stays in the temp folder in that case, because it is deleted only
            // after a match.
            if (file.Hash != fileHash)
            {
              var zipHash = FileHelper.GetFileHash(destinationPath);
              Log("[Error] Extracted file different from update: {0} - Expected: {1} | Local: {2} | ZIP: {3}", file.Name, file.Hash, fileHash, zipHash);
              return new InstallResult(new Exception("Extracted file different from update."));
            }

            File.Delete(destinationPath);
            fileIdx++;
          }
          catch (Exception x)
          {
            LogError(x, "Unhandled exception while downloading or extracting file: " + file.Name);
            return new InstallResult(x);
          }
        }
      }

      // Step 4: Apply updates
      DirectoryInfo tempDirectory = null;
      UpdateProgress = 0;
      UpdateProgressMaximum = filesToDownload.Count();
      try
      {
        tempDirectory = new DirectoryInfo(tempFolder);
        // If no file needed downloading, nothing above created this folder, so unless one is left
        // over from an earlier run the install reports failure here.
        if (!tempDirectory.Exists)
        {
          throw new Exception("Temp folder does not exist after downloading files");
        }
        UpdateMessage = "Installing update...";


        // See if an exe is holding a lock on our files, attempt to kill it.
        if (ProcessIsRunning(mainExe))
        {
          // The main executable is checked once more right before copying; if it cannot be killed,
          // the install aborts before any file is replaced.
          Log("[Install Files] Main exe is still running. We will attempt to kill it again!");
          if (!KillProcess(mainExe))
          {
            Log("[Install Files] Unable to kill main process. The faile update will not continue!");
            throw new Exception("Failed to kill main process, before file installation!");
          }
        }

        // Copies the whole temp folder, with its relative layout, over the application folder.
        FileHelper.CopyDirectoryContents(tempFolder, workingDirectory);
      }
      catch (Exception x)
      {
        LogError(x, "Unhandled exception while copying files to bin.");
        return new InstallResult(x);
      }

      try
      {
        // Remove obsolete files
        UpdateMessage = "Finishing update...";

        // Every file under the application folder, subfolders included, whose path is not listed
        // in the update is deleted, even files the application created itself.
        var files = new DirectoryInfo(workingDirectory).GetFiles("*", SearchOption.AllDirectories);
        foreach (var file in files)
        {
          // Builds the lower-cased path relative to the application folder by stripping the folder
          // and one backslash: bin\Sub\A.dll under a folder ending in bin becomes sub\a.dll, so
          // listed names must use backslashes to match.
          var relativePath = file.FullName.ToLowerInvariant().Replace(workingDirectory.ToLowerInvariant() + "\\", "");
          if (!update.Files.Any(p => p.Name.ToLowerInvariant() == relativePath))
          {
            // file isn't on the update
            Log("Removing obsolete file: " + relativePath);
            File.Delete(file.FullName);
          }
        }
      }
      catch (Exception x)
      {
        LogError(x);
      }

      // tempDirectory is always set by now, because the copy phase returns when it fails; cleanup
      // failures are only logged.
      try
      {
        // Clean up temp folders
        tempDirectory.Delete(true);

        stopwatch.Stop();
        Log("Update completed... Total update time in seconds: {0}", stopwatch.Elapsed.TotalSeconds);
      }
      catch (Exception x)
      {
        LogError(x);
      }
      return new InstallResult
        {
          Status = InstallStatus.Successful
        };
    }

    #endregion
  }
}
