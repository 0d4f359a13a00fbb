namespace LanneDor.MELTANIA.Common
{
    /// <summary>
    /// Application settings, bound by the host from its configuration.
    /// </summary>
    public class AppSetting
    {
        /// <summary>
        /// Connection string with a {0} placeholder for the database part, e.g.
        /// "Host=localhost;Username=u;Password=p;{0}".
        /// </summary>
        public string DBConnectionString { get; set; }

        public string DefaultDatabase { get; set; }

        /// <summary>
        /// Folder holding CSVMasterData, Templates and uploaded files.
        /// </summary>
        public string StoragePath { get; set; }

        public EncryptionKey EncryptionKey { get; set; }

        public string AppName { get; set; }

        /// <summary>
        /// Base address of the web front end, used in the links that mails carry.
        /// </summary>
        public string WebUrl { get; set; }

        public JWTSetting JWTSetting { get; set; }

        public SmtpSetting SmtpSetting { get; set; }

        /// <summary>
        /// Extensions, with the dot, that uploads may have, separated by ',' or ';'; empty allows all.
        /// </summary>
        public string AllowedExtensions { get; set; }

        /// <summary>
        /// Largest upload in bytes; null means no limit.
        /// </summary>
        public long? MaxFileSize { get; set; }
    }

    /// <summary>
    /// Signing key (at least 32 characters) and issuer, also used as audience, of sign-in tokens.
    /// </summary>
    public class JWTSetting
    {
        public string Key { get; set; }

        public string Issuer { get; set; }
    }

    /// <summary>
    /// Mail delivery: an SMTP server, or with PickupDirectory set, .eml files written there.
    /// </summary>
    public class SmtpSetting
    {
        public string Host { get; set; }

        public int Port { get; set; } = 25;

        public bool EnableSsl { get; set; }

        public string UserName { get; set; }

        public string Password { get; set; }

        public string FromEmail { get; set; }

        public string FromName { get; set; }

        public string PickupDirectory { get; set; }
    }
}
