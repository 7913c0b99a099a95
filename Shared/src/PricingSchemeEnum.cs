/*
 * Selects how split options are priced; SplitQuantityOption doubles single-half extras under
 * UseMoreExpensiveOptionOrSide.
 */
namespace Shared
{
    public enum PricingSchemeEnum
    {
        Unknown = 0,
        UseLeastExpensiveOptionOrSide = 1,
        UseMoreExpensiveOptionOrSide = 2,
    }
}
