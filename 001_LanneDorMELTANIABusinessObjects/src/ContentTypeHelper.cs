/*
 * Looks up a MIME content type from a file name's extension, using the ASP.NET Core extension
 * table.
 */
using Microsoft.AspNetCore.StaticFiles;

namespace LanneDor.MELTANIA.BusinessObjects
{
    public static class ContentTypeHelper
    {
        /// <summary>
        /// One provider is built once and shared by every call.
        /// </summary>
        private static readonly FileExtensionContentTypeProvider provider = new FileExtensionContentTypeProvider();

        /// <summary>The content type for the file name's extension, or application/octet-stream.</summary>
        public static string GetContentType(string fileName)
        {
            return provider.TryGetContentType(fileName, out string contentType) ? contentType : "application/octet-stream";
        }
    }
}
