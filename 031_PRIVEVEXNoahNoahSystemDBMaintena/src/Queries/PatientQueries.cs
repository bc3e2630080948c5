/*
 * Builds SQL text that repairs the patient tables; nothing runs here, the caller executes each
 * returned string. Patient rows get missing values filled in. Rows of the tables that refer to a
 * patient by PatientNo are deleted when they point at no patient. Duplicate rows are deleted,
 * keeping the lowest ID. The orphan deletions compare against Patient.PatientNo, so if they run
 * before FixPatientNoInPatientTableQuery, the child rows of a patient whose number is still NULL
 * match nothing and are deleted.
 */
namespace PRIVEVEX.Noah.NoahSystemDBMaintenance.Queries
{
    /// <summary>
    /// Repairs of the Patient table: a missing patient number becomes the row's ID, a missing GUID
    /// or create date a new one, a user that does not exist the first user, an unknown gender 0
    /// and a birth date after the create date none.
    /// </summary>
    public static class PatientQueries
    {
        public static string FixPatientNoInPatientTableQuery()
        {
            // The row's own ID becomes its number, e.g. a row with ID 57 and no PatientNo gets
            // PatientNo 57; rows that already have a number keep it.
            return "UPDATE Patient SET PatientNo = ID WHERE PatientNo IS NULL";
        }

        public static string FixPatientGuidInPatientTableQuery()
        {
            // NEWID() is evaluated for each row, so each patient without a GUID gets its own
            // value, not one shared GUID.
            return "UPDATE Patient SET PatientGUID = NEWID() WHERE PatientGUID IS NULL";
        }

        public static string FixCreateDateInPatientTableQuery()
        {
            // GETDATE() gives the server's current date and time, so a repaired row shows when it
            // was repaired, not when it was created.
            return "UPDATE Patient SET CreateDate = GETDATE() WHERE CreateDate IS NULL";
        }

        public static string FixUserIDInPatientTableQuery()
        {
            // NULL and dangling user IDs both go to the lowest existing user ID; if BaseUserTable
            // is empty, the subquery yields NULL and UserID is set to NULL.
            return "UPDATE Patient SET UserID = (SELECT MIN(ID) FROM BaseUserTable) WHERE UserID IS NULL OR UserID NOT IN (SELECT ID FROM BaseUserTable)";
        }

        public static string FixGenderInPatientTableQuery()
        {
            // Any value outside 0, 1 and 2 counts as unknown, e.g. a Gender of 5 or NULL becomes
            // 0.
            return "UPDATE Patient SET Gender = 0 WHERE Gender IS NULL OR Gender NOT IN (0, 1, 2)";
        }

        public static string FixBirthDateInPatientTableQuery()
        {
            // A comparison with NULL is never true, so rows with no BirthDate or no CreateDate are
            // left alone; after FixCreateDateInPatientTableQuery has run, a row that lacked a
            // create date is checked against the repair time instead.
            return "UPDATE Patient SET BirthDate = NULL WHERE BirthDate > CreateDate";
        }
    }

    /// <summary>
    /// The tables that hang on a patient lose the rows whose PatientNo names no patient.
    /// </summary>
    public static class PatientSetupQueries
    {
        public static string FixPatientNoInPatientSetupTableQuery()
        {
            // The IS NOT NULL filter is needed: NOT IN over a list that contains a NULL is never
            // true, so a single patient without a number would stop every orphan from being
            // deleted. Rows whose own PatientNo is NULL are caught by the first condition.
            return "DELETE FROM PatientSetup WHERE PatientNo IS NULL OR PatientNo NOT IN (SELECT PatientNo FROM Patient WHERE PatientNo IS NOT NULL)";
        }
    }

    public static class PatientCommentQueries
    {
        public static string FixPatientNoInPatientCommentTableQuery()
        {
            // Same orphan rule as PatientSetup: a comment that points at no numbered patient is
            // deleted.
            return "DELETE FROM PatientComment WHERE PatientNo IS NULL OR PatientNo NOT IN (SELECT PatientNo FROM Patient WHERE PatientNo IS NOT NULL)";
        }
    }

