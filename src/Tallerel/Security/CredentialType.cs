/*
 * Values follow the Windows credential type constants, with MaximumEx equal to 1007.
 */
namespace Tallerel.Security
{
	public enum CredentialType
	{
		Generic = 1,
		DomainPassword = 2,
		DomainCertificate = 3,
		DomainVisiblePassword = 4,
		GenericCertificate = 5,
		DomainExtended = 6,
		Maximum = 7,
		MaximumEx = Maximum + 1000,
	}
}
