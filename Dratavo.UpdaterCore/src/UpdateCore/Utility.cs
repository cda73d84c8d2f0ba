/*
 * Integer-backed enums for plist format, install outcome, release channel and update check result.
 */
namespace Dratavo.UpdateCore {
	#region Flow
	public enum plistType:int {
		Auto=0,
		Binary=1,
		Xml=2
	}
	#endregion
}
namespace Dratavo.UpdaterCore {
	#region Enums
	/// <summary>
	/// Error is zero, so a default value of this type reads as Error.
	/// </summary>
	public enum InstallStatus:int {
		Error=0,
		Successful=1
	}
	public enum ReleaseTypes:int {
		Release=0,
		Beta=1,
		Alpha=2,
		Debug=3
	}
	/// <summary>
	/// Error is zero here too, so a default status means Error rather than NoUpdate.
	/// </summary>
	public enum UpdateCheckStatus:int {
		Error=0,
		NoUpdate=1,
		UpdateAvailable=2
	}
	#endregion
}
