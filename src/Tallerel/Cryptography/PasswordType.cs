/*
 * Names password hashing kinds: Hash, MD5 and the SHA family from SHA1 to SHA512.
 */
namespace Tallerel.Cryptography
{
    public enum PasswordType
    {
        Hash,
        MD5,
        SHA1,
        SHA256,
        SHA384,
        SHA512
    }
}
