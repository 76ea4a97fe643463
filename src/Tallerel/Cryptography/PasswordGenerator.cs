/*
 * Creates, checks and recovers Password values. The five digest types get a fresh random hex salt
 * and a salted SimpleHash digest. The Hash type is instead encrypted with TallerelEncryption, so
 * RetrievePassword can undo it. Validation rehashes a candidate with the stored salt and type and
 * compares the results.
 */
using System;
using System.Text;
using System.Security.Cryptography;

namespace Tallerel.Cryptography
{
    public static class PasswordGenerator
    {
        public static Password RandomPassword(PasswordType type) =>
            GeneratePassword(GetRandomPassword(), type);
        public static string RetrievePassword(Password password)
        {
            switch (password.Type)
            {
                case PasswordType.Hash:
                    return TallerelEncryption.Decrypt(password.EncryptedPassword);
                default:
                    throw new InvalidOperationException(password.Type + " cannot be retrieved");
            }
        }

        public static bool ValidatePassword(Password password, string unEncrypted)
        {
            // Only the digest strings are compared; the stored side's OriginalPassword is not
            // used.
            return GenerateEncryptedPassword(unEncrypted, password.Salt, password.Type).EncryptedPassword == password.EncryptedPassword;
        }

        public static Password GeneratePassword(string password, PasswordType type)
        {
            switch (type)
            {
                case PasswordType.MD5:
                case PasswordType.SHA1:
                case PasswordType.SHA384:
                case PasswordType.SHA256:
                case PasswordType.SHA512:
                    return GenerateEncryptedPassword(password, GetSalt(), type);
                case PasswordType.Hash:
                    return GenerateHashPassword(password);
                default:
                    throw new ArgumentException("PasswordType parameter missing");
            }
        }

        static Password GenerateEncryptedPassword(string password, string salt, PasswordType type)
        {
            var crypterPassword = SimpleHash.ComputeHash(password, type.ToString(), salt);

            return new Password
            {
                EncryptedPassword = crypterPassword,
                Salt = salt,
                Type = type,
                OriginalPassword = password
            };
        }

        static string GetSalt() => GetSalt(20);
        /// <summary>
        /// Each random byte yields two hex characters, so (len + 1) / 2 bytes cover len: len 5
        /// takes 3 bytes, gives 6 characters and is cut to 5, while len 20 takes exactly 10 bytes.
        /// </summary>
        static string GetSalt(int len)
        {
            var bytes = new byte[Math.Max(0, (len + 1) / 2)];
            using (var rng = new RNGCryptoServiceProvider())
            {
                rng.GetBytes(bytes);
            }
            return BitConverter.ToString(bytes).Replace("-", "").ToLowerInvariant().Substring(0, len);
        }
        /// <summary>
        /// Random passwords are 10 lowercase hex characters, that is 40 random bits.
        /// </summary>
        static string GetRandomPassword() => GetSalt(10);

        /// <summary>
        /// Salt stays null, which StoredPassword and the parsing constructor depend on for the Hash
        /// type.
        /// </summary>
        static Password GenerateHashPassword(string password)
        {
            return new Password
            {
                EncryptedPassword = TallerelEncryption.Encrypt(password),
                Type = PasswordType.Hash,
                OriginalPassword = password
            };
        }
    }
}
