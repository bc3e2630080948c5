using System;
using System.Linq;
using System.Reflection;

namespace PRIVEVEX.Noah.DataAccess
{
    /// <summary>
    /// Finds the data access layer type of a data connector assembly.
    /// </summary>
    public static class DALType
    {
        /// <summary>
        /// Loads the assembly and creates the first public class in it that implements one of the
        /// data interfaces (an interface of the NoahDataInterfaces namespace) and has a public
        /// parameterless constructor. Throws when the file can't be loaded or holds no such class.
        /// </summary>
        public static object LoadInstanceFromAssembly(string assemblyPath)
        {
            Assembly assembly = Assembly.LoadFrom(assemblyPath);

            Type dalType = assembly.GetExportedTypes().FirstOrDefault(t =>
                t.IsClass && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null &&
                t.GetInterfaces().Any(i => i.Namespace == "NoahDataInterfaces"));

            if (dalType == null)
                throw new TypeLoadException("No data access layer type in " + assemblyPath);

            return Activator.CreateInstance(dalType);
        }
    }
}
