/*
 * Three access levels; Full is zero, so default(AppAccessLevel) is Full.
 */
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.Versioning;
namespace Privevex.Noah.Public.Model
{
    public enum AppAccessLevel
    {
        Full = 0,
        Limited = 1,
        None =  2,
    }
}
