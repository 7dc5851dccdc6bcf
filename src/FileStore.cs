/*
 * Handles files: it extracts a zip archive into a folder, copies files, and writes a stream into
 * the application's isolated storage. ExtractArchiveAsync normalizes separators and creates the
 * target folder. Then, on a worker thread, it walks each entry, rejects any whose folder or file
 * would resolve outside the target folder, and leaves files that already exist untouched. Copying
 * wraps File.Copy on a worker thread and turns any exception into false.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.IO.IsolatedStorage;
using System.Threading.Tasks;

public sealed class FileStore
{

    private List<DisplayItem> displayItems;

    public string RootPath = string.Empty;
    
    /// <summary>
    /// Stores the root path as given, without checking or normalizing it.
    /// </summary>
    public FileStore(string rootPath)
    {
        RootPath = rootPath;
    }

    public async Task<bool> ExtractArchiveAsync(string sourcePath, string targetPath)
    {
        return await ExtractArchiveInternalAsync(sourcePath, targetPath);
    }

    /// <summary>
    /// Returns true when every entry was either written or already present.
    /// </summary>
    private async Task<bool> ExtractArchiveInternalAsync(string sourcePath, string targetPath)
    {
        string zipPath = sourcePath;
        string extractPath = targetPath;
        bool succeeded = true;

        extractPath = extractPath.Replace('/', '\\');
        zipPath = zipPath.Replace('/', '\\');
        char[] separators = new char[2] { '\\', '/' };
        Directory.CreateDirectory(extractPath);
        // This is the full target path with exactly one trailing backslash, so the prefix test in
        // IsInsideFolder stops at a folder boundary. For example, "C:\data\out\" does not prefix
        // "C:\data\out2\x".
        string fullExtractPath = Path.GetFullPath(extractPath).TrimEnd('\\', '/') + "\\";

        // The blocking zip reading runs on the thread pool; succeeded is shared with the lambda
        // and read once it completes.
        await Task.Run(async () =>
        {
            using (ZipArchive archive = ZipFile.OpenRead(zipPath))
            {
                foreach (ZipArchiveEntry entry in archive.Entries)
                {
                    // With both separators split on and empty parts dropped, the last part is the
                    // file name, or the last folder name for a directory entry.
                    string[] list = entry.FullName.Split(separators, StringSplitOptions.RemoveEmptyEntries);
                    string fileName = list[list.Length - 1];
                    // This strips the trailing file name from the entry name to leave its folder
                    // part, so "ch1/img/a.png" becomes "ch1/img/".
                    string extractPath0 = entry.FullName.Substring(0, entry.FullName.LastIndexOf(fileName));
                    extractPath0.Replace('/', '\\');
                    // Joins the target folder and the entry's folder part, so target "out" with
                    // "ch1/img/" gives "out\ch1/img/".
                    string entryDirectory = extractPath + "\\" + extractPath0;
                    // Both the folder and the file path are resolved and must start with the
                    // target prefix. An entry such as "../x.txt" resolves above the target, so it
                    // is skipped and the result becomes false.
                    if (!IsInsideFolder(fullExtractPath, entryDirectory + "\\") ||
                        !IsInsideFolder(fullExtractPath, Path.Combine(entryDirectory, fileName)))
                    {
                        succeeded = false;
                        continue;
                    }
                    // Creates the entry's folder and any missing parents, also for directory
                    // entries, which end in a separator and get nothing more.
                    DirectoryInfo root = Directory.CreateDirectory(entryDirectory);
                    if (!entry.FullName.EndsWith("\\") && !entry.FullName.EndsWith("/"))
                    {
                        // we check if the file with an provided zip path exits or not

                        try
                        {
                            FileInfo[] rRes = null;

                            try
                            {
                                // The file name acts as a search pattern in that folder; a file
                                // found there is kept as it is and not overwritten.
                                rRes = root.GetFiles(fileName);
                            }
                            catch
                            {
                                rRes = null;
                            }

                            if (rRes.Length == 0)
                            {
                                ZipFileExtensions.ExtractToFile(entry, Path.Combine(root.FullName, fileName));
                            }
                        }
                        catch (Exception ex)
                        {
                            // A failure while checking or extracting one entry marks the whole run
                            // false but lets the loop go on with the rest.
                            succeeded = false;
                        }

                    }
                }
            }
        });

        return succeeded;
    }

    /// <summary>
    /// Resolves the path and compares it with the base as a case-insensitive prefix. The base must
    /// already end with a separator for the test to respect folder boundaries.
    /// </summary>
    private static bool IsInsideFolder(string fullBasePath, string path)
    {
        string fullPath = Path.GetFullPath(path);
        return fullPath.StartsWith(fullBasePath, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Returns true when the string holds a backslash; forward slashes do not count, and null or
    /// empty gives false.
    /// </summary>
    private static bool HasSubdirectory(string list)
    {
        if (string.IsNullOrEmpty(list)) return false;
        Boolean result = false;
        if (list.Contains(@"\"))
        {
            result = true;
        }
        return result;
    }

    /// <summary>
    /// Only the path argument is checked, with Directory.Exists, and an exception from that check
    /// reads as false.
    /// </summary>
    private static async Task<bool> DirectoryExistsAsync(DirectoryInfo root, string path)
    {
        string directoryPath = path;
        bool exists = false;

        try
        {
            exists = Directory.Exists(directoryPath);
        }
        catch (Exception ex)
        {
            exists = false;
        }

        return exists;
    }

    /// <summary>
    /// For a path holding a backslash, it makes sure the folder exists under the target, then
    /// recurses with only the file name and a DirectoryInfo built from that folder name. Otherwise
    /// the entry is written to a file named after entry.Name, relative to the current directory.
    /// </summary>
    private static async Task ExtractEntryAsync(ZipArchiveEntry entry, string sourcePath, DirectoryInfo targetDirectory)
    {
        if (HasSubdirectory(sourcePath))
        {
            string directoryName = Path.GetDirectoryName(sourcePath);
            if (await DirectoryExistsAsync(targetDirectory, directoryName))
            {
                targetDirectory.GetDirectories(directoryName);
            }
            else
            {
                targetDirectory.CreateSubdirectory(directoryName);
            }

            string fileName = Path.GetFileName(sourcePath);
            if (!string.IsNullOrEmpty(fileName))
            {
                await ExtractEntryAsync(entry, fileName, new DirectoryInfo(directoryName));
            }
        }
        else
        {
            using (Stream entryStream = entry.Open())
            {
                // The buffer is sized from the entry's uncompressed length, so the whole entry is
                // held in memory at once.
                byte[] file = new byte[entry.Length];
                entryStream.Read(file, 0, file.Length);
                File.Create(entry.Name);
                using (FileStream readStream = new FileStream(entry.Name, FileMode.Open, FileAccess.Read))
                {
                    using (FileStream writeStream = new FileStream(entry.Name, FileMode.Create, FileAccess.Write))
                    {
                        writeStream.Write(file, 0, file.Length);
                        writeStream.Flush();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Builds each ancestor folder name in turn, so "a/b/c.txt" gives "a\" and then "a\b\". For
    /// each one, it queues creation of the path's directory on a worker thread before writing the
    /// file.
    /// </summary>
    private void WriteToIsolatedStorage(Stream source, string path)
    {
        char[] separators = new char[2] { '\\', '/' };
        string[] names = path.Split(separators, StringSplitOptions.RemoveEmptyEntries);

        for (int index = 0; index < names.Length - 1; index++)
        {
            string name = string.Empty;

            for (int index2 = 0; index2 < index; index2++)
            {
                name += names[index2] + "\\";
            }

            name = name + names[index] + "\\";

            IsolatedStorageFile storage = IsolatedStorageFile.GetUserStoreForApplication();

            Task.Run(() =>
            {
                storage.CreateDirectory(Path.GetDirectoryName(path));
            });
        }

        try
        {
            IsolatedStorageFile des = IsolatedStorageFile.GetUserStoreForApplication();
            IsolatedStorageFileStream targetStream = new IsolatedStorageFileStream(path, System.IO.FileMode.Create, System.IO.FileAccess.Write, des);

            int bufferSize = 4096;
            byte[] buffer = new byte[bufferSize];
            // Starting at the buffer size makes the loop run at least once. It stops after the
            // first read that returns fewer than 4096 bytes, so a 5000-byte stream takes reads of
            // 4096 and 904.
            int bytesRead = bufferSize;

            if (source != null)
            {
                while (bytesRead == bufferSize)
                {
                    bytesRead = source.Read(buffer, 0, bufferSize);
                    targetStream.Write(buffer, 0, bytesRead);
                    targetStream.Flush();
                }
            }
        }
        catch (DirectoryNotFoundException)
        {

        }
    }

    public async Task<bool> CopyFileAsync(string sourcePath, string targetPath)
    {
        bool result = false;
        result = await CopyFileInternalAsync(sourcePath, targetPath);

        return result;
    }

    /// <summary>
    /// Normalizes separators to backslashes and copies on a worker thread, overwriting any existing
    /// target. On failure it writes a message with the exception text to the console and returns
    /// false.
    /// </summary>
    public async Task<bool> CopyFileInternalAsync(string sourcePath, string targetPath)
    {
        try
        {
            sourcePath = sourcePath.Replace('/', '\\');
            targetPath = targetPath.Replace('/', '\\');

            await Task.Run(() =>
            {
                File.Copy(sourcePath, targetPath, true);
            });

            return true;
        }
        catch (Exception ex)
        {
            Console.WriteLine(StringTable.bti(-2033469227) + ex.Message);
            return false;
        }
    }

    /// <summary>
    /// Holds a label and four integers; ToString returns only the label, so text display of an item
    /// shows that label.
    /// </summary>
    private sealed class DisplayItem
    {
        public string label;
        public int FirstNumber;
        public int SecondNumber;
        public int ThirdNumber;
        public int FourthNumber;

        public override string ToString()
        {
            return label;
        }
    }
}
