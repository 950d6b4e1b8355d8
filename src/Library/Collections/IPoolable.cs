/*
 * Contract for pooled objects: Reset returns an instance to a reusable state.
 */
namespace Branovia.BitcoinDealer.Library.Collections
{
public interface IPoolable
{
    void Reset();
}
}
