// Stand-in for Microsoft.AspNet.Identity.IdentityResult of Microsoft.AspNet.Identity.Core (not served).
using System.Collections.Generic;

namespace Microsoft.AspNet.Identity
{
    /// <summary>
    /// A null or empty error list gives a succeeding result here, while the library's public
    /// constructor always gives a failed one.
    /// </summary>
    public class IdentityResult
    {
        public IdentityResult( params string[] errors )
        {
            Errors = errors ?? new string[0];
            Succeeded = Errors.GetEnumerator().MoveNext() == false;
        }

        public bool Succeeded { get; private set; }

        public IEnumerable<string> Errors { get; private set; }

        public static IdentityResult Success
        {
            get { return new IdentityResult(); }
        }
    }
}
