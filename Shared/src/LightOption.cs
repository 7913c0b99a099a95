/*
 * Lists option amount levels; SplitQuantityOption maps ExtraLight to 0.25 and Light to 0.5.
 */
namespace Shared
{
    public enum LightOption
    {
        Normal = 0,
        Light = 1,
        ExtraLight = 2
    }
}
