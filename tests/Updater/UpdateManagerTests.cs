using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Dratavo.UpdaterCore;
using Microsoft.CSharp;
using Xunit;

namespace Dratavo.Tests.Updater
{
	// Runs ValreZa's UpdateManager in a child process (stubs/UpdaterHarness, copied into a temp install folder)
	// against the update server stand-in (stubs/UpdateServer) serving a temp releases folder.
	public class UpdateManagerTests : IDisposable
	{
		private static readonly string Bin = Path.GetDirectoryName(new Uri(typeof(UpdateManagerTests).Assembly.CodeBase).LocalPath);
		private readonly string _dir = Path.Combine(Path.GetTempPath(), "updater-test-" + Guid.NewGuid().ToString("N"));
		private readonly string _install;
		private readonly string _release;
		private Process _server;

		public UpdateManagerTests()
		{
			_install = Directory.CreateDirectory(Path.Combine(_dir, "install")).FullName;
			_release = Directory.CreateDirectory(Path.Combine(_dir, "releases", "Beta", "1.0.1.0")).FullName;
			Directory.CreateDirectory(Path.Combine(_dir, "tmp"));
			foreach (var file in Directory.GetFiles(Built("UpdaterHarness")))
			{
				File.Copy(file, Path.Combine(_install, Path.GetFileName(file)));
				File.Copy(file, Path.Combine(_release, Path.GetFileName(file)));
			}

			// The two main executables differ only in assembly version, which the tests read back
			// as ProductVersion.
			Client("1.0.0.0", Path.Combine(_install, "Dratavo.exe"));
			Client("1.0.1.0", Path.Combine(_release, "Dratavo.exe"));
			// data.txt changes, obsolete.txt exists only in the install and added.txt only in the
			// release, so one update covers replacing, deleting and adding files.
			File.WriteAllText(Path.Combine(_install, "data.txt"), "old");
			File.WriteAllText(Path.Combine(_release, "data.txt"), "new");
			File.WriteAllText(Path.Combine(_install, "obsolete.txt"), "gone");
			File.WriteAllText(Path.Combine(_release, "added.txt"), "added");
		}

		[Fact]
		public void InstallsNewerReleaseThenFindsNothingToDo()
		{
			string url = StartServer();

			Assert.Contains("UpdateComplete IsComplete=True Error=" + Environment.NewLine, Check(url));
			Assert.Equal("1.0.1.0", FileVersionInfo.GetVersionInfo(Path.Combine(_install, "Dratavo.exe")).ProductVersion);
			Assert.Equal("new", File.ReadAllText(Path.Combine(_install, "data.txt")));
			Assert.True(File.Exists(Path.Combine(_install, "added.txt")));
			Assert.False(File.Exists(Path.Combine(_install, "obsolete.txt")));
			Assert.True(File.Exists(Path.Combine(_install, "UpdaterHarness.exe")));

			string again = Check(url);
			Assert.Contains("UpdateAvailable NeedsUpdate=False Error=" + Environment.NewLine, again);
			Assert.Contains("Status=NoUpdate", again);
		}

		[Fact]
		public void WrongFileHashEndsInErrorWithoutInstalling()
		{
			// A hand-written manifest lists the main executable with its computed hash but
			// data.txt with a hash not computed from the file.
			var update = new AppUpdate() { CurrentVersion = "1.0.1.0", ReleaseType = ReleaseTypes.Beta, MainExectuable = "Dratavo.exe" };
			update.Files.Add(new AppUpdateFile() { Name = "Dratavo.exe", Hash = FileHelper.GetFileHash(Path.Combine(_release, "Dratavo.exe")) });
			update.Files.Add(new AppUpdateFile() { Name = "data.txt", Hash = new string('0', 40) });
			update.Serialize(Path.Combine(_release, "Update.xml"));

			Assert.Contains("UpdateComplete IsComplete=False Error=Extracted file different from update.", Check(StartServer()));
			Assert.Equal("1.0.0.0", FileVersionInfo.GetVersionInfo(Path.Combine(_install, "Dratavo.exe")).ProductVersion);
			Assert.Equal("old", File.ReadAllText(Path.Combine(_install, "data.txt")));
			Assert.True(File.Exists(Path.Combine(_install, "obsolete.txt")));
		}

