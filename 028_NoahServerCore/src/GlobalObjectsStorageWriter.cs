/*
 * Writes each collection of the global objects into a sub-storage of its own in a new compound
 * file, as one stream of binary records prefixed by their count. Write builds the file through
 * CompoundFileStorage and disposes it at the end. The generic Put serialises a list in memory with
 * a record writer supplied by the caller, then copies it into the stream. The string Put writes
 * text as a character count followed by UTF-16 bytes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices.ComTypes;
using System.Text;
using NoahGlobalObjects;

namespace NoahServerCore
{
    /// <summary>
    /// Writes global objects to a new storage file, laid out as GlobalObjectsManager and the
    /// Create* loaders read it: the file a server starts with, or one to put in with
    /// PutNewStorage.
    /// </summary>
    public static class GlobalObjectsStorageWriter
    {
        public static void Write(string fileName, NoahGlobalObjects.NoahGlobalObjects globalObjects)
        {
            // The using disposes the root even when a Put throws; the file is complete only once
            // Write returns.
            using (CompoundFileStorage stg = CompoundFileStorage.Create(fileName))
            {
                // The version is stored like the collections, as a list of one record: count 1,
                // then the value.
                Put(stg, GlobalObjectsManager.StgVersionStorage, new[] { globalObjects.Version }, (w, v) => w.Write(v));
                Put(stg, GlobalObjectsManager.ActionCategoriesStorage, globalObjects.ActionCategories, (w, o) => { w.Write(o.Code); Put(w, o.Name); });
                Put(stg, GlobalObjectsManager.DataTypesStorage, globalObjects.DataTypes, (w, o) =>
                {
                    w.Write(o.Code);
                    Put(w, o.Name);
                    // The cast keeps the low 16 bits, so a formats array longer than 65535 would
                    // have its length written modulo 65536.
                    w.Write((UInt16)o.Formats.Length);
                    foreach (short format in o.Formats)
                        w.Write(format);
                });
                Put(stg, GlobalObjectsManager.ManufacturersStorage, globalObjects.Manufacturers, (w, o) => { w.Write(o.Id); Put(w, o.Name); });
                Put(stg, GlobalObjectsManager.ModuleCategoriesStorage, globalObjects.ModuleCategories, (w, o) => { w.Write(o.Code); Put(w, o.Name); });
                Put(stg, GlobalObjectsManager.ProtocolsStorage, globalObjects.Protocols, (w, o) => { w.Write(o.Code); Put(w, o.Name); });
            }
        }

        static void Put<T>(IStorage stg, string name, IList<T> objs, Action<BinaryWriter, T> write)
        {
            // All records are built in memory first, so the stream gets one Write with an Int32
            // count in front. For example, one action category named "Ab" becomes count 1, its
            // code, 2, and then 4 bytes of text.
            var records = new MemoryStream();
            var writer = new BinaryWriter(records, Encoding.Unicode);
            writer.Write(objs.Count);
            foreach (T obj in objs)
                write(writer, obj);

            IStorage collectionStg;
            IStream pStr;
            // Each collection gets a storage under its own name that holds one stream named
            // GOCollection.StreamName.
            stg.CreateStorage(name, CompoundFileStorage.STGM_CREATE | CompoundFileStorage.STGM_READWRITE | CompoundFileStorage.STGM_SHARE_EXCLUSIVE, 0, 0, out collectionStg);
            collectionStg.CreateStream(GOCollection.StreamName, CompoundFileStorage.STGM_CREATE | CompoundFileStorage.STGM_READWRITE | CompoundFileStorage.STGM_SHARE_EXCLUSIVE, 0, 0, out pStr);
            pStr.Write(records.ToArray(), (int)records.Length, IntPtr.Zero);
            pStr.Commit(0);
        }

        static void Put(BinaryWriter writer, string text)
        {
            // The count is in UTF-16 code units, half the number of bytes that follow: "Ab" is
            // written as 2 followed by 4 bytes.
            writer.Write(text.Length);
            writer.Write(Encoding.Unicode.GetBytes(text));
        }
    }
}
