/*
 * Easing contract: Apply maps an input value to an output value.
 */
namespace Branovia.BitcoinDealer.Library.View
{
public interface IInterpolator
{
    float Apply(float a);
}
}
