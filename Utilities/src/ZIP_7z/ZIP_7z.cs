using System;
using System.Diagnostics;
using System.Formats.Tar;
using System.IO;
using System.IO.Compression;
using System.IO.Hashing;
using System.Threading;

namespace Utilities.ZIP_7z
{
    /// <summary>
    /// Zip and tar archives through the framework: extract, pack a folder into a tar, test an
    /// archive. KillProcess aborts every operation that started before it.
    /// </summary>
    public class ZIP_7z
    {
        private static int _generation;

        /// <summary>
        /// Extracts a zip, or a tar (also a Samsung .tar.md5), into destDir.
        /// </summary>
        public bool DeCompress(string archivePath, string destDir)
        {
            int generation = _generation;
            try
            {
                Directory.CreateDirectory(destDir);
                if (IsZip(archivePath))
                {
                    using (ZipArchive zip = ZipFile.OpenRead(archivePath))
                    {
                        foreach (ZipArchiveEntry entry in zip.Entries)
                        {
                            CheckKilled(generation);
                            string target = Path.GetFullPath(Path.Combine(destDir, entry.FullName));
                            Directory.CreateDirectory(Path.GetDirectoryName(target));
                            if (!string.IsNullOrEmpty(entry.Name))
                            {
                                entry.ExtractToFile(target, true);
                            }
                        }
                    }
                }
                else
                {
                    using (FileStream stream = File.OpenRead(archivePath))
                    using (TarReader reader = new TarReader(stream))
                    {
                        TarEntry entry;
                        while ((entry = reader.GetNextEntry()) != null)
                        {
                            CheckKilled(generation);
                            string target = Path.GetFullPath(Path.Combine(destDir, entry.Name));
                            if (entry.EntryType == TarEntryType.Directory)
                            {
                                Directory.CreateDirectory(target);
                            }
                            else if (entry.DataStream != null)
                            {
                                Directory.CreateDirectory(Path.GetDirectoryName(target));
                                entry.ExtractToFile(target, true);
                            }
                        }
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                Trace.TraceWarning("DeCompress " + archivePath + ": " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Packs the files under sourceDir into the tar destArchive (which may lie inside it).
        /// </summary>
        public bool Compress(string sourceDir, string destArchive)
        {
            int generation = _generation;
            string fullDest = Path.GetFullPath(destArchive);
            try
            {
                string[] files = Directory.GetFiles(sourceDir, "*", SearchOption.AllDirectories);
                using (FileStream stream = File.Create(destArchive))
                using (TarWriter writer = new TarWriter(stream, TarEntryFormat.Ustar))
                {
                    foreach (string file in files)
                    {
                        CheckKilled(generation);
                        if (Path.GetFullPath(file) != fullDest)
                        {
                            writer.WriteEntry(file, Path.GetRelativePath(sourceDir, file).Replace('\\', '/'));
                        }
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                Trace.TraceWarning("Compress " + sourceDir + ": " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Reads the whole archive: a zip entry must match its CRC, a tar must not end early.
        /// </summary>
        public bool Completeness(string archivePath)
        {
            int generation = _generation;
            try
            {
                if (IsZip(archivePath))
                {
                    using (ZipArchive zip = ZipFile.OpenRead(archivePath))
                    {
                        foreach (ZipArchiveEntry entry in zip.Entries)
                        {
                            CheckKilled(generation);
                            Crc32 crc = new Crc32();
                            using (Stream data = entry.Open())
                            {
                                crc.Append(data);
                            }
                            if (crc.GetCurrentHashAsUInt32() != entry.Crc32)
                            {
                                Trace.TraceWarning("Completeness " + archivePath + ": bad CRC of " + entry.FullName);
                                return false;
                            }
                        }
                    }
                }
                else
                {
                    using (FileStream stream = File.OpenRead(archivePath))
                    using (TarReader reader = new TarReader(stream))
                    {
                        TarEntry entry;
                        while ((entry = reader.GetNextEntry(true)) != null)
                        {
                            CheckKilled(generation);
                        }
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                Trace.TraceWarning("Completeness " + archivePath + ": " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Aborts the extractions, packs and tests running now.
        /// </summary>
        public void KillProcess()
        {
            Interlocked.Increment(ref _generation);
        }

        private static bool IsZip(string path)
        {
            return path.EndsWith(".zip", StringComparison.OrdinalIgnoreCase);
        }

        private static void CheckKilled(int generation)
        {
            if (generation != _generation)
            {
                throw new OperationCanceledException("stopped");
            }
        }
    }
}
