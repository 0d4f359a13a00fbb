using System.IO;

namespace LanneDor.MELTANIA.BusinessObjects
{
    /// <summary>
    /// Mail texts, read from the .html files under StoragePath/Templates; each is a
    /// string.Format pattern.
    /// </summary>
    public class Template
    {
        private readonly string templatePath;

        public Template(string storagePath)
        {
            templatePath = Path.Combine(storagePath, "Templates");
        }

        /// <summary>{0} full name, {1} user name, {2} activation link, {3} signature.</summary>
        public string Registration => Read(nameof(Registration));

        /// <summary>{0} first name, {1} email address, {2} signature.</summary>
        public string RegistrationExists => Read(nameof(RegistrationExists));

        /// <summary>{0} user name, {1} signature.</summary>
        public string AccountLockout => Read(nameof(AccountLockout));

        /// <summary>{0} reset link, {1} signature.</summary>
        public string PasswordReset => Read(nameof(PasswordReset));

        /// <summary>{0} full name, {1} email address, {2} create-password link, {3} signature.</summary>
        public string RegistrationInternal => Read(nameof(RegistrationInternal));

        /// <summary>{0} full name, {1} email address, {2} signature.</summary>
        public string RegistrationApproved => Read(nameof(RegistrationApproved));

        public string Signature => Read(nameof(Signature));

        private string Read(string name)
        {
            return File.ReadAllText(Path.Combine(templatePath, name + ".html"));
        }
    }
}
