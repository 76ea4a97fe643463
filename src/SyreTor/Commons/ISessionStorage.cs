/*
 * Stores values by string key with a time to live, and reads or removes them.
 */
namespace SyreTor.Commons
{
    public interface ISessionStorage
    {
        void Store<T>(string key, T value, int timeToLive);

        T Get<T>(string key);

        void Remove(string key);
    }
}
