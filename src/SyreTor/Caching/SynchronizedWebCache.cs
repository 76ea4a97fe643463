/*
 * A SynchronizedCache over a WebCache built on the given ASP.NET cache.
 */
using System.Web.Caching;

namespace SyreTor.Caching
{
  public class SynchronizedWebCache : SynchronizedCache
  {
    public SynchronizedWebCache(Cache cache)
      : base(new WebCache(cache))
    {
    }
  }
}
