/*
 * Adapts OpenMcdf's root storage, storages and streams to the COM IStorage and IStream interfaces,
 * so code written against IStorage can build and read compound files. Every storage opened or
 * created from one carries the same root object, but only the object whose storage is the root
 * disposes it; child storages need no disposal. The grfMode and reserved arguments are accepted
 * but not looked at. Streams pass reads, writes and seeks straight to the OpenMcdf stream.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using OpenMcdf;

namespace NoahServerCore
{
    /// <summary>
    /// IStorage over an OLE compound file read and written by OpenMcdf, where ole32 is not at
    /// hand. The root storage owns the file; Dispose writes and closes it.
    /// </summary>
    class CompoundFileStorage : IStorage, IDisposable
    {
        /// <summary>
        /// STGM values that callers pass as grfMode; the methods here do not act on them.
        /// </summary>
        internal const int STGM_READ = 0x00000000;
        internal const int STGM_READWRITE = 0x00000002;
        internal const int STGM_SHARE_EXCLUSIVE = 0x00000010;
        internal const int STGM_CREATE = 0x00001000;

        /// <summary>
        /// Shared by every storage opened from one file, so that children can pass it on and
        /// Dispose can tell the root apart.
        /// </summary>
        readonly RootStorage root;
        readonly Storage storage;

        /// <summary>
        /// Private: root objects come only from Open and Create, and children only from
        /// CreateStorage and OpenStorage.
        /// </summary>
        CompoundFileStorage( RootStorage root, Storage storage )
        {
            this.root = root;
            this.storage = storage;
        }

        /// <summary>
        /// Opens the compound file of a stream, which stays open; a stream that is not a compound
        /// file throws.
        /// </summary>
        internal static CompoundFileStorage Open( Stream stream )
        {
            // LeaveOpen means disposing the root does not close the caller's stream.
            RootStorage root = RootStorage.Open( stream, StorageModeFlags.LeaveOpen );
            return new CompoundFileStorage( root, root );
        }

        internal static CompoundFileStorage Create( string fileName )
        {
            RootStorage root = RootStorage.Create( fileName );
            return new CompoundFileStorage( root, root );
        }

        public void CreateStream( string pwcsName, int grfMode, int reserved1, int reserved2, out IStream ppstm )
        {
            // The stream is created inside this object's own storage, so a child storage holds its
            // own streams.
            ppstm = new CompoundFileStream( storage.CreateStream( pwcsName ) );
        }

        public void OpenStream( string pwcsName, IntPtr reserved1, int grfMode, int reserved2, out IStream ppstm )
        {
            ppstm = new CompoundFileStream( storage.OpenStream( pwcsName ) );
        }

        public void CreateStorage( string pwcsName, int grfMode, int reserved1, int reserved2, out IStorage ppstg )
        {
            // The child shares the root, and disposing the child does nothing, so the root must be
            // disposed after all work through its children.
            ppstg = new CompoundFileStorage( root, storage.CreateStorage( pwcsName ) );
        }

        public void OpenStorage( string pwcsName, IStorage pstgPriority, int grfMode, IntPtr snbExclude, int reserved, out IStorage ppstg )
        {
            ppstg = new CompoundFileStorage( root, storage.OpenStorage( pwcsName ) );
        }

        public void Dispose()
        {
            // Only for the root object are storage and root the same; for a child this call is a
            // no-op.
            if( storage == root )
                root.Dispose();
        }
    }

    /// <summary>
    /// IStream over a stream of a compound file.
    /// </summary>
    class CompoundFileStream : IStream
    {
        readonly Stream stream;

        internal CompoundFileStream( Stream stream )
        {
            this.stream = stream;
        }

        /// <summary>
        /// Loops because Stream.Read may return fewer bytes than asked for; it stops at cb bytes or
        /// at a 0 return. For example, cb 100 with 60 bytes left reports 60.
        /// </summary>
        public void Read( byte[] pv, int cb, IntPtr pcbRead )
        {
            int read = 0, n;
            while( read < cb && ( n = stream.Read( pv, read, cb - read ) ) > 0 )
                read += n;
            // The count pointer is optional; a zero pointer means the caller does not want it.
            if( pcbRead != IntPtr.Zero )
                Marshal.WriteInt32( pcbRead, read );
        }

        public void Write( byte[] pv, int cb, IntPtr pcbWritten )
        {
            // Reports cb as written, because Stream.Write either writes everything or throws.
            stream.Write( pv, 0, cb );
            if( pcbWritten != IntPtr.Zero )
                Marshal.WriteInt32( pcbWritten, cb );
        }

        public void Seek( long dlibMove, int dwOrigin, IntPtr plibNewPosition )
        {
            // dwOrigin is cast directly: STREAM_SEEK values 0, 1 and 2 match SeekOrigin Begin,
            // Current and End.
            long position = stream.Seek( dlibMove, (SeekOrigin)dwOrigin );
            if( plibNewPosition != IntPtr.Zero )
                Marshal.WriteInt64( plibNewPosition, position );
        }

        public void SetSize( long libNewSize )
        {
            stream.SetLength( libNewSize );
        }

        public void Commit( int grfCommitFlags )
        {
            stream.Flush();
        }

        public void Stat( out System.Runtime.InteropServices.ComTypes.STATSTG pstatstg, int grfStatFlag )
        {
            // Only the type and size are filled; the name and times stay default whatever
            // grfStatFlag asks for.
            pstatstg = new System.Runtime.InteropServices.ComTypes.STATSTG { type = 2 /* STGTY_STREAM */, cbSize = stream.Length };
        }

        /// <summary>
        /// Calls other than read, write, seek, size, commit and stat throw NotSupportedException.
        /// </summary>
        public void Clone( out IStream ppstm ) { throw new NotSupportedException(); }

        public void CopyTo( IStream pstm, long cb, IntPtr pcbRead, IntPtr pcbWritten ) { throw new NotSupportedException(); }

        public void LockRegion( long libOffset, long cb, int dwLockType ) { throw new NotSupportedException(); }

        public void Revert() { throw new NotSupportedException(); }

        public void UnlockRegion( long libOffset, long cb, int dwLockType ) { throw new NotSupportedException(); }
    }
}
