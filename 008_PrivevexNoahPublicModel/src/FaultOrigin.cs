/*
 * Where a fault arose; zero is NoahServer, so default(FaultOrigin) isn't Unknown.
 */
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.Versioning;
namespace Privevex.Noah.Public.Model
{
    public enum FaultOrigin
    {
        NoahServer =  0,
        Cloud =  1,
        Local =  2,
        Unknown =  3,
    }
}
