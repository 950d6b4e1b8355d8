/*
 * Holds a long as two parts whose sum is the value, so the number is never stored as a single
 * field; each assignment draws a new random split.
 */
using Branovia.BitcoinDealer.Library.Utils;

namespace Branovia.BitcoinDealer.Library.Data
{
    public class ObusfactedLong
    {
        private long _value1, _value2;

        public ObusfactedLong()
            : this(0)
        {
        }

        public ObusfactedLong(long value)
        {
            Value = value;
        }

        public long Value
        {
            get { return _value1 + _value2; }
            set
            {
                // For 100, _value1 is drawn by MathA.Random over 0 to 90, and _value2 takes the
                // rest.
                _value1 = value >= 0 ? MathA.Random(0, MathA.Ceil(value * 0.9)) : MathA.Random(MathA.Ceil(value * 0.9), 0);
                _value2 = value - _value1;
            }
        }
    }
}
