/*
 * Named geographic regions numbered 1 to 7, with None at zero, so default(GeoLocation) selects no
 * region.
 */
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.Versioning;
namespace Privevex.Noah.Public.Model
{
    public enum GeoLocation
    {
        None =  0,
        CentralUS =  1,
        SouthCentralUS =  2,
        NorthCentralUS =  3,
        WestUS =  4,
        EastUS =  5,
        NorthEurope =  6,
        WestEurope =  7,
    }
}
