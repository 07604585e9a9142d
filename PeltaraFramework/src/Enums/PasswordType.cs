namespace Peltara.Framework.Enums
{
    /// <summary>
    /// Byte-backed, so values must stay within 0..255. default(PasswordType) is Undefined.
    /// </summary>
    public enum PasswordType : byte
    {
        /// <summary>
        /// Must currently not be used, but exists as a padding
        /// because the 0 index is reserved to unretrieved column values according to SqlDataReader documentation.
        /// </summary>
        Undefined = 0,

        /// <summary>
        /// Uses only SHA1 without salting.
        /// </summary>
        Sha1WithoutSalt = 1,

        /// <summary>
        /// Uses the newest password hashing algorithm.
        /// </summary>
        Pbkdf2 = 2,

        /// <summary>
        /// Login against external directory service, active directory or LDAP.
        /// </summary>
        External = 3
    }
}
