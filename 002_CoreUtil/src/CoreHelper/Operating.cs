using System;
using System.Linq;

namespace CoreHelper
{
    /// <summary>
    /// checks
    /// </summary>
    public class Operating
    {
        /// <summary>
        /// the status responce to get
        /// </summary>
        private enum ResponceStatus :int
        {
            /// <summary>
            /// server registered and available
            /// </summary>
            LicenseActive = 3,
            /// <summary>
            /// server updated the state
            /// </summary>
            LicenseUpdated = 4,

            /// <summary>
            /// server blocked
            /// </summary>
            LicenseBlocked = 5,

            /// <summary>
            /// server suspicious
            /// </summary>
            LicenseSuspicousWarning = 7,
            /// <summary>
            /// server blocked
            /// </summary>
            LicenseBlockWarning = 8,

            /// <summary>
            /// VNR license error
            /// </summary>
            VNRLNRError = 1000,
            /// <summary>
            /// license status map the serial No to the invalid server id
            /// </summary>
            LicenseOutRange = 1001,
            /// <summary>
            /// legal database fatal error
            /// </summary>
            ABODBError = 1002,
            /// <summary>
            /// can't open the recordset in the accessdb table
            /// </summary>
            RecordSetOpenError = 1003,
            /// <summary>
            /// Record count error
            /// </summary>
            RecordCountError = 1004,
            /// <summary>
            /// genernal error
            /// </summary>
            GeneralError = 1005
        }

        /// <summary>
        /// Only the fields read by the methods below are set anywhere in this class; the
        /// constructor leaves every field at its default.
        /// </summary>
        private string LicenseWEBServerURL;
        private string VerNoReq;
        private string SerialNoReq;

        /// <summary>
        /// Raw status code, compared against ResponceStatus values. Left at the default 0, it
        /// matches none of them, so RecordStatus falls through to 4.
        /// </summary>
        private int Status;
        private int Year;
        private int Month;
        private int Day;

        private int WSIYear;
        private int WSIMonth;
        private int WSIDay;
        private bool ForcedUpdateWSIExpireDate = false;

        /// <summary>
        /// Version is not read by any member of this class.
        /// </summary>
        private int Version;

        /// <summary>
        /// the MLog data encryption check sequence
        /// </summary>
        private uint[] uia;

        /// <summary>
        /// The constructor sets nothing, so Status is 0 and the date fields are 0 until some other
        /// code assigns them.
        /// </summary>
        public Operating()
        {
        }

        /// <summary>
        /// Check whether the service status is ok.
        /// </summary>
        /// <param name="responce">The responce from the service status check service.</param>
        /// <returns>True if the service status is ok, to be checked.</returns>
        private System.Boolean GetStatus2(String responce)
        {
            // This method ignores its argument and always returns true.
            return true;
        }

        /// <summary>
        /// Get the connection status between the active license server and the serial No.
        /// </summary>
        /// <param name="SerialNo">The serial No.</param>
        /// <returns>True for getting the connection status with all successful response. Else otherwise.</returns>
        public System.Boolean GetStatus(System.Int32 SerialNo)
        {
            // No licence web server is set (LicenseWEBServerURL is never assigned), so the serial
            // No. has no record: the status becomes the empty record and the check fails.
            this.SerialNoReq = SerialNo.ToString();
            this.Status = -1;
            return false;
        }

        /// <summary>
        /// get the usage status
        /// </summary>
        /// <returns>the status</returns>
        public System.Int32 RecordStatus()
        {
            // -1 is passed through as the marker for an empty record.
            if (this.Status == -1)//Empty record
                return -1;
            if (this.Status == ((int)ResponceStatus.LicenseActive))// You can use it;
                return 3;
            if (this.Status == ((int)ResponceStatus.LicenseUpdated))//Record has been updated
                return 4;
            if (this.Status == ((int)ResponceStatus.LicenseBlocked))//Record deleted, please stop using it !!!
                return 5;
            // VNRLNRError (1000) is reported as 6, not as its own enum value. The other codes map
            // to their own numbers.
            if (this.Status == ((int)ResponceStatus.VNRLNRError))//VNR license error
                return 6;
            if (this.Status == ((int)ResponceStatus.LicenseSuspicousWarning))//You have barely used the registered copy of this software, you should not use it further, otherwise you can not be considered lawful user !!!
                return 7;
            if (this.Status == ((int)ResponceStatus.LicenseBlockWarning))//Do not use the registered copy of this software, otherwise you can not be considered lawful user !!!
                return 8;

            // Any unlisted code falls back to 4, the updated status. This includes 0,
            // LicenseOutRange and GeneralError, so IsOK returns true for them.
            return 4;
        }

        /// <summary>
        /// if the status is ok
        /// </summary>
        /// <returns>true or false</returns>
        public Boolean IsOK()
        {
            // IsOK accepts both active (3) and updated (4). Because unknown codes map to 4, they
            // count as OK too.
            return ((this.RecordStatus() == 3) || (this.RecordStatus() == 4));
        }

        /// <summary>
        /// to see if it has been arranged
        /// </summary>
        /// <returns>true or false</returns>
        public Boolean IsBlocked()
        {
            return (this.RecordStatus() == 5);
        }

        /// <summary>
        /// to see if it is suspicious
        /// </summary>
        /// <returns>true or false</returns>
        public Boolean IsSuspicious()
        {
            return ((this.RecordStatus() == 7) || (this.RecordStatus() == 8));
        }

        /// <summary>
        /// to see if it is suspicious
        /// </summary>
        /// <returns>true or false</returns>
        public Boolean IsSuspiciousWithExpireDate()
        {
            // Only the suspicious warning (7) counts here. The block warning (8) does not.
            return (this.RecordStatus() == 7);
        }

        public DateTime? ExipreDate()
        {
            // An expiry date is offered only for statuses that IsOK accepts.
            if ((this.RecordStatus() == 3) || (this.RecordStatus() == 4))
            {
                try
                {
                    // The DateTime constructor throws on out-of-range parts; the default zero
                    // year, month and day throw here. The catch turns that into null.
                    System.DateTime date = new System.DateTime(this.Year, this.Month, this.Day);
                    return date;
                }
                catch (System.Exception)
                {
                    return null;
                }
            }
            return null;
        }

        public DateTime? WSIExipreDate()
        {
            if ((this.RecordStatus() == 3) || (this.RecordStatus() == 4))
            {
                try
                {
                    // Same rule as ExipreDate, applied to the separate WSI date fields.
                    System.DateTime date = new System.DateTime(this.WSIYear, this.WSIMonth, this.WSIDay);
                    return date;
                }
                catch (System.Exception)
                {
                    return null;
                }
            }
            return null;
        }

        /// <summary>
        /// Check force update the PRIVEVEX WSI Expire date
        /// </summary>
        /// <returns>True to force update the PRIVEVEX WSI Expire date, Else otherwise.</returns>
        public bool ForceUpdateWSIExpireDate()
        {
            return ForcedUpdateWSIExpireDate;
        }

    }
}
