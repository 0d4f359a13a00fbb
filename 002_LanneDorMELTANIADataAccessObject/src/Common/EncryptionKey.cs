namespace LanneDor.MELTANIA.Common
{
    /// <summary>
    /// AES key and IV, both base64.
    /// </summary>
    public class EncryptionKey
    {
        public string Key { get; set; }

        public string IV { get; set; }
    }
}
