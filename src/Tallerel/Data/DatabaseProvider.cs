/*
 * Selects between SQLite and SQL Server.
 */
namespace Tallerel.Data
{
	public enum DatabaseProvider
	{
		Sqlite,
		SqlServer
	}
}
