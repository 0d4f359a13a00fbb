using System;
using LanneDor.MELTANIA.Common;

namespace LanneDor.MELTANIA.ViewModels
{
    /// <summary>
    /// A stored file.
    /// </summary>
    public class FileData
    {
        public Guid? FileGuid { get; set; }

        public string FileName { get; set; }

        public string FileTitle { get; set; }

        public string ContentType { get; set; }

        public string FilePath { get; set; }

        public long FileSize { get; set; }

        public FileStatus FileStatus { get; set; }

        public string SHA1 { get; set; }

        public string SHA256 { get; set; }

        public DateTime CreatedTimestamp { get; set; }

        public DateTime? UpdatedTimestamp { get; set; }
    }

    /// <summary>
    /// One chunk of a file upload. The first chunk has no FileGuid; the upload sets it.
    /// </summary>
    public class FileChunkData
    {
        public Guid? FileGuid { get; set; }

        public Guid? RefGuid { get; set; }

        public DTable RefType { get; set; }

        public string FileName { get; set; }

        public long FileSize { get; set; }

        /// <summary>
        /// The chunk as base64; BytesData is used when it is empty.
        /// </summary>
        public string Chunk { get; set; }

        public byte[] BytesData { get; set; }

        public int ChunkNumber { get; set; }

        public int? ChunkLength { get; set; }

        public bool? IsComplete { get; set; }

        public string SHA1 { get; set; }

        public FileStatus FileStatus { get; set; }
    }

    /// <summary>
    /// Where the chunks of an upload are stored; cached between chunks.
    /// </summary>
    public class FullPath
    {
        public string ChunkIdentifier { get; set; }

        public string FullStoragePath { get; set; }
    }

    /// <summary>
    /// The running SHA-1 state of an upload; cached between chunks.
    /// </summary>
    public class PreFileHash
    {
        public Guid? FileGuid { get; set; }

        public string SHA1 { get; set; }

        public ulong TotalLength { get; set; }

        public int CacheLength { get; set; }

        public string CacheBase64 { get; set; }
    }

    /// <summary>
    /// A message logged as the model of a log entry.
    /// </summary>
    public class HTMLMessage
    {
        public HTMLMessage(string message)
        {
            Message = message;
        }

        public string Message { get; set; }
    }
}
