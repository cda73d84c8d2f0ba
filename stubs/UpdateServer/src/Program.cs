// Stand-in of the update server that ValreZa's UpdateManager polls (the real one can't be had here).
// Serves, on 127.0.0.1 only, under http://127.0.0.1:<port>/windows/, what it computes from a folder of releases
// laid out as <root>/<ReleaseType>/<Version>/<files>, with the updater's own AppManifest, AppUpdate and FileHelper:
//   Manifest.xml                          every <ReleaseType>/<Version> folder found
//   <ReleaseType>/<Version>/Update.xml    each file's name and SHA-1 (a published Update.xml in the folder is served as it is)
//   <ReleaseType>/<Version>/<name>.zip    the file zipped by FileHelper.CompressFile
// Usage: UpdateServer.exe <releases folder> [port]   (port 0 picks a free one; the first line printed names the URL)
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

using Dratavo.UpdaterCore;

namespace Dratavo.Stubs.UpdateServer
{
	public static class Program
	{
		private const string Prefix = "/windows/";
		private const string MainExecutable = "Dratavo.exe";
		private const int DefaultPort = 8088;

		private static string _root;

		public static int Main(string[] args)
		{
			if (args.Length < 1 || !Directory.Exists(args[0]))
			{
				Console.Error.WriteLine("Usage: UpdateServer.exe <releases folder> [port]");
				return 2;
			}

			_root = Path.GetFullPath(args[0]);
			var listener = new TcpListener(IPAddress.Loopback, args.Length > 1 ? int.Parse(args[1]) : DefaultPort);
			listener.Start();
			Console.WriteLine("Serving {0} at http://127.0.0.1:{1}{2}", _root, ((IPEndPoint)listener.LocalEndpoint).Port, Prefix);

			while (true)
			{
				TcpClient client = listener.AcceptTcpClient();
				ThreadPool.QueueUserWorkItem(_ => Serve(client));
			}
		}

		private static void Serve(TcpClient client)
		{
			using (client)
			using (NetworkStream stream = client.GetStream())
			{
				try
				{
					var reader = new StreamReader(stream, Encoding.ASCII);
					string[] request = (reader.ReadLine() ?? "").Split(' ');
					while (!string.IsNullOrEmpty(reader.ReadLine()))
					{
					}

					byte[] body = null;
					string status = "404 Not Found";
					if (request.Length > 1 && request[0] == "GET" && request[1].StartsWith(Prefix))
					{
						body = Resolve(Uri.UnescapeDataString(request[1].Substring(Prefix.Length)));
						status = body != null ? "200 OK" : status;
					}

					Console.WriteLine("{0} {1}", status, request.Length > 1 ? request[1] : "");
					body = body ?? new byte[0];
					byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 " + status + "\r\nContent-Length: " + body.Length + "\r\nContent-Type: application/octet-stream\r\nConnection: close\r\n\r\n");
					stream.Write(head, 0, head.Length);
					stream.Write(body, 0, body.Length);
				}
				catch (Exception x)
				{
					Console.Error.WriteLine(x.Message);
				}
			}
		}

		/// <summary>
		/// Computes the answer for a path below the prefix, or null when there is none.
		/// </summary>
		private static byte[] Resolve(string path)
		{
			if (path == "Manifest.xml")
			{
				var manifest = new AppManifest() { ExecutableFilename = MainExecutable, Versions = new List<AppVersion>() };
				foreach (var typeDir in new DirectoryInfo(_root).GetDirectories())
				{
					ReleaseTypes releaseType;
					if (Enum.TryParse(typeDir.Name, out releaseType))
					{
						manifest.Versions.AddRange(typeDir.GetDirectories().Select(p => new AppVersion() { VersionString = p.Name, ReleaseType = releaseType }));
					}
				}

				return InTempFile("out.xml", manifest.Serialize);
			}

			string[] parts = path.Split(new[] { '/' }, 3);
			ReleaseTypes type;
			if (parts.Length < 3 || !Enum.TryParse(parts[0], out type))
			{
				return null;
			}

			string versionDir = Path.Combine(_root, parts[0], parts[1]);
			string file = Path.GetFullPath(Path.Combine(versionDir, parts[2].EndsWith(".zip") ? parts[2].Substring(0, parts[2].Length - 4) : parts[2]));
			if (!Directory.Exists(versionDir) || !file.StartsWith(Path.GetFullPath(versionDir) + Path.DirectorySeparatorChar))
			{
				return null;
			}

			if (parts[2] == "Update.xml")
			{
				if (File.Exists(file))
				{
					return File.ReadAllBytes(file);
				}

				var update = new AppUpdate() { CurrentVersion = parts[1], ReleaseType = type, MainExectuable = MainExecutable };
				foreach (var release in Directory.GetFiles(versionDir, "*", SearchOption.AllDirectories))
				{
					update.Files.Add(new AppUpdateFile() { Name = release.Substring(versionDir.Length + 1).Replace(Path.DirectorySeparatorChar, '\\'), Hash = FileHelper.GetFileHash(release) });
				}

				return InTempFile("out.xml", update.Serialize);
			}

			if (!parts[2].EndsWith(".zip") || !File.Exists(file))
			{
				return null;
			}

			return InTempFile("file.zip", zip => FileHelper.CompressFile(new FileInfo(file), Path.GetDirectoryName(zip), "file"));
		}

		private static byte[] InTempFile(string name, Action<string> write)
		{
			string temp = Path.Combine(Path.GetTempPath(), "UpdateServer-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(temp);
			try
			{
				write(Path.Combine(temp, name));
				return File.ReadAllBytes(Path.Combine(temp, name));
			}
			finally
			{
				Directory.Delete(temp, true);
			}
		}
	}
}
