/*
 * Collects cache types and clears them through the generic ICache.Clear. The clear happens at
 * once, or, while a block from Begin is open, when that block is disposed. Types requested during
 * an open block build up in a set, so each is cleared once per flush.
 */
using System;
using System.Collections.Generic;
using SyreTor.Caching;

namespace SyreTor.Commons
{
	public class CacheInvalidationStrategy
	{
		private readonly ICache _cache;
		private CacheInvalidationBlock _block;
		private readonly HashSet<Type> cacheTypesToInvalidate = new HashSet<Type>();

		class CacheInvalidationBlock : IDisposable
		{
			private readonly CacheInvalidationStrategy strategy;

			public CacheInvalidationBlock(CacheInvalidationStrategy strategy)
			{
				this.strategy = strategy;
			}

			public bool IsDisposed { get; private set; }

			public void Dispose()
			{
				IsDisposed = true;
				strategy.ClearCache();
			}
		}

		public CacheInvalidationStrategy(ICache cache)
		{
			_cache = cache;
		}

		/// <summary>
		/// A new block is allowed once the previous one is disposed; a second Begin while one is
		/// open throws.
		/// </summary>
		public IDisposable Begin()
		{
			if (_block != null && !_block.IsDisposed)
			{
				throw new InvalidOperationException("Only one CacheInvalitionBlock can be active at a time");
			}
			_block = new CacheInvalidationBlock(this);
			return _block;
		}

		public void InvalidateCachedTypes(IEnumerable<Type> types)
		{
			types.ForEach(t => cacheTypesToInvalidate.Add(t));

			if (_block == null || _block.IsDisposed)
			{
				ClearCache();
			}
		}

		private void ClearCache()
		{
			foreach (var type in cacheTypesToInvalidate)
			{
				// Reflection calls the generic Clear on ICache with each collected type as its
				// type argument.
				typeof(ICache).GetMethod("Clear").MakeGenericMethod(new[] { type }).Invoke(_cache, null);
			}

			cacheTypesToInvalidate.Clear();
		}
	}
}
