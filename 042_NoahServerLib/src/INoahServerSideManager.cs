using System;

namespace NoahServerLib
{
    /// <summary>
    /// The manager that serves other server managers.
    /// </summary>
    public interface INoahServerSideManager
    {
        /// <summary>
        /// A request of the business API (a Noah4SystemCommand or a NoahDataWrapper) from the
        /// connection of that guid (Guid.Empty: none); its result is left in its place.
        /// </summary>
        void HandleNoahDataWrapper( ref object noahDataWrapper, Guid connectionGuid );

        /// <summary>
        /// A data object wrapper handed to the database; its notification is left in its place.
        /// </summary>
        void HandleNoahDataObjectWrapperInDb( ref object noahDataObjectWrapper, Guid connectionGuid );

        /// <summary>
        /// An engine data object (configuration data persists itself in the configuration database).
        /// </summary>
        void HandleNoahEngineDataObject( ref object noahEngineDataObject );

        /// <summary>
        /// What a client may read before it signs in.
        /// </summary>
        object DataAccessNoLogin( object obj );

        /// <summary>
        /// Unpacks a zip of schema files into the server's schema folder; answers the new schema
        /// files version.
        /// </summary>
        int UpdateSchemaValidationFiles( byte[] zipFile );
    }
}
