/*
 * Tests caching types from SyreTor: a SynchronizedWebCache over HttpRuntime.Cache with its typed
 * and untyped calls and events, an invalidation strategy that can defer work, time-stamped items,
 * a periodically updating cache, Refresh, and two session storages. HttpRuntime.Cache and
 * SystemTime.UtcNow are process-wide, so Dispose, which xUnit calls after each test, empties the
 * cache and restores the real clock. Timer-driven tests poll through Eventually instead of
 * sleeping a fixed time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Web;
using System.Web.SessionState;
using SyreTor;
using SyreTor.Caching;
using SyreTor.Commons;
using Xunit;

namespace Tallerel.Tests.Caching
{
    public class CacheTests : IDisposable
    {
        private class Room
        {
            public string Name;
        }

        private class Person
        {
            public string Name;
        }

        // Each WebCache lists only the types whose storage it made itself, and all of them share
        // HttpRuntime.Cache: so each test keeps to types of its own.
        private class Desk
        {
            public string Name;
        }

        /// <summary>
        /// Each test instance makes a new wrapper, but over the same shared HttpRuntime.Cache.
        /// </summary>
        private readonly SynchronizedWebCache _cache = new SynchronizedWebCache(HttpRuntime.Cache);

        public void Dispose()
        {
            _cache.ClearAll();
            SystemTime.UtcNow = () => DateTime.UtcNow;
        }

        private static string Describe(object item)
        {
            // Only Room and Person items raise events in the test that subscribes; any other item
            // would fail this cast.
            return item is Room room ? room.Name : ((Person)item).Name;
        }

        [Fact]
        public void WebCacheKeepsItemsPerType()
        {
            var events = new List<string>();
            _cache.ItemAdded += (s, e) => events.Add(e.EventType + " " + Describe(e.Item));
            _cache.ItemRemoved += (s, e) => events.Add(e.EventType + " " + Describe(e.Item));
            _cache.Invalidated += (s, e) => events.Add("Invalidated " + e.ItemType.Name);
            // A frozen clock lets the modification time stamp be compared exactly.
            var stamp = new DateTime(2024, 3, 5, 10, 0, 0, DateTimeKind.Utc);
            SystemTime.UtcNow = () => stamp;

            _cache.Store(new CacheItem<Room>(1, new Room { Name = "Oak" }));
            _cache.Store(new CacheItem<Room>(2, new Room { Name = "Elm" }));
            _cache.Store(new CacheItem<Person>("ann", new Person { Name = "Ann" }));

            Assert.Equal("Elm", _cache.Get<Room>(2).Name);
            // A missing key gives null rather than an exception.
            Assert.Null(_cache.Get<Room>(3));
            Assert.Equal(new[] { "Elm", "Oak" }, _cache.Items<Room>().Select(x => x.Name).OrderBy(x => x));
            Assert.Equal(2, _cache.Count<Room>());
            // Counts over all types: two rooms and one person give 3.
            Assert.Equal(3, _cache.TotalCount());
            Assert.Equal(3, _cache.AllItems().Cast<object>().Count());
            Assert.Equal(stamp, _cache.GetModificationTimeStamp<Room>());
            // A type never stored has no time stamp.
            Assert.Null(_cache.GetModificationTimeStamp<string>());

            Assert.True(_cache.Remove<Room>(1));
            // Removing a key already gone answers false.
            Assert.False(_cache.Remove<Room>(1));
            _cache.Clear<Person>();
            // Oak was removed and Ann cleared, leaving only Elm.
            Assert.Equal(1, _cache.TotalCount());
            _cache.ClearAll();
            Assert.Equal(0, _cache.TotalCount());

            // Clear<Person> is reported as one invalidation, not as a removal per item.
            Assert.Equal(new[] { "Added Oak", "Added Elm", "Added Ann", "Removed Oak", "Invalidated Person" }, events.Take(5));
            // ClearAll raises an invalidation for Person, Room and String, a type never stored
            // here, compared sorted so their order does not matter.
            Assert.Equal(new[] { "Invalidated Person", "Invalidated Room", "Invalidated String" }, events.Skip(5).OrderBy(x => x));
        }

        [Fact]
        public void UntypedExtensionsReachTheSameItems()
        {
            _cache.Store("oak", new Desk { Name = "Oak" });
            Assert.Equal("Oak", _cache.Get<Desk>("oak").Name);
            Assert.Equal("Oak", ((Desk)_cache.Items(typeof(Desk)).Single()).Name);
            Assert.True(_cache.Remove(typeof(Desk), "oak"));
            Assert.Empty(_cache.Items(typeof(Desk)));
            // A null key is rejected.
            Assert.Throws<ArgumentNullException>(() => _cache.Store(null, new Desk()));
        }

        [Fact]
        public void InvalidationIsHeldWhileABlockIsOpen()
        {
            var strategy = new CacheInvalidationStrategy(_cache);
            _cache.Store(new CacheItem<Desk>(1, new Desk()));
            // With no block open, invalidation empties the type at once.
            strategy.InvalidateCachedTypes(new[] { typeof(Desk) });
            Assert.Equal(0, _cache.Count<Desk>());

            _cache.Store(new CacheItem<Desk>(1, new Desk()));
            using (strategy.Begin())
            {
                // Only one block may be open at a time.
                Assert.Throws<InvalidOperationException>(() => strategy.Begin());
                strategy.InvalidateCachedTypes(new[] { typeof(Desk) });
                // Inside the block the invalidation is held, so the item stays.
                Assert.Equal(1, _cache.Count<Desk>());
            }
            // Closing the block runs the held invalidation.
            Assert.Equal(0, _cache.Count<Desk>());
            // Once closed, a new block can be opened.
            strategy.Begin().Dispose();
        }

        [Fact]
        public void TimeStampedItemAges()
        {
            var now = new DateTime(2024, 3, 5, 10, 0, 0, DateTimeKind.Utc);
            SystemTime.UtcNow = () => now;
            var item = new TimeStampedCacheItem<string>("value");
            // The item was stamped at 10:00; at 10:05 it is exactly five minutes old.
            now = now.AddMinutes(5);
            Assert.True(item.IsOlderThan(TimeSpan.FromMinutes(4)));
            // Exactly five minutes is not older than five minutes; a negative age is rejected.
            Assert.False(item.IsOlderThan(TimeSpan.FromMinutes(5)));
            Assert.Throws<ArgumentOutOfRangeException>(() => item.IsOlderThan(TimeSpan.FromMinutes(-1)));
        }

        private class Counters : PeriodicUpdatingCache<string, string>
        {
            public Counters() : base(TimeSpan.FromMilliseconds(50)) { }

            public int Updates;

            protected override string CreateInitialValue(string key)
            {
                // The key "none" gives a null initial value, which Get refuses with
                // InvalidOperationException.
                return key == "none" ? null : key + "-initial";
            }

            protected override string Update(string oldValue)
            {
                // Keeps the text before the first '-' and adds the update count, so "a-initial"
                // becomes "a-update1", then "a-update2"; the count is raised atomically since
                // updates may run off the test thread.
                return oldValue.Split('-')[0] + "-update" + Interlocked.Increment(ref Updates);
            }
        }

        private static bool Eventually(Func<bool> condition)
        {
            // Polls up to 100 times, 20 ms apart (about 2 s), then answers with one last check.
            for (var i = 0; i < 100 && !condition(); i++)
            {
                Thread.Sleep(20);
            }
            return condition();
        }

        [Fact]
        public void PeriodicUpdatingCacheReplacesValuesByUpdate()
        {
            using (var cache = new Counters())
            {
                // The first refresh runs about 1 ms after the item is made, so even the first read
                // may already see an update of the initial value.
                Assert.StartsWith("a-", cache.Get("a"));
                // Waits until at least two updates ran before checking the value.
                Assert.True(Eventually(() => cache.Updates >= 2));
                Assert.StartsWith("a-update", cache.Get("a"));
                Assert.True(cache.Remove("a"));
                Assert.False(cache.Remove("a"));
                Assert.Throws<InvalidOperationException>(() => cache.Get("none"));
            }
        }

        [Fact]
        public void RefreshRebuildsOnTheNextReadAfterEachInterval()
        {
            var built = 0;
            // The factory counts its own runs; the interval is 50 ms.
            using (var refresh = new Refresh<int>(() => Interlocked.Increment(ref built), TimeSpan.FromMilliseconds(50)))
            {
                Thread.Sleep(200);
                // A value never read is kept, so the factory has not run yet.
                Assert.Equal(0, built);
                // The first read builds the value; a read right after keeps it.
                Assert.Equal(1, refresh.Value);
                Assert.Equal(1, refresh.Value);
                // After the interval passes, a later read rebuilds it to 2.
                Assert.True(Eventually(() => refresh.Value == 2));
            }

            var calls = 0;
            // The first call throws and the second returns 2; the hour-long interval rules out a
            // timed rebuild.
            using (var flaky = new Refresh<int>(() => ++calls == 1 ? throw new InvalidOperationException() : calls, TimeSpan.FromHours(1)))
            {
                Assert.Throws<InvalidOperationException>(() => flaky.Value);
                // A failed build is not kept, so the next read calls the factory again.
                Assert.Equal(2, flaky.Value);
            }
        }

        [Fact]
        public void SessionStorages()
        {
            var memory = new SessionStorage();
            memory.Store("key", 42, 20);
            Assert.Equal(42, memory.Get<int>("key"));
            memory.Remove("key");
            // After removal, Get gives the type's default, 0 for int.
            Assert.Equal(0, memory.Get<int>("key"));

            // A hand-built request, response and in-process session become HttpContext.Current for
            // the storage to reach through HttpContextProvider.
            var context = new HttpContext(new HttpRequest("", "http://localhost/", ""), new HttpResponse(new StringWriter()));
            SessionStateUtility.AddHttpSessionStateToContext(context, new HttpSessionStateContainer("id", new SessionStateItemCollection(),
                new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
            HttpContext.Current = context;
            try
            {
                var session = new HttpContextSessionStorage(new HttpContextProvider());
                session.Store("key", "value", 5);
                Assert.Equal("value", session.Get<string>("key"));
                // Store's third argument becomes the session's timeout, replacing the 20 the
                // container was made with.
                Assert.Equal(5, context.Session.Timeout);
                session.Remove("key");
                Assert.Null(session.Get<string>("key"));
            }
            finally
            {
                // Cleared so no later test sees this context.
                HttpContext.Current = null;
            }
        }
    }
}
