/*
 * Keeps the game's saved state in a SQLite database file in the data folder: named long values as HashedLong
 * rows, plus the row types a subclass adds through GetDatabaseTypes. The database is opened, its tables made and
 * Load called in Awake, so every other script can read data from its Start on. A long value whose hash does not
 * match is reset. GetData and ApplyData turn the whole state into JSON arrays keyed by the row type's full name
 * and back (cloud saving).
 */
using System;
using System.Collections.Generic;
using System.Linq;
using net.branovia.miner.Helpers;
using Newtonsoft.Json;
using SimpleSQL;
using UnityEngine;

namespace Branovia.BitcoinDealer.Library.Data
{
    public class DataHelper : MonoBehaviour
    {
        private const string DatabaseFileName = "data.db";

        private readonly Dictionary<string, HashedLong> _longs = new Dictionary<string, HashedLong>();

        protected Database Data { get; private set; }

        protected virtual void Awake()
        {
            Data = new Database(DatabaseFileName);
            foreach (var type in GetDatabaseTypes())
            {
                Data.CreateTable(type);
            }

            Load();
        }

        protected virtual void OnDestroy()
        {
            if (Data != null)
            {
                Data.Dispose();
            }
        }

        protected virtual List<Type> GetDatabaseTypes()
        {
            return new List<Type> { typeof(HashedLong) };
        }

        protected virtual void Load()
        {
            _longs.Clear();
            foreach (var hashedLong in Data.GetData<HashedLong>())
            {
                _longs[hashedLong.PrefName] = hashedLong;
            }
        }

        /// <summary>
        /// Deletes every stored row.
        /// </summary>
        public virtual void Clear()
        {
            _longs.Clear();
            foreach (var type in GetDatabaseTypes())
            {
                Data.DeleteAll(type);
            }
        }

        public virtual Dictionary<string, string> GetData()
        {
            return GetDatabaseTypes().ToDictionary(type => type.FullName,
                type => JsonConvert.SerializeObject(Data.GetData(type).ToArray()));
        }

        /// <summary>
        /// Replaces the whole state with data written by GetData, then loads it again.
        /// </summary>
        public virtual void ApplyData(Dictionary<string, string> data)
        {
            Clear();
            foreach (var type in GetDatabaseTypes())
            {
                string json;
                if (data.TryGetValue(type.FullName, out json))
                {
                    foreach (var row in (Array)JsonConvert.DeserializeObject(json, type.MakeArrayType()))
                    {
                        Data.Save(row);
                    }
                }
            }

            Load();
        }

        protected IEnumerable<T> ReadData<T>(Dictionary<string, string> data)
        {
            string json;
            return data.TryGetValue(typeof(T).FullName, out json)
                ? JsonConvert.DeserializeObject<List<T>>(json)
                : new List<T>();
        }

        /// <summary>
        /// The stored value, 0 when the key is missing or its value was tampered with.
        /// </summary>
        public long GetLong(string key)
        {
            HashedLong hashedLong;
            if (!_longs.TryGetValue(key, out hashedLong))
            {
                return 0;
            }

            if (!hashedLong.IsDefault() && !HashHelper.GetHash(hashedLong.GetStringForHash()).Equals(hashedLong.Hash))
            {
                Debug.LogWarning("[DataHelper] Value corrupted : key=" + key);
                hashedLong.Reset();
                Data.Save(hashedLong);
            }

            return hashedLong.Value;
        }

        public void SetLong(string key, long value)
        {
            var hashedLong = new HashedLong(key, value, string.Empty);
            hashedLong.Hash = HashHelper.GetHash(hashedLong.GetStringForHash());
            _longs[key] = hashedLong;
            Data.Save(hashedLong);
        }

        /// <summary>
        /// Adds delta to the stored value and returns the new value.
        /// </summary>
        public long AppendLong(string key, long delta)
        {
            var value = GetLong(key) + delta;
            SetLong(key, value);
            return value;
        }
    }
}
