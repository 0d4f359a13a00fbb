/*
 * Describes a file's metadata for a master company: name, title, content type, size, path, hashes
 * and status, plus an optional reference to another record.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using LanneDor.MELTANIA.Common;

namespace LanneDor.MELTANIA.EntityModels
{
    public class FileDataEntity : BaseEntity
    {
        [Key]
        public long FileId { get; set; }

        [Column(TypeName = "varchar(200)")]
        public string ContentType { get; set; }

        public long? CreatedById { get; set; }

        public string FileDescription { get; set; }

        public Guid FileGuid { get; set; }

        [Required]
        [Column(TypeName = "varchar(500)")]
        public string FileName { get; set; }

        public string FilePath { get; set; }

        public long FileSize { get; set; }

        public FileStatus FileStatus { get; set; }

        [Required]
        [Column(TypeName = "varchar(500)")]
        public string FileTitle { get; set; }

        public long MasterCompanyId { get; set; }

        /// <summary>
        /// RefGuid has no foreign key or navigation, so the database does not check it against any
        /// table. RefType, a DTable value, is stored beside it. FileName and FileTitle are both
        /// required and capped at 500 characters.
        /// </summary>
        public Guid? RefGuid { get; set; }

        public DTable RefType { get; set; }

        public string SHA1 { get; set; }

        public string SHA256 { get; set; }

        public long? UpdatedById { get; set; }

        public CompanyEntity MasterCompany { get; set; }
    }
}
