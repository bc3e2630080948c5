/*
 * Extension methods over text output. ParseBlocks walks the text through a StringReader, cuts it
 * into blocks with BuildBlock and yields one parsed value per block. ParseUrlReservations,
 * ParseSslEntries and BuildBlock each return null.
 */
using NoahServerService.TLS;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Security.Cryptography.X509Certificates;

namespace NoahServerService.TLS
{
    public static class NetshExtensions
    {
        [MethodImpl( MethodImplOptions.NoInlining )]
        public static IEnumerable<UrlReservation> ParseUrlReservations( this string output )
        {
            return null;
        }

        /// <summary>
        /// An iterator, so nothing is read until the result is enumerated; the reader is disposed
        /// when enumeration ends or is stopped early.
        /// </summary>
        [MethodImpl( MethodImplOptions.NoInlining )]
        static IEnumerable<T> ParseBlocks<T>( this string output, Func<string, T> parserCallback )
        {
            using( var stringReader = new StringReader( output ) )
            {
                while( stringReader.Peek() != -1 )
                {
                    var block = stringReader.BuildBlock();

                    // Null, empty or whitespace-only blocks are skipped and never reach the
                    // callback.
                    if( string.IsNullOrWhiteSpace( block ) )
                    {
                        continue;
                    }

                    yield return parserCallback( block );
                }
            }
        }

        [MethodImpl( MethodImplOptions.NoInlining )]
        public static IEnumerable<SslEntry> ParseSslEntries( this string output )
        {
            return null;
        }

        [MethodImpl( MethodImplOptions.NoInlining )]
        private static string BuildBlock( this TextReader reader )
        {
            return null;
        }
    }
}
