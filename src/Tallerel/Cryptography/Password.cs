/*
 * Holds one password as type, salt and digest, and converts it to and from a single stored string
 * of type name, salt and digest. Building from plain or random text hands the work to
 * PasswordGenerator. Parsing a stored string strips the type, takes a fixed-length salt and keeps
 * the rest as the digest. The reversible Hash type has no salt and is decrypted back to its
 * original text instead.
 */
using System;
using System.Linq;

namespace Tallerel.Cryptography
{
    public class Password
    {
        public Password()
        {

        }

        public Password(PasswordType type)
        {
            var password = PasswordGenerator.RandomPassword(type);
            Salt = password.Salt;
            OriginalPassword = password.OriginalPassword;
            EncryptedPassword = password.EncryptedPassword;
            Type = password.Type;
        }
        public Password(string password, PasswordType type)
        {
            var newpassword = PasswordGenerator.GeneratePassword(password, type);
            Salt = newpassword.Salt;
            OriginalPassword = newpassword.OriginalPassword;
            EncryptedPassword = newpassword.EncryptedPassword;
            Type = newpassword.Type;
        }
        public Password(string storedPassword)
        {
            // The type leads the stored value. A value that starts with its lower-case hex salt
            // was stored without one, and is SHA512.
            Type = char.IsUpper(storedPassword, 0) ? GetTypeFromPassword(storedPassword) : PasswordType.SHA512;
            storedPassword = RemoveType(storedPassword, Type);

            // Hash values can be decrypted, so OriginalPassword is restored; for the digest types
            // it stays null and only Validate can check a candidate.
            switch (Type)
            {
                case PasswordType.Hash:
                    EncryptedPassword = storedPassword;
                    OriginalPassword = PasswordGenerator.RetrievePassword(this);
                    break;
                default:
                    Salt = GetSaltFromPassword(storedPassword);
                    EncryptedPassword = RemoveSalt(storedPassword, Salt);
                    break;
            }
        }
        string RemoveSalt(string storedPassword, string salt)
        {
            return storedPassword.Replace(salt, "");
        }
        string GetSaltFromPassword(string storedPassword)
        {
            // Twenty characters matches the default salt length of PasswordGenerator.GetSalt; a
            // shorter value makes Substring throw ArgumentOutOfRangeException.
            return storedPassword.Substring(0, 20);
        }
        string RemoveType(string storedPassword, PasswordType type)
        {
            return storedPassword.Replace(type.ToString(), "");
        }
        /// <summary>
        /// Only the first six characters are searched, enough for the longest type name; "SHA256"
        /// followed by a salt matches SHA256. Shorter input throws from Substring, and an unknown
        /// prefix throws InvalidOperationException.
        /// </summary>
        PasswordType GetTypeFromPassword(string storedPassword)
        {
            var password = storedPassword.Substring(0, 6);
            if (password.Contains(PasswordType.SHA512.ToString()))
                return PasswordType.SHA512;
            if (password.Contains(PasswordType.MD5.ToString()))
                return PasswordType.MD5;
            if (password.Contains(PasswordType.SHA1.ToString()))
                return PasswordType.SHA1;
            if (password.Contains(PasswordType.SHA256.ToString()))
                return PasswordType.SHA256;
            if (password.Contains(PasswordType.SHA384.ToString()))
                return PasswordType.SHA384;
            if (password.Contains(PasswordType.Hash.ToString()))
                return PasswordType.Hash;

            throw new InvalidOperationException("Invalid password");
        }
        public string OriginalPassword { get; set; }

        public string EncryptedPassword { get; set; }

        public string Salt { get; set; }

        public PasswordType Type { get; set; }

        /// <summary>
        /// For a digest type this gives, for example, "SHA1" + 20-char salt + digest; Hash has a
        /// null Salt, so it is "Hash" + ciphertext, the form the parsing constructor reads back.
        /// </summary>
        public string StoredPassword => Type + Salt + EncryptedPassword;

        public bool Validate(string pass)
        {
            return PasswordGenerator.ValidatePassword(this, pass);
        }

    }
}
