using System.Threading.Tasks;
using NoahDataObjects;

namespace NoahDatabaseCoreCloud.Helpers
{
    /// <summary>
    /// Access of the signed-in user to patients. The cloud keeps the patients of the tenant in one
    /// root list (no patient groups here), so a user reaches every patient that exists in it;
    /// a new patient (id 0 or less) may be written.
    /// </summary>
    internal static class PatientHelpersCloud
    {
        internal static async Task<bool> HasAccessToPatientAsync(CloudDataManager dataManager, int patientId, bool isAllowedForOtherUsersPatients, bool write)
        {
            if (isAllowedForOtherUsersPatients || (write && patientId <= 0))
            {
                return true;
            }
            return await dataManager.DoesPatientExistsAsync(patientId);
        }

        internal static async Task<bool> IsPatientInRootPatientsAsync(NoahDatabaseCoreCloud core, int patientId)
        {
            return await core.GetPatientAsync(patientId) != null;
        }

        /// <summary>
        /// Not 0 for a test patient.
        /// </summary>
        internal static int NTestOfPatient(Patient patient)
        {
            return patient.TestPatient;
        }
    }
}