		[Fact]
		public void UpdaterWithWrongHashIsNotPatched()
		{
			// The release gains an updater executable at 1.0.1.0. The manifest lists it with a
			// hash not computed from it, while every other release file keeps its computed hash.
			Client("1.0.1.0", Path.Combine(_release, "ValreZa.exe"));
			var update = new AppUpdate() { CurrentVersion = "1.0.1.0", ReleaseType = ReleaseTypes.Beta, MainExectuable = "Dratavo.exe" };
			foreach (var file in Directory.GetFiles(_release))
			{
				update.Files.Add(new AppUpdateFile() { Name = Path.GetFileName(file), Hash = Path.GetFileName(file) == "ValreZa.exe" ? new string('0', 40) : FileHelper.GetFileHash(file) });
			}
			update.Serialize(Path.Combine(_release, "Update.xml"));
			byte[] updater = File.ReadAllBytes(Path.Combine(_install, "ValreZa.exe"));

			string output = Check(StartServer(), " 1.0.1.0");
			Assert.Contains("PatchUpdater=False", output);
			Assert.Equal(updater, File.ReadAllBytes(Path.Combine(_install, "ValreZa.exe")));
		}

		public void Dispose()
		{
			if (_server != null && !_server.HasExited)
			{
				_server.Kill();
				_server.WaitForExit(5000);
			}

			Directory.Delete(_dir, true);
		}

		private static string Built(string project)
		{
			// The name of the test binaries' parent folder is taken as the build configuration,
			// and the project's output is looked up under that configuration and net48.
			string config = Directory.GetParent(Bin).Name;
			return Path.GetFullPath(Path.Combine(Bin, "..", "..", "..", "..", "stubs", project, "bin", config, "net48"));
		}

		// Any small exe with a version stands for the client until its stand-in is built.
		private static void Client(string version, string path)
		{
			var options = new CompilerParameters() { GenerateExecutable = true, OutputAssembly = path };
			var results = new CSharpCodeProvider().CompileAssemblyFromSource(options, "[assembly: System.Reflection.AssemblyVersion(\"" + version + "\")] class P { static void Main() { } }");
			Assert.Empty(results.Errors);
		}

		private static Process Start(string exe, string args, string workDir, string tempDir)
		{
			// Under Mono an executable is run through the mono command, with the exe path quoted
			// as its first argument.
			bool mono = Type.GetType("Mono.Runtime") != null;
			var info = new ProcessStartInfo(mono ? "mono" : exe, (mono ? "\"" + exe + "\" " : "") + args)
			{
				UseShellExecute = false,
				RedirectStandardOutput = true,
				WorkingDirectory = workDir,
			};
			// TMPDIR and TEMP both point at tempDir; for the harness that is a folder under the
			// test tree, so its temp files are deleted with it.
			info.EnvironmentVariables["TMPDIR"] = tempDir;
			info.EnvironmentVariables["TEMP"] = tempDir;
			return Process.Start(info);
		}

		private string StartServer()
		{
			_server = Start(Path.Combine(Built("UpdateServer"), "UpdateServer.exe"), "\"" + Path.Combine(_dir, "releases") + "\" 0", _dir, Path.GetTempPath());
			string line = _server.StandardOutput.ReadLine();
			return line.Substring(line.IndexOf("http://"));
		}

		private string Check(string url, string patchVersion = "")
		{
			using (Process harness = Start(Path.Combine(_install, "UpdaterHarness.exe"), url + " Beta Beta" + patchVersion, _install, Path.Combine(_dir, "tmp")))
			{
				// All output is read before waiting, so a full stdout pipe cannot stall the child.
				// The wait allows 120 s and reports the output if it times out.
				string output = harness.StandardOutput.ReadToEnd();
				Assert.True(harness.WaitForExit(120000), output);
				return output;
			}
		}
	}
}
