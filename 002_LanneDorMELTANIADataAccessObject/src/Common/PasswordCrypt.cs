namespace LanneDor.MELTANIA.Common
{
    /// <summary>
    /// A salted password hash, both base64.
    /// </summary>
    public class PasswordCrypt
    {
        public string PasswordSalt { get; set; }

        public string PasswordHash { get; set; }
    }
}
