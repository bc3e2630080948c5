/*
 * Holds six strings that describe a root and a server certificate: for each, a subject name, a
 * file name and a passphrase file name, exposed through internal read-only properties.
 */
using System.Runtime.CompilerServices;

namespace NoahServerService.TLS
{
    class PrivateCAConfig
    {
        private string rootSubjectName;

        private string rootFilename;

        private string rootPassphraseFilename;

        private string srvCertSubjectName;

        private string srvCertFilename;

        private string srvCertPassphraseFilename;

        /// <summary>
        /// The body assigns nothing, so every property reads null after construction.
        /// </summary>
        [MethodImpl( MethodImplOptions.NoInlining )]
        public PrivateCAConfig( string rootSubjectName, string rootFilename, string rootPassphraseFilename, string srvCertSubjectName, string srvCertFilename, string srvCertPassphraseFilename )
        {

        }

        /// <summary>
        /// Get-only auto-properties can be set only in a constructor or initializer, and each has
        /// its own backing storage, apart from the private field of similar name.
        /// </summary>
        internal string RootSubjectName
        {
            [MethodImpl( MethodImplOptions.NoInlining )]
            get;
        }

        internal string RootFilename
        {
            [MethodImpl( MethodImplOptions.NoInlining )]
            get;
        }

        internal string RootPassphraseFilename
        {
            [MethodImpl( MethodImplOptions.NoInlining )]
            get;
        }

        internal string SrvCertSubjectName
        {
            [MethodImpl( MethodImplOptions.NoInlining )]
            get;
        }

        internal string SrvCertFilename
        {
            [MethodImpl( MethodImplOptions.NoInlining )]
            get;
        }

        internal string SrvCertPassphraseFilename
        {
            [MethodImpl( MethodImplOptions.NoInlining )]
            get;
        }
    }
}
