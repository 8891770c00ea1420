using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Dapper;
using Expert.Services.Interfaces;
using ExpertModels;
using Microsoft.Data.SqlClient;

namespace Expert.Services;

/// <summary>
/// Keeps the row in the database and the body as a file named by the row Id under the configured
/// folder; the two stores share no transaction.
/// </summary>
public class FilesCrudService : BaseCrudService<FileModel>, IFilesCrudService
{
    public override async Task<bool> DeleteAsync(int id, System.Data.IDbTransaction? transaction = null)
    {
        // The stored file is removed only after the row delete succeeds, so a failed delete leaves
        // both in place; a body file that is already gone is not an error. Inside a caller's
        // transaction the file is kept, since that transaction may still be rolled back.
        if (await base.DeleteAsync(id, transaction))
        {
            var path = GetStorageFilePath(id);
            if (transaction == null && File.Exists(path))
            {
                File.Delete(path);
            }

            return true;
        }

        return false;
    }

    /// <summary>
    /// Обертка над добалением, поскольку нужно разнести LOB и основные данные на раздельное хранение
    /// </summary>
    /// <param name="payload"></param>
    /// <param name="transaction"></param>
    /// <returns></returns>
    /// <exception cref="Exception"></exception>
    public override async Task<int> InsertAsync(FileModel payload, System.Data.IDbTransaction? transaction = null)
    {
        // Empty or null bodies are rejected before any row is written, so every stored row has a
        // non-empty file on disk.
        if (payload?.Data == null || payload.Data.Length == 0)
        {
            throw new Exception("Нулевые файлы нельзя подгружать");
        }

        // The Id is needed to name the file, so the row must be inserted first; if the write then
        // fails, the row stays without a body.
        payload.Id = await base.InsertAsync(payload, transaction);
        await File.WriteAllBytesAsync(GetStorageFilePath(payload.Id), payload.Data);

        return payload.Id;
    }

    /// <summary>
    /// Получение файла с телом
    /// </summary>
    /// <param name="id"></param>
    /// <param name="transaction"></param>
    /// <returns></returns>
    /// <exception cref="FileNotFoundException"></exception>
    public async Task<FileModel?> GetWithBodyAsync(int id, System.Data.IDbTransaction? transaction = null)
    {
        // A missing row returns null, but a row whose file is gone throws, so callers can tell a
        // missing record from missing storage.
        var file = await base.GetAsync(id, transaction);
        if (file != null)
        {
            var storageFile = GetStorageFilePath(file.Id);
            if (!File.Exists(storageFile))
            {
                throw new FileNotFoundException($"Файл {storageFile} не найден или недоступен");
            }

            file.Data = await File.ReadAllBytesAsync(storageFile);
        }

        return file;
    }

    /// <summary>
    /// Получение файлов с телом
    /// </summary>
    /// <param name="conditions"></param>
    /// <param name="parameters"></param>
    /// <param name="transaction"></param>
    /// <returns></returns>
    /// <exception cref="FileNotFoundException"></exception>
    public async Task<List<FileModel>?> GetListWithBodyAsync(string? conditions = null, object? parameters = null
      , System.Data.IDbTransaction? transaction = null)
    {
        // One missing file aborts the whole list with FileNotFoundException, even if the other
        // bodies were already read.
        var list = await base.GetListAsync(conditions, parameters, transaction);
        if (list != null && list.Any())
        {
            foreach (var file in list)
            {
                var storageFile = GetStorageFilePath(file.Id);
                if (!File.Exists(storageFile))
                {
                    throw new FileNotFoundException($"Файл {storageFile} не найден или недоступен");
                }

                file.Data = await File.ReadAllBytesAsync(storageFile);
            }
        }

        return list;
    }

    public async Task<bool> ChangeFileTypeAsync(int id, FileType type)
    {
        // Only the target type is checked against the stored MIME type; types not listed here are
        // accepted for any format.
        var file = await GetAsync(id) ?? throw new Exception($"Файла #{id} не существует в БД");

        if (type == FileType.ПодписанноеДело && file.MimeType != "application/zip")
        {
            throw new Exception("Подписанное дело должно храниться как архив ZIP");
        }

        if (type == FileType.ПодготовленноеДело && file.MimeType != "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet")
        {
            throw new Exception("Подготовленное дело должно храниться как Excel (xlsx)");
        }

        if ((type == FileType.ПротоколИспытания || type == FileType.ПротоколЭкспертизы) && file.MimeType != "application/pdf")
        {
            throw new Exception("Протокол испытания/экспертизы должен храниться как Pdf");
        }

        // Opens its own connection and takes no transaction, so this update commits on its own.
        await using var db = new SqlConnection(Program.LocalSettings.ConnectionString);
        var count = await db.ExecuteAsync("update files set Type = @type where Id = @id", new { id, type });

        return count > 0;
    }

    /// <summary>
    /// Example: Id 42 maps to "42.file" in the configured files folder; the extension does not
    /// reflect the real format.
    /// </summary>
    public static string GetStorageFilePath(int fileId)
    {
        return Path.Combine(Program.LocalSettings.PathToFiles, $"{fileId}.file");
    }
}