    public static class PatientCategoryQueries
    {
        public static string FixPatNoInPatientCategoryTableQuery()
        {
            // Same orphan rule as PatientSetup, applied to category assignments.
            return "DELETE FROM PatientCategory WHERE PatientNo IS NULL OR PatientNo NOT IN (SELECT PatientNo FROM Patient WHERE PatientNo IS NOT NULL)";
        }

        public static string FixCategoryInPatientCategoryTableQuery()
        {
            return "UPDATE PatientCategory SET Category = '' WHERE Category IS NULL";
        }

        public static string FixCreateDateInPatientCategoryTableQuery()
        {
            return "UPDATE PatientCategory SET CreateDate = GETDATE() WHERE CreateDate IS NULL";
        }

        /// <summary>
        /// Keeps the first row of each patient and category.
        /// </summary>
        public static string DelDupRowsInPatientCategoryTableQuery()
        {
            // Rows are grouped by PatientNo and Category, and only the lowest ID in each group
            // survives, e.g. IDs 3 and 7 both (12, 'A') plus ID 8 (12, 'B') leave 3 and 8.
            return "DELETE FROM PatientCategory WHERE ID NOT IN (SELECT MIN(ID) FROM PatientCategory GROUP BY PatientNo, Category)";
        }
    }

    /// <summary>
    /// A missing TranslationID, UnitsID, Max or Min becomes 0 with its No... flag set; a missing
    /// flag or other value becomes 0 (text: empty), a missing date or time now, a user that does
    /// not exist the first user.
    /// </summary>
    public static class PatientDataQueries
    {
        public static string FixPatientNoInPatientDataTableQuery()
        {
            // Same orphan rule as PatientSetup; it deletes data rows of patients that do not
            // exist.
            return "DELETE FROM PatientData WHERE PatientNo IS NULL OR PatientNo NOT IN (SELECT PatientNo FROM Patient WHERE PatientNo IS NOT NULL)";
        }

        public static string FixDataNameInPatientDataTableQuery()
        {
            return "UPDATE PatientData SET DataName = '' WHERE DataName IS NULL";
        }

        public static string FixReadOnlyInPatientDataTableQuery()
        {
            // ReadOnly, Max, Min and Count are bracketed so that SQL reads them as column names,
            // not as the keyword or the aggregate functions of the same names.
            return "UPDATE PatientData SET [ReadOnly] = 0 WHERE [ReadOnly] IS NULL";
        }

        public static string FixInitiallyExpandedInPatientDataTableQuery()
        {
            return "UPDATE PatientData SET InitiallyExpanded = 0 WHERE InitiallyExpanded IS NULL";
        }

        public static string FixHiddenInPatientDataTableQuery()
        {
            return "UPDATE PatientData SET Hidden = 0 WHERE Hidden IS NULL";
        }

        public static string FixTranslationIDInPatientDataTableQuery()
        {
            // Filling the value also sets its flag to 1. The flag fix only touches a flag that is
            // still NULL, so in either order a row missing TranslationID ends as 0 with flag 1,
            // and a row with a value but no flag ends with flag 0.
            return "UPDATE PatientData SET TranslationID = 0, NoTranslationID = 1 WHERE TranslationID IS NULL";
        }

        public static string FixNoTranslationIDInPatientDataTableQuery()
        {
            return "UPDATE PatientData SET NoTranslationID = 0 WHERE NoTranslationID IS NULL";
        }

        public static string FixStyleInPatientDataTableQuery()
        {
            return "UPDATE PatientData SET Style = 0 WHERE Style IS NULL";
        }

        public static string FixUnitsIDInPatientDataTableQuery()
        {
            // Same value-and-flag pairing as TranslationID; Max and Min below follow it too.
            return "UPDATE PatientData SET UnitsID = 0, NoUnitsID = 1 WHERE UnitsID IS NULL";
        }

        public static string FixNoUnitsIDInPatientDataTableQuery()
        {
            return "UPDATE PatientData SET NoUnitsID = 0 WHERE NoUnitsID IS NULL";
        }

        public static string FixMaxInPatientDataTableQuery()
        {
            return "UPDATE PatientData SET [Max] = 0, NoMax = 1 WHERE [Max] IS NULL";
        }

