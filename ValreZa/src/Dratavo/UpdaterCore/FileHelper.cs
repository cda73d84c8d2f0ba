using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Security.Cryptography;
using ICSharpCode.SharpZipLib.Zip;
using ICSharpCode.SharpZipLib.Core;

namespace Dratavo.UpdaterCore
{
    public static class FileHelper
    {
        private static string _tempPath;
        private static int _uniqueNumber;
        /// <summary>
        /// Extracts an archive into the folder that contains the archive
        /// </summary>
        /// <param name="archiveFilenameIn"></param>
        public static void ExtractFile(string archiveFilenameIn)
        {
            ZipFile zf = null;
            try
            {
                FileStream fs = File.OpenRead(archiveFilenameIn);
                zf = new ZipFile(fs);
                
                foreach (ZipEntry zipEntry in zf)
                {
                    if (!zipEntry.IsFile)
                    {
                        // Ignore directories
                        continue;
                    }

                    string entryFileName = zipEntry.Name;
                    // Optionally match entrynames against a selection list here to skip as desired.
                    // The unpacked length is available in the zipEntry.Size property.

                    // Manipulate the output filename here as desired.
                    string fullZipToPath = Path.Combine(Path.GetDirectoryName(archiveFilenameIn), entryFileName);
                    if (!IsInsideFolder(Path.GetDirectoryName(archiveFilenameIn), fullZipToPath))
                    {
                        // Ignore entries that would land outside the archive's folder
                        continue;
                    }

                    byte[] buffer = new byte[4096];     // 4K is optimum
                    Stream zipStream = zf.GetInputStream(zipEntry);
                    string directoryName = Path.GetDirectoryName(fullZipToPath);
                    if (directoryName.Length > 0)
                        Directory.CreateDirectory(directoryName);

                    // Unzip file in buffered chunks. This is just as fast as unpacking to a buffer the full size
                    // of the file, but does not waste memory.
                    // The "using" will close the stream even if an exception occurs.
                    using (FileStream streamWriter = File.Create(fullZipToPath))
                    {
                        StreamUtils.Copy(zipStream, streamWriter, buffer);
                    }


                }
            }
            finally
            {
                if (zf != null)
                {
                    zf.IsStreamOwner = true; // Makes close also shut the underlying stream
                    zf.Close(); // Ensure we release resources
                }
            }

        }

        private static bool IsInsideFolder(string folder, string path)
        {
            string basePath = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder);
            if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
                basePath += Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(path);
            return fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Zips a file and save it to the specified path
        /// </summary>
        /// <param name="file"></param>
        /// <param name="destination"></param>
        /// <param name="filename"></param>
        public static void CompressFile(FileInfo file, string destination, string filename)
        {
            string zipfilename = Path.Combine(destination, filename + ".zip");
            string zipfolder = Path.GetDirectoryName(zipfilename);
            if(!Directory.Exists(zipfolder))
            {
                Directory.CreateDirectory(zipfolder);
            }

            using (FileStream fs = File.Create(Path.Combine(destination, filename + ".zip")))
            {
                ZipOutputStream zs = new ZipOutputStream(fs);
                zs.SetLevel(4);
                string name = Path.GetFileName(file.FullName);
                name = ZipEntry.CleanName(name);
                ZipEntry ze = new ZipEntry(name);
                ze.DateTime = file.LastWriteTime;
                ze.Size = file.Length;
                zs.PutNextEntry(ze);

                byte[] buffer = new byte[4096];        // 4K is optimum

                 // Using is required to ensure the input stream is closed
                    using (FileStream streamReader = File.OpenRead(file.FullName))
                    {
                         StreamUtils.Copy(streamReader, zs, buffer);
                    }

                
                zs.CloseEntry();
 
                zs.IsStreamOwner = true; // Makes the Close also Close the underlying stream
                zs.Close();
            }
		}
		
		/// <summary>
		/// Gets the next available tempfile path for use
		/// </summary>
		/// <returns>The path of the tempfile</returns>
		public static string GetNextTempfile(string fileExtension)
		{		
			return Path.Combine(TempPath, UniqueNumber.ToString()) + fileExtension;
		}
		
		public static string TempPath
		{
			get {
                if (_tempPath != null)
                {
                    if (!Directory.Exists(_tempPath))
                        Directory.CreateDirectory(_tempPath);
                }
                else
                {
                    string path = Path.Combine(Path.GetTempPath(), "Dratavo Client");
                    path = Path.Combine(path, UniqueNumber.ToString());
                    if (!Directory.Exists(path))
                        Directory.CreateDirectory(path);
                    _tempPath = path;
                }
				return _tempPath;
			}
		}
		
        public static int UniqueNumber
		{
			get { return Interlocked.Increment(ref _uniqueNumber); }
		}
        /// <summary> 
        ///  
        /// Determines if the given file is locked (if there is a file lock on the file due to write or copy) 
        /// </summary>
        public static bool IsFileLocked(this FileInfo file)
        { 
            FileStream stream = null; 
            try
            { 
                stream = file.Open(FileMode.Open, FileAccess.ReadWrite, FileShare.None); 
            }
            catch (IOException) 
            {
                //the file is unavailable because it is: 
                //still being written to 
                //or being processed by another thread 
                //or does not exist (has already been processed) 
                return true; 
            }
            finally 
            { 
                if (stream != null) 
                    stream.Close(); 
            } 

            //file is not locked 
            return false; 
        }

        /// <summary>
        /// Recursive method to copy folder contents.  
        /// </summary>
        /// <param name="sourceDirName">Source dir</param>
        /// <param name="destDirName">Dest dir</param>
        public static void CopyDirectoryContents(string sourceDirName, string destDirName)
        {
            DirectoryInfo dir = new DirectoryInfo(sourceDirName);
            DirectoryInfo[] dirs = dir.GetDirectories();

            if (!dir.Exists)
            {
                throw new DirectoryNotFoundException("Source directory does not exist or could not be found: "
                    + sourceDirName);
            }

            if (!Directory.Exists(destDirName))
            {
                Directory.CreateDirectory(destDirName);
            }

            // Get the files in the directory and copy them to the new location.
            FileInfo[] files = dir.GetFiles();

            foreach (FileInfo file in files)
            {
                UpdateManager.Instance.IncrementProgress(3, "Copying files...");
                if (file.Name.ToLowerInvariant() == "valreza.exe")
                    continue;

                string temppath = Path.Combine(destDirName, file.Name);
                file.CopyTo(temppath, true);
            }

            //If copying subdirectories, copy them and their contents to new location.  
            foreach (DirectoryInfo subdir in dirs)
            {
                string temppath = Path.Combine(destDirName, subdir.Name);
                CopyDirectoryContents(subdir.FullName, temppath);
            }
        }

        public static string GetFileHash(string file)
        {
            string result;
            using (FileStream stream = File.Open(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (BufferedStream bstream = new BufferedStream(stream))
            using (SHA1 sha = new SHA1Managed())
            {
                byte[] hash = sha.ComputeHash(bstream);
                var sb = new StringBuilder(2 * hash.Length);
                foreach (byte b in hash)
                    sb.AppendFormat("{0:X2}", b);
                result = sb.ToString();
            }
            return result;
        }
    }
}
