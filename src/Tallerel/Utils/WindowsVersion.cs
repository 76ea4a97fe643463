/*
 * Lists desktop releases and then server releases, each group ending in a Future member for newer
 * versions; Unknown is the zero default.
 */
namespace Tallerel.Utils
{
	public enum WindowsVersion
	{
		Unknown,

		//Desktop
		WindowsXP,
		WindowsVista,
		Windows7,
		Windows8,
		Windows8Dot1,
		Windows10,
		FutureDesktop,

		//Server
		WindowsServer2003,
		WindowsServer2008,
        WindowsServer2008R2,
		WindowsServer2012,
		WindowsServer2012R2,
        WindowsServer2016,
        FutureServer
	}
}