        public static string FixNoMaxInPatientDataTableQuery()
        {
            return "UPDATE PatientData SET NoMax = 0 WHERE NoMax IS NULL";
        }

        public static string FixMinInPatientDataTableQuery()
        {
            return "UPDATE PatientData SET [Min] = 0, NoMin = 1 WHERE [Min] IS NULL";
        }

        public static string FixNoMinInPatientDataTableQuery()
        {
            return "UPDATE PatientData SET NoMin = 0 WHERE NoMin IS NULL";
        }

        public static string FixCountInPatientDataTableQuery()
        {
            return "UPDATE PatientData SET [Count] = 0 WHERE [Count] IS NULL";
        }

        public static string FixDateInPatientDataTableQuery()
        {
            // CreateDate and CreateTime both get the full GETDATE() value, date and time together.
            return "UPDATE PatientData SET CreateDate = GETDATE() WHERE CreateDate IS NULL";
        }

        public static string FixTimeInPatientDataTableQuery()
        {
            return "UPDATE PatientData SET CreateTime = GETDATE() WHERE CreateTime IS NULL";
        }

        public static string FixUserIDInPatientDataTableQuery()
        {
            // Same user rule as in the Patient table: the lowest existing user ID, or NULL if
            // there are no users.
            return "UPDATE PatientData SET UserID = (SELECT MIN(ID) FROM BaseUserTable) WHERE UserID IS NULL OR UserID NOT IN (SELECT ID FROM BaseUserTable)";
        }

        /// <summary>
        /// Keeps the first row of each group of rows equal in the given columns.
        /// </summary>
        public static string DeleteDuplicatesQuery(string columnNames)
        {
            // The given column list is placed directly after GROUP BY, and in each group of equal
            // rows every row except the lowest ID is deleted, e.g. equal rows 4, 9 and 12 leave
            // only 4.
            return "DELETE FROM PatientData WHERE ID NOT IN (SELECT MIN(ID) FROM PatientData GROUP BY" + columnNames + ")";
        }
    }

    public static class PatientIDQueries
    {
        public static string FixPatientNoInPatientIdentificationTableQuery()
        {
            // Same orphan rule as PatientSetup, applied to identification rows.
            return "DELETE FROM PatientIdentification WHERE PatientNo IS NULL OR PatientNo NOT IN (SELECT PatientNo FROM Patient WHERE PatientNo IS NOT NULL)";
        }

        public static string FixIDValueInPatientIdentificationTableQuery()
        {
            return "UPDATE PatientIdentification SET IDValue = '' WHERE IDValue IS NULL";
        }

        public static string FixIDTypeInPatientIdentificationTableQuery()
        {
            return "UPDATE PatientIdentification SET IDType = 0 WHERE IDType IS NULL";
        }

        public static string FixVisitIDInPatientIdentificationTableQuery()
        {
            // VisitID follows the value-and-flag pairing: a missing VisitID becomes 0 with
            // NoVisitID set to 1.
            return "UPDATE PatientIdentification SET VisitID = 0, NoVisitID = 1 WHERE VisitID IS NULL";
        }

        public static string FixNoVisitIDInPatientIdentificationTableQuery()
        {
            return "UPDATE PatientIdentification SET NoVisitID = 0 WHERE NoVisitID IS NULL";
        }

        public static string FixCreateDateInPatientIdentificationTableQuery()
        {
            return "UPDATE PatientIdentification SET CreateDate = GETDATE() WHERE CreateDate IS NULL";
        }

        public static string FixCreateTimeInPatientIdentificationTableQuery()
        {
            return "UPDATE PatientIdentification SET CreateTime = GETDATE() WHERE CreateTime IS NULL";
        }

        public static string FixUserIDInPatientIdentificationTableQuery()
        {
            // Same user rule as in the Patient table.
            return "UPDATE PatientIdentification SET UserID = (SELECT MIN(ID) FROM BaseUserTable) WHERE UserID IS NULL OR UserID NOT IN (SELECT ID FROM BaseUserTable)";
        }
    }
}
