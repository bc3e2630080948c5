/*
 * Repairs the patient tables by sending a fixed series of column-repair and duplicate-delete
 * statements, built by the Queries classes, to the injected ISQLAccess. Repair runs the steps in
 * one order. Most steps add a short label to the shared actions list once their statements return.
 * Nothing here catches exceptions, so a statement that throws skips every later step and passes to
 * the caller.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlTypes;

namespace PRIVEVEX.Noah.NoahSystemDBMaintenance.Repairers
{
    public class PatientRepairer
    {
        /// <summary>
        /// Database access used by every step; the constructor sets it and nothing replaces it.
        /// </summary>
        private ISQLAccess _sqlAccess;

        public PatientRepairer(ISQLAccess sqlAccess)
        {
            _sqlAccess = sqlAccess;
        }

        /// <summary>
        /// Runs the steps top to bottom on the same ISQLAccess. The lists come by reference from
        /// Repairers, so labels added here follow those of the user and session repairers that run
        /// earlier.
        /// </summary>
        public void Repair(ref List<string> actions, ref List<string> errors)
        {
            this.RepairPatientCategoryTable(ref actions, ref errors); // must do this before patienttable
            this.RepairPatientDataTable(ref actions, ref errors); // must do this before patienttable
            this.RepairPatientPatientIdentificationTable(ref actions, ref errors);
            this.ReapairPatientNoInPatientTable(ref actions, ref errors); // must do this before patienttable
            this.RepairPatientGuidInPatientTable(ref actions, ref errors);
            this.RepairCreateDateInPatientTable(ref actions, ref errors);
            this.RepairUserIDInPatientTable(ref actions, ref errors);
            this.RepairGenderInPatientTable(ref actions, ref errors);
            this.RepairBirthDateInPatientTable(ref actions, ref errors);
            this.RepairPatientSetupInPatientSetupTable(ref actions, ref errors);
            this.RepairPatientCommentTable(ref actions, ref errors);
        }
        
        private void ReapairPatientNoInPatientTable(ref List<string> actions, ref List<string> errors)
        {
            // The label is added only after ExecuteNonQuery returns, so a statement that throws
            // leaves no entry for this step.
            this._sqlAccess.ExecuteNonQuery(Queries.PatientQueries.FixPatientNoInPatientTableQuery());
            actions.Add("PatientNo in PatientTable");
        }

        private void RepairPatientGuidInPatientTable(ref List<string> actions, ref List<string> errors)
        {
            this._sqlAccess.ExecuteNonQuery(Queries.PatientQueries.FixPatientGuidInPatientTableQuery());
            actions.Add("PatientGUID in PatientTable");
        }

        private void RepairCreateDateInPatientTable(ref List<string> actions, ref List<string> errors)
        {
            this._sqlAccess.ExecuteNonQuery(Queries.PatientQueries.FixCreateDateInPatientTableQuery());
            actions.Add("CreateDate in PatientTable");
        }

        private void RepairUserIDInPatientTable(ref List<string> actions, ref List<string> errors)
        {
            this._sqlAccess.ExecuteNonQuery(Queries.PatientQueries.FixUserIDInPatientTableQuery());
            actions.Add("UserID in PatientTable");
        }

        private void RepairGenderInPatientTable(ref List<string> actions, ref List<string> errors)
        {
            this._sqlAccess.ExecuteNonQuery(Queries.PatientQueries.FixGenderInPatientTableQuery());
            actions.Add("Gender in PatientTable");
        }

        private void RepairBirthDateInPatientTable(ref List<string> actions, ref List<string> errors)
        {
            this._sqlAccess.ExecuteNonQuery(Queries.PatientQueries.FixBirthDateInPatientTableQuery());
            actions.Add("BirthDate in PatientTable");
        }

        /// <summary>
        /// The query repairs the PatientNo column of the PatientSetup table, which is what the
        /// recorded label names.
        /// </summary>
        private void RepairPatientSetupInPatientSetupTable(ref List<string> actions, ref List<string> errors)
        {
            this._sqlAccess.ExecuteNonQuery(Queries.PatientSetupQueries.FixPatientNoInPatientSetupTableQuery());
            actions.Add("PatientNo in PatientSetupTable");
        }

        private void RepairPatientCommentTable(ref List<string> actions, ref List<string> errors)
        {
            this._sqlAccess.ExecuteNonQuery(Queries.PatientCommentQueries.FixPatientNoInPatientCommentTableQuery());
            actions.Add("PatientNo in PatientCommentTable");
        }

        /// <summary>
        /// Runs four statements and adds no action label. The duplicate delete runs last, after the
        /// PatNo, Category and CreateDate statements, so it sees the repaired values.
        /// </summary>
        private void RepairPatientCategoryTable(ref List<string> actions, ref List<string> errors)
        {
            this._sqlAccess.ExecuteNonQuery(Queries.PatientCategoryQueries.FixPatNoInPatientCategoryTableQuery());
            this._sqlAccess.ExecuteNonQuery(Queries.PatientCategoryQueries.FixCategoryInPatientCategoryTableQuery());
            this._sqlAccess.ExecuteNonQuery(Queries.PatientCategoryQueries.FixCreateDateInPatientCategoryTableQuery());
            this._sqlAccess.ExecuteNonQuery(Queries.PatientCategoryQueries.DelDupRowsInPatientCategoryTableQuery());
        }

        /// <summary>
        /// Repairs each PatientData column, then deletes duplicates, passing the delete a column
        /// list that matches the table's actual schema.
        /// </summary>
        private void RepairPatientDataTable(ref List<string> actions, ref List<string> errors)
        {
            // Reads the real column names so that each of the three optional columns is listed
            // only where the table has it.
            var columns = this._sqlAccess.GetTableColumns("PatientData");
            // Builds the list by plain concatenation: sixteen bracketed names, each but the last
            // followed by a comma. Optional names added below must therefore bring their own
            // leading comma.
            var columnNames = "";
            columnNames += " [PatientNo],";
            columnNames += " [DataName],";
            columnNames += " [DataValue],";
            columnNames += " [ReadOnly],";
            columnNames += " [InitiallyExpanded],";
            columnNames += " [Hidden],";
            columnNames += " [TranslationID],";
            columnNames += " [NoTranslationID],";
            columnNames += " [Style],";
            columnNames += " [UnitsID],";
            columnNames += " [NoUnitsID],";
            columnNames += " [Max],";
            columnNames += " [NoMax],";
            columnNames += " [Min],";
            columnNames += " [NoMin],";
            columnNames += " [Count]";

            // Example: a table with CreateDate and UserID but no CreateTime yields '... [NoMin],
            // [Count],[CreateDate],[UserID]'.
            if (columns.Contains("CreateDate"))            
                columnNames += ",[CreateDate]";
            if (columns.Contains("CreateTime"))            
                columnNames += ",[CreateTime]";
            if (columns.Contains("UserID"))            
                columnNames += ",[UserID]";


            // The column list was taken from the schema before these statements run. All eighteen
            // column statements finish before the duplicate delete, so it works on repaired
            // values.
            this._sqlAccess.ExecuteNonQuery(Queries.PatientDataQueries.FixPatientNoInPatientDataTableQuery());
            this._sqlAccess.ExecuteNonQuery(Queries.PatientDataQueries.FixDataNameInPatientDataTableQuery());
            this._sqlAccess.ExecuteNonQuery(Queries.PatientDataQueries.FixReadOnlyInPatientDataTableQuery());
            this._sqlAccess.ExecuteNonQuery(Queries.PatientDataQueries.FixInitiallyExpandedInPatientDataTableQuery());
            this._sqlAccess.ExecuteNonQuery(Queries.PatientDataQueries.FixHiddenInPatientDataTableQuery());
            this._sqlAccess.ExecuteNonQuery(Queries.PatientDataQueries.FixTranslationIDInPatientDataTableQuery());
            this._sqlAccess.ExecuteNonQuery(Queries.PatientDataQueries.FixNoTranslationIDInPatientDataTableQuery());
            this._sqlAccess.ExecuteNonQuery(Queries.PatientDataQueries.FixStyleInPatientDataTableQuery());
            this._sqlAccess.ExecuteNonQuery(Queries.PatientDataQueries.FixUnitsIDInPatientDataTableQuery());
            this._sqlAccess.ExecuteNonQuery(Queries.PatientDataQueries.FixNoUnitsIDInPatientDataTableQuery());
            this._sqlAccess.ExecuteNonQuery(Queries.PatientDataQueries.FixMaxInPatientDataTableQuery());
            this._sqlAccess.ExecuteNonQuery(Queries.PatientDataQueries.FixNoMaxInPatientDataTableQuery());
            this._sqlAccess.ExecuteNonQuery(Queries.PatientDataQueries.FixMinInPatientDataTableQuery());
            this._sqlAccess.ExecuteNonQuery(Queries.PatientDataQueries.FixNoMinInPatientDataTableQuery());
            this._sqlAccess.ExecuteNonQuery(Queries.PatientDataQueries.FixCountInPatientDataTableQuery());
            this._sqlAccess.ExecuteNonQuery(Queries.PatientDataQueries.FixDateInPatientDataTableQuery());
            this._sqlAccess.ExecuteNonQuery(Queries.PatientDataQueries.FixTimeInPatientDataTableQuery());
            this._sqlAccess.ExecuteNonQuery(Queries.PatientDataQueries.FixUserIDInPatientDataTableQuery());

            // This is the only statement that depends on the column list built above, and it
            // receives that text unchanged.
            this._sqlAccess.ExecuteNonQuery(Queries.PatientDataQueries.DeleteDuplicatesQuery(columnNames));

            // One label covers all nineteen statements for this table.
            actions.Add("PatientData");
        }

        /// <summary>
        /// Eight column statements for the PatientIdentification table, run in a fixed order; like
        /// the category step, it adds no label.
        /// </summary>
        private void RepairPatientPatientIdentificationTable(ref List<string> actions, ref List<string> errors)
        {
            this._sqlAccess.ExecuteNonQuery(Queries.PatientIDQueries.FixPatientNoInPatientIdentificationTableQuery());
            this._sqlAccess.ExecuteNonQuery(Queries.PatientIDQueries.FixIDValueInPatientIdentificationTableQuery());
            this._sqlAccess.ExecuteNonQuery(Queries.PatientIDQueries.FixIDTypeInPatientIdentificationTableQuery());
            this._sqlAccess.ExecuteNonQuery(Queries.PatientIDQueries.FixVisitIDInPatientIdentificationTableQuery());
            this._sqlAccess.ExecuteNonQuery(Queries.PatientIDQueries.FixNoVisitIDInPatientIdentificationTableQuery());
            this._sqlAccess.ExecuteNonQuery(Queries.PatientIDQueries.FixCreateDateInPatientIdentificationTableQuery());
            this._sqlAccess.ExecuteNonQuery(Queries.PatientIDQueries.FixCreateTimeInPatientIdentificationTableQuery());
            this._sqlAccess.ExecuteNonQuery(Queries.PatientIDQueries.FixUserIDInPatientIdentificationTableQuery());
        }
    }
}
