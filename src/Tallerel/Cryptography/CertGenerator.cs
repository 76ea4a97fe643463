/*
 * Builds a self-signed RSA certificate with Mono.Security, packs it with its private key into a
 * password-protected PKCS#12 blob and loads that into an X509Certificate2. The nested PfxGenerator
 * tags the certificate and the key bag with the same attribute table. It uses that table again to
 * pull the certificate alone back out of an exported PFX.
 */
using System;
using System.Collections;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Mono.Security;
using Mono.Security.X509;

namespace Tallerel.Cryptography {
    public static class CertGenerator 
    {
        private static class PfxGenerator
        {
            public static byte[] GeneratePfx(string certificateName, string password, DateTime expiry, int keySize = 2048)
            {
                //  Generate a random serial number
                var serialNumber = GenerateSerialNumber();
                // Issuer and subject are the same name, which makes the certificate self-signed;
                // the RSA key below is both its public key and its signer.
                var subjectName = string.Format("CN={0}", certificateName);

                // Starting validity a day back in local time keeps the certificate valid on hosts
                // whose clock lags a little.
                var notBefore = DateTime.Now.AddDays(-1);
                var notAfter = expiry;

                //  New RSA key
                var rsa = new RSACryptoServiceProvider(keySize);


                const string signatureAlgorithm = "SHA256";

                //  Build the certificate
                var builder = new X509CertificateBuilder(3)
                {
                    SerialNumber = serialNumber,
                    IssuerName = subjectName,
                    NotBefore = notBefore,
                    NotAfter = notAfter,
                    SubjectName = subjectName,
                    SubjectPublicKey = rsa,
                    Hash = signatureAlgorithm,
                };
                var rawcert = builder.Sign(rsa);

                //  Create the PFX
                var pfx = new PKCS12()
                {
                    Password = password,
                };
                // The same attribute table goes on both bags, so the certificate and its key can
                // be matched by this local key ID.
                var attr = GetAttributes();
                pfx.AddCertificate(new Mono.Security.X509.X509Certificate(rawcert), attr);
                pfx.AddPkcs8ShroudedKeyBag(rsa, attr);

                return pfx.GetBytes();
            }

            private static Hashtable GetAttributes()
            {
                var attr = new Hashtable(1);
                var list = new ArrayList();
                list.Add(new byte[] { 0x01, 0x00, 0x00, 0x00 });
                attr.Add("1.2.840.113549.1.9.21", list);
                return attr;
            }

            /// <summary>
            /// A GUID gives 16 random bytes; a first byte of 0xC3, for example, becomes 0x43.
            /// </summary>
            private static byte[] GenerateSerialNumber()
            {
                var serialNumber = Guid.NewGuid().ToByteArray();
                //  Clear the top bit so the serial number is read as a positive integer
                if ((serialNumber[0] & 0x80) == 0x80)
                    serialNumber[0] -= 0x80;

                return serialNumber;
            }

            /// <summary>
            /// Opens an exported PFX with its password and returns the DER bytes of the certificate
            /// whose local key ID matches the one GeneratePfx sets, without the private key.
            /// </summary>
            public static byte[] GetCertificateForBytes(byte[] pfx, string password)
            {
                var p12 = new PKCS12(pfx, password);
                return p12.GetCertificate(GetAttributes()).RawData;
            }
        }

        /// <summary>
        /// The default flags keep the key exportable, which GetPublicCertificateBytes relies on
        /// when it exports to PFX.
        /// </summary>
        public static X509Certificate2 CreateSelfSignedCertificate(string name, string password, DateTime expiry, X509KeyStorageFlags flags = X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.Exportable)
        {
            //  Generate the pfx in memory
            var pfx = PfxGenerator.GeneratePfx(name, password, expiry, 2048);

            //  And load it in to a System.Security.Cryptography.X509Certificates.X509Certificate2
            return new X509Certificate2(pfx, password, flags);
        }

        public static byte[] GetPublicCertificateBytes(X509Certificate2 certificate, string password)
        {
            return PfxGenerator.GetCertificateForBytes(certificate.Export(X509ContentType.Pfx, password), password);
        }
        
    }
}
