/*
 * An empty type marked serializable, carrying no data.
 */
using System;

namespace Tallerel.Interchange
{
	[Serializable]
	public class VersionInfo
	{
	}
}
