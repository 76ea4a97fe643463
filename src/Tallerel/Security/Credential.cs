/*
 * Immutable holder for an application name, a user name, a password and the credential type, all
 * set once through the constructor and read back through getters.
 */
namespace Tallerel.Security
{
    public class Credential
    {
        private readonly string _applicationName;
        private readonly string _userName;
        private readonly string _password;
        private readonly CredentialType _credentialType;

        public CredentialType CredentialType
        {
            get { return _credentialType; }
        }

        public string ApplicationName
        {
            get { return _applicationName; }
        }

        public string UserName
        {
            get { return _userName; }
        }

        public string Password
        {
            get { return _password; }
        }

        public Credential(CredentialType credentialType, string applicationName, string userName, string password)
        {
            _applicationName = applicationName;
            _userName = userName;
            _password = password;
            _credentialType = credentialType;
        }

        public override string ToString()
        {
            // Shows "****" when a password is set and nothing when it is null or empty, so the
            // text never contains the password itself; the user name is shown in full.
            return string.Format("CredentialType: {0}, ApplicationName: {1}, UserName: {2}, Password: {3}", CredentialType, ApplicationName, UserName, string.IsNullOrEmpty(Password) ? string.Empty : "****");
        }
    }
}
