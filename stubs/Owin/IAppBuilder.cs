// Stand-in for Owin.IAppBuilder of the Owin package (not served): the builder a startup class
// configures; middleware are Func<AppFunc, AppFunc> delegates over the OWIN environment.
using System;
using System.Collections.Generic;

namespace Owin
{
    public interface IAppBuilder
    {
        IDictionary<string, object> Properties { get; }

        IAppBuilder Use( object middleware, params object[] args );

        object Build( Type returnType );

        IAppBuilder New();
    }
}
