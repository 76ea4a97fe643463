/*
 * Gives the list stored for a type, all lists at once, and the next id for a type.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Tallerel.Persistence
{
	public interface ICollectionContext
	{
		IEnumerable<IList> GetAllCollections();
		IList GetCollection(Type type);
		int GetNextId(Type type);
	}
}
