/*
 * Declares file operations on FileData and FileChunkData models. Files are looked up either by
 * reference Guid and type or by their own Guid.
 */
using System;
using System.Collections.Generic;
using LanneDor.MELTANIA.ViewModels;
using Common = LanneDor.MELTANIA.Common;

namespace LanneDor.MELTANIA.BusinessObjects.Interfaces
{
    /// <summary>
    /// Interface for file related business logics
    /// </summary>
    public interface IFile
    {
        List<FileData> GetFiles(Guid? refGuid, Common.DTable refType);
        FileData GetFileById(Guid fileGuid);
        FileChunkData UploadFile(FileChunkData file);
        void DeleteFile(Guid fileGuid);
        /// <summary>
        /// companyGuid is optional.
        /// </summary>
        string GetLogo(Guid? companyGuid = null);
    }
}
