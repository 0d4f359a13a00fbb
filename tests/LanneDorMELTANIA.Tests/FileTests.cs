/*
 * Exercises the file business object against a migrated tenant database and a temporary storage
 * folder. It covers chunked uploads, refusal of bad files, listing, lookup, deletion and the logo
 * read. Every call goes through a new FileBO from Files() while one distributed cache is shared.
 * Anything carried from one chunk to the next can therefore only survive in that cache or in the
 * databases. The constructor signs in an admin and sets the storage path, extension list and size
 * limit that uploads are checked against, and Dispose removes the tenant and the storage folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using LanneDor.MELTANIA.BusinessObjects;
using LanneDor.MELTANIA.Common;
using LanneDor.MELTANIA.ViewModels;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Caching.Distributed;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Options;

namespace LanneDor.MELTANIA.Tests
{
    public sealed class FileTests : IDisposable
    {
        private readonly Tenant t = new Tenant();
        private readonly IHttpContextAccessor user;
        private readonly IDistributedCache cache = new MemoryDistributedCache(Options.Create(new MemoryDistributedCacheOptions()));
        /// <summary>
        /// A fresh temporary folder per test instance, so stored chunk files of one test never meet
        /// another's.
        /// </summary>
        private readonly string storage = Directory.CreateTempSubdirectory("meltania-files").FullName;

        public FileTests()
        {
            t.AddUser("admin@acme.test");
            user = t.SignIn("admin@acme.test");
            t.AppSetting.StoragePath = storage;
            t.AppSetting.AllowedExtensions = ".pdf;.txt";
            // The oversize case sends 1001 bytes, one over this limit, while 10, 20, 30 and 300
            // byte uploads pass.
            t.AppSetting.MaxFileSize = 1000;
        }

        /// <summary>A new FileBO per call, as each request of the host gets one; the cache is shared.</summary>
        private FileBO Files() => new FileBO(t.Auth(), t.Main(user), t.AppSetting, user, cache);

        /// <summary>
        /// Bytes wrap modulo 256, so i = 0 gives 3, i = 36 gives 255 and i = 37 gives 262 - 256 =
        /// 6, a fixed pattern that can be compared after decryption.
        /// </summary>
        private static byte[] Content(int length) => Enumerable.Range(0, length).Select(i => (byte)(i * 7 + 3)).ToArray();

        /// <summary>Uploads content in chunks of the given sizes, the first as base64, the rest as bytes.</summary>
        private FileChunkData Upload(string name, byte[] content, params int[] sizes)
        {
            // One FileChunkData travels through the whole upload and is replaced by each response,
            // so values the first call fills in, such as FileGuid, reach the later chunks.
            var chunk = new FileChunkData { RefGuid = t.Master.MasterCompanyGuid, RefType = DTable.Companies, FileName = name, FileSize = content.Length };
            // The offset grows by each finished chunk's size: sizes 100, 37, 163 give offsets 0,
            // 100 and 137.
            for (int i = 0, offset = 0; i < sizes.Length; offset += sizes[i++])
            {
                var bytes = content.Skip(offset).Take(sizes[i]).ToArray();
                // Both payload fields are set on every pass, so the reused object never resends
                // the previous chunk's data in the field that is not used this time.
                chunk.Chunk = i == 0 ? Convert.ToBase64String(bytes) : null;
                chunk.BytesData = i == 0 ? null : bytes;
                chunk.ChunkNumber = i + 1;
                chunk.ChunkLength = null;
                // Only the last chunk is marked complete, which is when the row should reach
                // FileStatus.Complete.
                chunk.IsComplete = i == sizes.Length - 1;
                chunk = Files().UploadFile(chunk);
            }

            return chunk;
        }

        [Fact]
        public void UploadFile_StoresChunksEncryptedAndCompletesWithSha1OfWholeContent()
        {
            var content = Content(300);
            var result = Upload("Invoice 7.pdf", content, 100, 37, 163);

            using var main = t.Db.Main(t.MainName);
            var row = main.Files.Single();
            Assert.Equal(result.FileGuid, row.FileGuid);
            Assert.Equal(("Invoice 7", "application/pdf", 300L, FileStatus.Complete), (row.FileTitle, row.ContentType, row.FileSize, row.FileStatus));
            // The hash is over all 300 bytes across the three chunks, in lowercase hex.
            Assert.Equal(Convert.ToHexStringLower(SHA1.HashData(content)), row.SHA1);
            Assert.Equal(row.SHA1, result.SHA1);

            var folder = Path.GetDirectoryName(row.FilePath);
            // Files land under storage, company id, numeric table id and file id; the last segment
            // of FilePath is the name used for the chunk files.
            Assert.Equal(Path.Combine(storage, t.CompanyId.ToString(), ((int)DTable.Companies).ToString(), row.FileId.ToString()), folder);
            var id = Path.GetFileName(row.FilePath);
            using var aes = Aes.Create();
            aes.Key = Convert.FromBase64String(t.AppSetting.EncryptionKey.Key);
            aes.IV = Convert.FromBase64String(t.AppSetting.EncryptionKey.IV);
            // FilePath is read as a folder holding one part per chunk, named id-1, id-2 and id-3.
            var stored = Enumerable.Range(1, 3).Select(n => File.ReadAllBytes(Path.Combine(row.FilePath, id + "-" + n))).ToList();
            // The first part is not the first 100 plain bytes, so chunks are not written as sent.
            Assert.DoesNotContain(stored, s => s.SequenceEqual(content.Take(100)));
            // Each part decrypts on its own with the application key and IV in CBC mode, and the
            // parts joined in order give back the content.
            Assert.Equal(content, stored.SelectMany(s => aes.DecryptCbc(s, aes.IV)).ToArray());

            // Once the upload completes, the per-upload cache entries for this file are gone.
            Assert.Null(cache.GetString("Upload_" + row.FileGuid));
            Assert.Null(cache.GetString("PreFileHash_" + row.FileGuid));
            var logs = t.Auth().Logs.Where(l => l.RefGuid == row.FileGuid).Select(l => l.LogType).ToList();
            // Ordering by name makes the check independent of the order the log query returns.
            Assert.Equal(new[] { LogTypes.FileUploadFinished, LogTypes.FileUploadStarted }, logs.OrderBy(l => l.ToString()));
        }

        [Fact]
        public void UploadFile_RefusesDisallowedExtensionAndOversizeAndLogsFailure()
        {
            // Throws<Exception> needs exactly Exception; .exe is not in the allowed list.
            Assert.Throws<Exception>(() => Upload("tool.exe", Content(10), 10));
            Assert.Throws<Exception>(() => Upload("big.pdf", Content(1001), 1001));

            Assert.Empty(t.Db.Main(t.MainName).Files);
            var failed = t.Auth().Logs.Where(l => l.LogType == LogTypes.FileUploadFailed).ToList();
            Assert.Equal(2, failed.Count);
            // The failure log's JSON is stored encrypted with the application key.
            var json = new Encryption(t.AppSetting.EncryptionKey).Decrypt(failed.Single(l => l.LogMessage.Contains("tool.exe")).LogJson);
            Assert.Contains("not allowed", json);
            // An upper-case .PDF is accepted, so the extension check ignores case.
            Assert.Equal(FileStatus.Complete, Upload("Scan.PDF", Content(10), 10).FileStatus);
        }

        [Fact]
        public void GetFiles_GetFileById_DeleteFile()
        {
            var first = Upload("a.txt", Content(20), 20);
            var second = Upload("b.pdf", Content(30), 30);
            Assert.Equal(new[] { "a.txt", "b.pdf" }, Files().GetFiles(t.Master.MasterCompanyGuid, DTable.Companies).Select(f => f.FileName).OrderBy(n => n));
            Assert.Empty(Files().GetFiles(t.Master.MasterCompanyGuid, DTable.Banks));
            // A null reference guid lists the files of every record of that table.
            Assert.Equal(2, Files().GetFiles(null, DTable.Companies).Count);

            var file = Files().GetFileById(second.FileGuid.Value);
            Assert.Equal(("b.pdf", 30L, FileStatus.Complete), (file.FileName, file.FileSize, file.FileStatus));
            Assert.True(Directory.Exists(file.FilePath));

            // After deletion the file drops from the list, lookup by its guid gives null and a
            // FileDeleted log names it.
            Files().DeleteFile(first.FileGuid.Value);
            Assert.Equal(second.FileGuid, Files().GetFiles(t.Master.MasterCompanyGuid, DTable.Companies).Single().FileGuid);
            Assert.Null(Files().GetFileById(first.FileGuid.Value));
            Assert.Contains(t.Auth().Logs, l => l.LogType == LogTypes.FileDeleted && l.RefGuid == first.FileGuid);
        }

        [Fact]
        public void GetLogo_GivesLogoSuperAdminSavedOrEmpty()
        {
            // With no logo saved, GetLogo gives an empty string, and an unknown company guid does
            // the same.
            Assert.Equal(string.Empty, Files().GetLogo());
            new SuperAdminBO(t.Auth(), t.Main(user), t.AppSetting, user, t.Db.Tools).SaveLogo("data:image/png;base64,iVBORw0KGgo=", t.Master.MasterCompanyGuid);

            Assert.Equal("data:image/png;base64,iVBORw0KGgo=", Files().GetLogo());
            Assert.Equal("data:image/png;base64,iVBORw0KGgo=", Files().GetLogo(t.Master.MasterCompanyGuid));
            Assert.Equal(string.Empty, Files().GetLogo(Guid.NewGuid()));
        }

        public void Dispose()
        {
            t.Dispose();
            Directory.Delete(storage, true);
        }
    }
}
