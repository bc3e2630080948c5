using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace NoahServerCore
{
    /// <summary>
    /// The structured storage interface of OLE compound files (ole32's IStorage), as far as the
    /// global objects need it; the members keep the order of the interface's table.
    /// </summary>
    [ComImport]
    [Guid( "0000000b-0000-0000-C000-000000000046" )]
    [InterfaceType( ComInterfaceType.InterfaceIsIUnknown )]
    public interface IStorage
    {
        void CreateStream( [MarshalAs( UnmanagedType.LPWStr )] string pwcsName, int grfMode, int reserved1, int reserved2, out IStream ppstm );

        void OpenStream( [MarshalAs( UnmanagedType.LPWStr )] string pwcsName, IntPtr reserved1, int grfMode, int reserved2, out IStream ppstm );

        void CreateStorage( [MarshalAs( UnmanagedType.LPWStr )] string pwcsName, int grfMode, int reserved1, int reserved2, out IStorage ppstg );

        void OpenStorage( [MarshalAs( UnmanagedType.LPWStr )] string pwcsName, IStorage pstgPriority, int grfMode, IntPtr snbExclude, int reserved, out IStorage ppstg );
    }
}
