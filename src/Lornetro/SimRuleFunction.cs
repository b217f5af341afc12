/*
 * The comparisons a rule may use: equality or one of four orderings.
 */
namespace Lornetro
{
    public enum SimRuleFunction
    {
        Equal,
        GreaterThan,
        GreaterThanEqual,
        LessThan,
        LessThanEqual,
    }
}
