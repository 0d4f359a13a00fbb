/*
 * Stores and serves file records for the current master company, taking file contents in chunks
 * that are encrypted to disk. A call with no FileGuid checks the extension and size, creates the
 * database row, builds a random chunk folder path and caches it under "Upload_{guid}". Later calls
 * pass that FileGuid and read the path back from the distributed cache. Each chunk goes to its own
 * encrypted file and into a running SHA1 whose state is cached between calls. The call flagged
 * IsComplete saves the hash and folder, marks the row Complete and clears both cache entries.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Caching.Distributed;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using LanneDor.MELTANIA.BusinessObjects.Interfaces;
using LanneDor.MELTANIA.Common;
using LanneDor.MELTANIA.DataAccessObjects;
using LanneDor.MELTANIA.EntityModels;
using LanneDor.MELTANIA.ViewModels;

namespace LanneDor.MELTANIA.BusinessObjects
{
    public class FileBO : Base, IFile
    {
        /// <summary>
        /// Key size in bits set on each chunk's Rijndael instance before the encryptor is created.
        /// </summary>
        private const int keySize = 256;
        /// <summary>
        /// Holds per-upload state in the distributed cache, because the chunks of one upload arrive
        /// in separate calls and cannot rely on this instance's fields.
        /// </summary>
        private readonly CacheHelper cacheHelper;

        public FileBO(MELTANIAAuthDatabaseContext authContext, MELTANIADatabaseContext dbContext, AppSetting appSetting, IHttpContextAccessor httpContextAccessor, IDistributedCache cache) : base(authContext, dbContext, appSetting, httpContextAccessor)
        {
            cacheHelper = new CacheHelper(cache);
        }

        /// <summary>
        /// Returns an empty list, never null, when nothing matches; soft-deleted rows and rows of
        /// other companies are excluded, and FilePath is not copied into the result.
        /// </summary>
        public List<FileData> GetFiles(Guid? refGuid, DTable refType)
        {
            try
            {
                var fileDetails = new List<FileData>();

                // When refGuid is null the first condition is true for every row, so all files of
                // the given refType are returned.
                var fileList = DbContext.Files.Where(f => (refGuid.HasValue == false || f.RefGuid == refGuid) && f.RefType == refType && f.MasterCompanyId == MasterCompanyId && f.IsDeleted == false).ToList();
                if (fileList != null && fileList.Count > 0)
                {
                    foreach (var file in fileList)
                    {
                        var fileView = new FileData
                        {
                            FileGuid = file.FileGuid,
                            FileName = file.FileName,
                            FileTitle = file.FileTitle,
                            ContentType = file.ContentType,
                            FileSize = file.FileSize,
                            FileStatus = file.FileStatus,
                            SHA1 = file.SHA1,
                            SHA256 = file.SHA256,
                            CreatedTimestamp = file.CreatedTimestamp,
                            UpdatedTimestamp = file.UpdatedTimestamp,
                        };

                        fileDetails.Add(fileView);
                    }
                }
                return fileDetails;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Returns null when the file is missing, soft-deleted or owned by another company; unlike
        /// GetFiles this includes FilePath but not the hashes.
        /// </summary>
        public FileData GetFileById(Guid fileGuid)
        {
            try
            {
                var file = DbContext.Files.Where(f => f.FileGuid == fileGuid && f.MasterCompanyId == MasterCompanyId && f.IsDeleted == false).FirstOrDefault();
                if (file != null)
                {
                    return new FileData
                    {
                        FileGuid = file.FileGuid,
                        FileName = file.FileName,
                        FileTitle = file.FileTitle,
                        ContentType = file.ContentType,
                        FileSize = file.FileSize,
                        FileStatus = file.FileStatus,
                        FilePath = file.FilePath,
                        CreatedTimestamp = file.CreatedTimestamp,
                        UpdatedTimestamp = file.UpdatedTimestamp,
                    };
                }
                return null;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// The first chunk must have FileGuid null, and later chunks must carry the FileGuid it
        /// returns; the same object comes back with FileGuid, ChunkLength and, on completion, SHA1
        /// and FileStatus filled in.
        /// </summary>
        public FileChunkData UploadFile(FileChunkData file)
        { 
            try
            {
                // With neither a Base64 chunk nor raw bytes, nothing is stored and the input is
                // returned unchanged.
                if (file.Chunk != null || file.BytesData != null)
                {
                    FullPath fullPath = null;
                    if (file.FileGuid.HasValue == false)
                    {
                        if (string.IsNullOrEmpty(AppSetting.AllowedExtensions) == false)
                        {
                            // Entries may be separated by commas or semicolons and must include
                            // the dot, since Path.GetExtension returns ".PDF" for "report.PDF",
                            // which matches ".pdf" because the comparison ignores case.
                            var allowedExtensions = AppSetting.AllowedExtensions.Split(new char[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries);
                            if (allowedExtensions != null && allowedExtensions.Length > 0)
                            {
                                var extension = Path.GetExtension(file.FileName);
                                if (allowedExtensions.Contains(extension, StringComparer.OrdinalIgnoreCase) == false)
                                {
                                    throw new Exception(string.Format("The selected file format is not allowed.\n\nAllowed file formats are:\n{0}", AppSetting.AllowedExtensions));
                                }
                            }
                        }

                        // Checks the size the caller declares, not the bytes actually received.
                        if (AppSetting.MaxFileSize.HasValue == true && file.FileSize > AppSetting.MaxFileSize.Value)
                        {
                            throw new Exception(string.Format("The selected file size is not allowed.\n\nAllowed max file size is:\n{0}", AppSetting.MaxFileSize));
                        }
                        if (string.IsNullOrEmpty(AppSetting.StoragePath) == false)
                        {
                            var fileData = new FileDataEntity
                            {
                                FileGuid = Guid.NewGuid(),
                                RefGuid = file.RefGuid,
                                RefType = file.RefType,
                                MasterCompanyId = MasterCompanyId,
                                FileName = file.FileName,
                                FileTitle = Path.GetFileNameWithoutExtension(file.FileName),
                                FileSize = file.FileSize,
                                ContentType = ContentTypeHelper.GetContentType(file.FileName),
                                FileStatus = FileStatus.Ready,
                            };
                            
                            DbContext.Files.Add(fileData);
                            // Saving first means fileData.FileId reflects the stored row when it
                            // is used in the folder path below.
                            DbContext.SaveChanges();

                            file.FileGuid = fileData.FileGuid;

                            // Folder layout is storage/refType number/FileId/identifier; e.g.
                            // RefType 3, FileId 42, identifier "ab12" and chunk 5 give
                            // ".../3/42/ab12/ab12-5".
                            var fileChunkIdentifier = Helper.GetRandomString(4);
                            fullPath = new FullPath
                            {
                                ChunkIdentifier = fileChunkIdentifier,
                                FullStoragePath = Path.Combine(FullStoragePath, ((int)file.RefType).ToString(), fileData.FileId.ToString(), fileChunkIdentifier),
                            };

                            Logger.SaveLog(LogTypes.FileUploadStarted, "File upload started, File Name: " + file.FileName + ", File Size: " + Helper.GetFileSize(file.FileSize), file.FileGuid, DTable.FileDatas);
                        }
                    }

                    var key = string.Format("Upload_{0}", file.FileGuid.Value);
                    // A new upload caches its freshly built path; later chunks read it back, and
                    // if the entry is gone fullPath stays null and the chunk is not written.
                    if (fullPath == null)
                    {
                        fullPath = cacheHelper.Get<FullPath>(key);
                    }
                    else
                    { 
                        cacheHelper.Set(key, fullPath);
                    }
                   
                    // Without a configured encryption key no chunk is stored and no hash is
                    // updated.
                    if (fullPath != null && AppSetting.EncryptionKey != null && string.IsNullOrEmpty(AppSetting.EncryptionKey.Key) == false)
                    {
                        var storageFilePath = Path.Combine(fullPath.FullStoragePath, string.Format("{0}-{1}", fullPath.ChunkIdentifier, file.ChunkNumber));

                        if(Directory.Exists(fullPath.FullStoragePath) == false)
                        {
                            Directory.CreateDirectory(fullPath.FullStoragePath);
                        }

                        var secretKey = Convert.FromBase64String(AppSetting.EncryptionKey.Key);
                        var encryptionIV = Convert.FromBase64String(AppSetting.EncryptionKey.IV);
              
                        byte[] chunkBytes;
                        // OpenOrCreate lets a resent chunk number overwrite its existing file from
                        // the start.
                        using (var writeFileStream = new FileStream(storageFilePath, FileMode.OpenOrCreate))
                        {
                            // Every chunk is encrypted separately with the same key and IV, so
                            // each chunk file can be decrypted on its own.
                            using (var rijndaelManaged = new RijndaelManaged { KeySize = keySize })
                            {
                                using (var encryptor = rijndaelManaged.CreateEncryptor(secretKey, encryptionIV))
                                {
                                    using (var cryptoStream = new CryptoStream(writeFileStream, encryptor, CryptoStreamMode.Write))
                                    {
                                        // A Base64 Chunk takes precedence over BytesData when both
                                        // are supplied.
                                        if (!string.IsNullOrEmpty(file.Chunk))
                                        {
                                            chunkBytes = Convert.FromBase64String(file.Chunk);
                                        }
                                        else
                                        {
                                            chunkBytes = file.BytesData;
                                        }
                                        // A caller-supplied ChunkLength writes and hashes only
                                        // that prefix of the buffer; otherwise the whole decoded
                                        // array is used.
                                        if (file.ChunkLength == null)
                                        {
                                            file.ChunkLength = chunkBytes.Length;
                                        }
                                        // Disposing the CryptoStream at the end of this block
                                        // writes the final padded block.
                                        cryptoStream.Write(chunkBytes, 0, file.ChunkLength.Value);
                                    }
                                }
                            }
                        }

                        // The SHA1 runs across calls: its running hash, total length and
                        // unprocessed tail bytes are restored from this cache entry, or start
                        // empty for the first chunk.
                        var preFileHashKey = string.Format("PreFileHash_{0}", file.FileGuid.Value);
                        var preFileHash = cacheHelper.Get<PreFileHash>(preFileHashKey);
                        if (preFileHash == null) {
                            preFileHash = new PreFileHash()
                            {
                                FileGuid = file.FileGuid,
                             };
                        }

                        var sha1 = new SHA1Helper(preFileHash.SHA1, preFileHash.TotalLength, preFileHash.CacheLength, preFileHash.CacheBase64);
                        // The helper was built with the previous total, so this increment only
                        // changes the value cached for the next chunk.
                        preFileHash.TotalLength += (ulong)file.ChunkLength;
                        sha1.Append(chunkBytes, 0, file.ChunkLength.Value);

                        // The hash covers plaintext bytes in call order, so chunks must arrive in
                        // sequence for the final SHA1 to match the file.
                        if (file.IsComplete == true)
                        {
                            file.SHA1 = sha1.Finish();
                            file.FileStatus = FileStatus.Complete;

                            // Looks the row up by FileGuid alone, without the company or deleted
                            // filters used elsewhere.
                            var fileData = DbContext.Files.Where(f => f.FileGuid == file.FileGuid).FirstOrDefault();

                            // FilePath records the chunk folder, not a single file; readers must
                            // join the chunk files inside it.
                            fileData.FilePath = fullPath.FullStoragePath;
                            fileData.SHA1 = file.SHA1;
                            fileData.FileStatus = file.FileStatus;
                            DbContext.SaveChanges();

                            // After removal, a further chunk with this FileGuid finds no cached
                            // path and is not written.
                            cacheHelper.Remove(key);
                            cacheHelper.Remove(preFileHashKey);

                            Logger.SaveLog(LogTypes.FileUploadFinished, "File upload finished, File Name: " + file.FileName + ", File Size: " + Helper.GetFileSize(fileData.FileSize), file.FileGuid, DTable.FileDatas, null, fileData.FileSize);
                        }
                        else
                        {
                            preFileHash.SHA1 = sha1.Hash;
                            preFileHash.CacheLength = sha1.Cached;
                            // An empty pending buffer is stored as null so the next call restores
                            // the helper with no cached bytes.
                            if (sha1.CacheBytes != null && sha1.CacheBytes.Length > 0)
                            {
                                preFileHash.CacheBase64 = Convert.ToBase64String(sha1.CacheBytes);
                            }
                            else { preFileHash.CacheBase64 = null; }

                            cacheHelper.Set(preFileHashKey, preFileHash);

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The failure is logged with the original message against the file's RefGuid and
                // RefType, while the caller only receives this generic text.
                var message = "An error occured while uploading the file.";
                Logger.SaveLog(LogTypes.FileUploadFailed, "File upload failed, File Name: " + file.FileName + ", File Size: " + Helper.GetFileSize(file.FileSize), new HTMLMessage(ex.Message), file.RefGuid, file.RefType);

                throw new Exception(message);
            }
            return file;
        }

        /// <summary>
        /// Soft delete: only IsDeleted is set and the stored chunks stay on disk; with no IsDeleted
        /// filter, deleting again logs another entry.
        /// </summary>
        public void DeleteFile(Guid fileGuid)
        {
            try
            {
                var file = DbContext.Files.Where(f => f.FileGuid == fileGuid && f.MasterCompanyId == MasterCompanyId).FirstOrDefault();
                if (file != null)
                {
                    file.IsDeleted = true;
                    DbContext.SaveChanges();

                    Logger.SaveLog(LogTypes.FileDeleted, "File deleted, File Name: " + file.FileName, fileGuid, DTable.FileDatas);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Without a companyGuid the current master company's logo is used; the file's text is
        /// returned as stored, or an empty string when the file does not exist.
        /// </summary>
        public string GetLogo(Guid? companyGuid = default)
        {
            string logoFile;
            if (companyGuid.HasValue)
            {
                logoFile = Path.Combine(LogoStoragePath, companyGuid.Value.ToString() + ".logo");
            }
            else
            {
                logoFile = Path.Combine(LogoStoragePath, MasterCompanyGuid.ToString() + ".logo");
            }

            if (File.Exists(logoFile))
            {
                return File.ReadAllText(logoFile);
            }
            else
            {
                return string.Empty;
            }
        }
    }

}
