/*
 * Declares the server's mobile configuration, the names kept for remote hosts, the account email,
 * the data processing agreement and the data requirements of service apps. Unlike most of the data
 * manager's members, all of these are synchronous.
 */
using System.Collections.Generic;
using NoahDataObjects;

namespace NoahServerLib
{
    /// <summary>
    /// The server's mobile settings, remote host names and data processing agreement.
    /// </summary>
    public interface IServerDataManager
    {
        MobileCnf GetMobileCnf();

        void PutMobileCnf( MobileCnf mobileCnf );

        bool IsHostNameAvailable( string hostName );

        void AddNameToRemoteHost( string customerName );

        void DeleteNameForRemoteHost( string customerName );

        IEnumerable<string> GetNamesForRemoteHost();

        IEnumerable<string> ClaimRemoteHostNames( string ownershipKey );

        void ChangeEmail( string email );

        /// <summary>
        /// GetAgreement takes an agreement and answers one, while accepting and revoking report
        /// their outcome as a bool.
        /// </summary>
        DataProcessingAgreement GetAgreement( DataProcessingAgreement agreement );

        bool AcceptAgreement( AcceptDataProcessingAgreement acceptedAgreement );

        bool RevokeAgreement();

        void PutServiceAppDataRequirements( int moduleId, AppDataRequirements appDataRequirements );
    }
}
