/*
 * Describes a named stored value paired with a hash string, stored as a SimpleSQL row keyed by its
 * name. HashedLong and HashedString fix the value type and what counts as the default.
 * GetStringForHash gives the text a hash is built from, and Reset returns an entry to its default
 * with an empty hash.
 */
using SimpleSQL;

namespace Branovia.BitcoinDealer.Library.Data
{
    public abstract class HashedData<T>
    {
        protected HashedData()
        {
        }

        protected HashedData(string prefName, T value, string hash)
        {
            PrefName = prefName;
            Value = value;
            Hash = hash;
        }

        public HashedData(string name)
        {
            PrefName = name;
        }

        [PrimaryKey] public string PrefName { get; set; }
        public T Value { get; set; }
        public string Hash { get; set; }

        public string GetStringForHash()
        {
            // Joins the name and the value as text; for example, PrefName "coins" with Value 250
            // gives "coins250".
            return string.Empty + PrefName + Value;
        }

        public void Reset()
        {
            Value = GetDefault();
            Hash = string.Empty;
        }

        public abstract bool IsDefault();
        protected abstract T GetDefault();
    }

    public class HashedLong : HashedData<long>
    {
        public HashedLong(string name, long value, string hash) : base(name, value, hash)
        {
        }

        public HashedLong(string name)
            : this(name, 0, string.Empty)
        {
        }

        /// <summary>
        /// The parameterless constructors let SimpleSQL create an instance when it reads a row.
        /// </summary>
        public HashedLong()
        {
        }

        public override bool IsDefault()
        {
            return Value == 0;
        }

        protected override long GetDefault()
        {
            return 0;
        }
    }

    public class HashedString : HashedData<string>
    {
        public HashedString(string name, string value, string hash) : base(name, value, hash)
        {
        }

        public HashedString(string name)
            : this(name, string.Empty, string.Empty)
        {
        }

        public HashedString()
        {
        }

        public override bool IsDefault()
        {
            // A null Value does not count as default here, because only an empty string equals
            // string.Empty.
            return string.Empty.Equals(Value);
        }

        protected override string GetDefault()
        {
            return string.Empty;
        }
    }
}
