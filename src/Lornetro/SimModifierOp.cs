/*
 * How a modifier applies its value: add, multiply or divide.
 */
namespace Lornetro
{
    public enum SimModifierOp
    {
        Sum,
        Multiply,
        Divide,
    }
}
