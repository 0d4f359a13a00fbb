using Microsoft.Extensions.Caching.Distributed;
using Newtonsoft.Json;

namespace LanneDor.MELTANIA.BusinessObjects
{
    /// <summary>
    /// Typed access to the distributed cache; values are kept as JSON.
    /// </summary>
    public class CacheHelper
    {
        private readonly IDistributedCache cache;

        public CacheHelper(IDistributedCache cache)
        {
            this.cache = cache;
        }

        /// <summary>Gives null when the key is not in the cache.</summary>
        public T Get<T>(string key) where T : class
        {
            var json = cache.GetString(key);
            return json == null ? null : JsonConvert.DeserializeObject<T>(json);
        }

        public void Set(string key, object value)
        {
            cache.SetString(key, JsonConvert.SerializeObject(value));
        }

        public void Remove(string key)
        {
            cache.Remove(key);
        }
    }
}
