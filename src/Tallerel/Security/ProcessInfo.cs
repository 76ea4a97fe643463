/*
 * Reports whether the current Windows identity is in the Administrators role, checked afresh on
 * each read.
 */
using System.Security.Principal;
using Tallerel;

namespace Tallerel.Security
{
	public static class ProcessInfo
	{
		public static bool IsElevated
		{
			get { return new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator); }
		}
	}
}
