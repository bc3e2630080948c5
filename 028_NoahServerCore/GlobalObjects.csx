// Writes GlobalObjects.stg, the global objects storage the server starts with, through the
// server core's own writer. From this folder, after building 028 (Mono's C# shell):
//   csharp -lib:bin/Debug/net48 -r:NoahServerCore.dll -r:NoahGlobalObjects.dll GlobalObjects.csx
using NoahGlobalObjects;

var globalObjects = new NoahGlobalObjects.NoahGlobalObjects { Version = 1 };
globalObjects.ActionCategories.Add(new ActionCategory { Code = 1, Name = "Audiometric" });
globalObjects.ActionCategories.Add(new ActionCategory { Code = 2, Name = "Fitting" });
globalObjects.ActionCategories.Add(new ActionCategory { Code = 3, Name = "Other" });
globalObjects.ModuleCategories.Add(new ModuleCategory { Code = 1, Name = "Measurement" });
globalObjects.ModuleCategories.Add(new ModuleCategory { Code = 2, Name = "Fitting" });
globalObjects.ModuleCategories.Add(new ModuleCategory { Code = 3, Name = "Office" });
globalObjects.Protocols.Add(new Protocol { Code = 1, Name = "Serial" });
globalObjects.Protocols.Add(new Protocol { Code = 2, Name = "USB" });
globalObjects.Protocols.Add(new Protocol { Code = 3, Name = "Wireless" });
globalObjects.DataTypes.Add(new DataType { Code = 1, Name = "Audiogram", Formats = new short[] { 500, 502 } });
globalObjects.DataTypes.Add(new DataType { Code = 3, Name = "REM", Formats = new short[] { 100, 200, 500, 501 } });
globalObjects.DataTypes.Add(new DataType { Code = 15, Name = "Impedance", Formats = new short[] { 100, 500, 501 } });
globalObjects.DataTypes.Add(new DataType { Code = 131, Name = "Hearing instrument fitting", Formats = new short[] { 100, 500 } });
globalObjects.Manufacturers.Add(new Manufacturer { Id = 1, Name = "UNKNOWN_MANUFACTURER" });
globalObjects.Manufacturers.Add(new Manufacturer { Id = 2, Name = "Acme Hearing" });
globalObjects.Manufacturers.Add(new Manufacturer { Id = 3, Name = "Example Audiology" });
NoahServerCore.GlobalObjectsStorageWriter.Write("GlobalObjects.stg", globalObjects);
