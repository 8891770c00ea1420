/*
 * Packs files into an in-memory zip and unpacks a zip file into a folder. CreateArchive returns
 * the archive bytes and only reads the input files from disk. ExtractArchive writes the entries
 * and returns the paths it created, refusing any entry that would land outside the target folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace Expert.Utils
{
    public static class CompressionExts
    {
        /// <summary>
        /// Упаковывает список файлов в .zip архив
        /// </summary>
        /// <param name="filePaths">Список путей к файлам для добавления в архив</param>
        /// <returns>Массив байтов - файлы упакованные в .zip</returns>
        public static byte[] CreateArchive(List<string> filePaths)
        {
            using (var memoryStream = new MemoryStream())
            {
                // leaveOpen keeps memoryStream usable after the archive is disposed. Disposing the
                // archive is what writes the zip's central directory, so the bytes are read only
                // after this block.
                using (var zipArchive = new ZipArchive(memoryStream, ZipArchiveMode.Create, true))
                {
                    foreach (var filePath in filePaths)
                    {
                        // Only the file name is kept, so folder structure is dropped; a missing
                        // path throws from the FileStream below.
                        var zipEntry = zipArchive.CreateEntry(Path.GetFileName(filePath),
                            CompressionLevel.Fastest);

                        using (var zipStream = zipEntry.Open())
                        {
                            using (var fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read))
                            {
                                fileStream.CopyTo(zipStream);
                            }
                        }
                    }
                }

                memoryStream.Position = 0;
                return memoryStream.ToArray();
            }
        }

        /// <summary>
        /// Извлекает файлы из .zip архива
        /// </summary>
        /// <param name="archivePath">Путь к .zip архиву</param>
        /// <param name="extractPath">Путь для извлечения файлов</param>
        /// <exception cref="DirectoryNotFoundException"></exception>
        public static List<string> ExtractArchive(string archivePath, string extractPath)
        {
            var files = new List<string>();
            // An empty target means the current directory. The trailing separator stops the prefix
            // check below from accepting a sibling folder; for example, root C:\out\ rejects
            // C:\out2\a.txt.
            var rootPath = Path.GetFullPath(string.IsNullOrEmpty(extractPath) ? "." : extractPath);
            if (!Path.EndsInDirectorySeparator(rootPath))
                rootPath += Path.DirectorySeparatorChar;
            
            using (var zipArchive = ZipFile.OpenRead(archivePath))
            {
                foreach (var entry in zipArchive.Entries)
                {
                    string destinationPath = Path.Combine(extractPath, entry.FullName);

                    // An entry whose resolved path escapes the root, such as ../a.txt, aborts the
                    // extraction with IOException; entries written before it stay on disk.
                    if (!Path.GetFullPath(destinationPath).StartsWith(rootPath, StringComparison.OrdinalIgnoreCase))
                        throw new IOException($"Элемент архива '{entry.FullName}' находится вне папки извлечения");

                    var directoryName = Path.GetDirectoryName(destinationPath);
                    if (!string.IsNullOrEmpty(directoryName))
                        Directory.CreateDirectory(directoryName);
                    // Directory entries have an empty Name; their folder was created above and
                    // there is nothing to extract.
                    if (string.IsNullOrEmpty(entry.Name))
                        continue;
                    // Existing files with the same path are overwritten; the returned path is as
                    // combined, so it stays relative when extractPath is.
                    entry.ExtractToFile(destinationPath, overwrite: true);
                    files.Add(destinationPath);
                }
                
                return files;
            }
        }
    }
}
