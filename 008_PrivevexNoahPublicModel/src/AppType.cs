/*
 * Kinds of app, numbered from 1, so default(AppType) is zero and matches no member.
 */
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.Versioning;
namespace Privevex.Noah.Public.Model
{
    public enum AppType
    {
        FittingApp = 1,
        MeasurementApp = 2,
        GeneralApp = 3,
        Unknown = 4,
        ServiceApp = 5,
    }
}
