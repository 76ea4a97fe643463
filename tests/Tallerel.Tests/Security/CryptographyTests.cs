/*
 * Checks the cryptography helpers against fixed expectations. These cover salted hashing for each
 * hash type, and a stored form that keeps the type and reads back. They also cover the reversible
 * Hash type, random password creation and a CRC-32 check value. The rest are a self-signed
 * certificate with its public-only export and the lengths Randomizer produces.
 */
using System;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Tallerel.Cryptography;
using Xunit;

namespace Tallerel.Tests.Security
{
    public class CryptographyTests
    {
        [Theory]
        [InlineData(PasswordType.MD5)]
        [InlineData(PasswordType.SHA1)]
        [InlineData(PasswordType.SHA256)]
        [InlineData(PasswordType.SHA384)]
        [InlineData(PasswordType.SHA512)]
        public void HashedPasswordsValidateTheRightTextOnly(PasswordType type)
        {
            var password = new Password("s3cret!", type);
            // The salt is expected to be 20 characters whatever the hash type.
            Assert.Equal(20, password.Salt.Length);
            Assert.NotEqual("s3cret!", password.EncryptedPassword);
            Assert.True(password.Validate("s3cret!"));
            Assert.False(password.Validate("s3cret?"));
            // A hashed password cannot be turned back into text; only the reversible type can be
            // retrieved.
            Assert.Throws<InvalidOperationException>(() => PasswordGenerator.RetrievePassword(password));
        }

        [Theory]
        [InlineData(PasswordType.MD5)]
        [InlineData(PasswordType.SHA512)]
        public void StoredPasswordReadsBackWithItsType(PasswordType type)
        {
            var password = new Password("s3cret!", type);
            // StoredPassword holds the type, salt and hash, so the single-argument constructor can
            // validate without the original text.
            var readBack = new Password(password.StoredPassword);
            Assert.Equal(type, readBack.Type);
            Assert.True(readBack.Validate("s3cret!"));
            Assert.False(readBack.Validate("other"));

            // A value stored as salt and hash alone is read as SHA512.
            Assert.Equal(type == PasswordType.SHA512, new Password(password.Salt + password.EncryptedPassword).Validate("s3cret!"));
        }

        [Fact]
        public void ReversiblePasswordRoundTrips()
        {
            // PasswordType.Hash is the reversible kind: EncryptedPassword decrypts to the original
            // text, and reading the stored form back restores OriginalPassword.
            var password = new Password("s3cret!", PasswordType.Hash);
            Assert.Equal("s3cret!", TallerelEncryption.Decrypt(password.EncryptedPassword));
            Assert.Equal("s3cret!", PasswordGenerator.RetrievePassword(password));
            Assert.Equal("s3cret!", new Password(password.StoredPassword).OriginalPassword);

            // The type-only constructor makes a random 10-character password and keeps it in
            // OriginalPassword, and that password still validates against its own hash.
            var random = new Password(PasswordType.SHA256);
            Assert.Equal(10, random.OriginalPassword.Length);
            Assert.True(random.Validate(random.OriginalPassword));
        }

        [Fact]
        public void Crc32()
        {
            // "123456789" is the standard CRC-32 check input, and the result is expected as eight
            // lowercase hex digits.
            Assert.Equal("cbf43926", Hash.ComputeCrc32Hash(Encoding.ASCII.GetBytes("123456789")));
            Assert.Throws<ArgumentNullException>(() => Hash.ComputeCrc32Hash(null));
        }

        [Fact]
        public void SelfSignedCertificate()
        {
            // The expiry is cut to midnight, and only NotAfter's date part is compared against it.
            var expiry = DateTime.Now.AddYears(1).Date;
            var certificate = CertGenerator.CreateSelfSignedCertificate("rooms.example", "pfx-pass", expiry, X509KeyStorageFlags.Exportable);
            Assert.True(certificate.HasPrivateKey);
            Assert.Equal("CN=rooms.example", certificate.Subject);
            // An issuer equal to the subject is what makes the certificate self-signed.
            Assert.Equal(certificate.Subject, certificate.Issuer);
            Assert.Equal(expiry, certificate.NotAfter.Date);

            // The public-only export drops the private key but keeps the thumbprint, because the
            // thumbprint is a hash of the certificate itself, not of the key.
            var publicOnly = new X509Certificate2(CertGenerator.GetPublicCertificateBytes(certificate, "pfx-pass"));
            Assert.False(publicOnly.HasPrivateKey);
            Assert.Equal(certificate.Thumbprint, publicOnly.Thumbprint);
        }

        [Fact]
        public void RandomizerKeepsTheLengths()
        {
            var randomizer = new Randomizer();
            var word = randomizer.RandomString(12);
            Assert.Equal(12, word.Length);
            // RandomString draws from lowercase ASCII letters only.
            Assert.True(word.All(c => c >= 'a' && c <= 'z'));
            var words = randomizer.RandomSentence(6, 2, 5).Split(' ');
            Assert.Equal(6, words.Length);
            // Six words with lengths from 2 to 4 mean the test treats the 5 as an exclusive upper
            // bound.
            Assert.All(words, x => Assert.InRange(x.Length, 2, 4));
        }
    }
}
