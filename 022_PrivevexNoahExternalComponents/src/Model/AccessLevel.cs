/*
 * Three access levels; Full is first, so it is the default value 0.
 */
namespace Privevex.Noah.ExternalComponents.Model
{
    public enum AccessLevel { Full, Limited, None }
}
