/*
 * Checks DataContractSupport's conversions between stored objects and their data contract models,
 * and MobileUtility's mapping of -1 to null. Each test converts one way, changes the source or the
 * model, converts back and compares.
 */
using System;
using System.Collections.Generic;
using NoahDataObjects;
using NoahServerCore.Mobile;
using NoahServerPublic.Model;
using Xunit;

namespace NoahServerCore.Tests
{
    public class DataContractSupportTests
    {
        /// <summary>
        /// A fast view goes out as its data contract (dates as transport strings, its own copy of
        /// the data) and comes back the same.
        /// </summary>
        [Fact]
        public void AFastViewComesBackFromItsDataContract()
        {
            // The sub-second ticks from UtcNow must also survive the round trip through the
            // contract's date strings.
            var fastView = new FastView { CreateDate = new DateTime( 2026, 3, 1, 8, 30, 0, DateTimeKind.Utc ), LastModifiedDate = DateTime.UtcNow, Format = FastView.DataFormat.Rtf, Version = 3, Data = new byte[] { 1, 2 } };
            NoahFastViewModel model = DataContractSupport.CreateFromNoah4FastView( fastView );
            // Changing the source after conversion must not show in the result, so the model holds
            // its own copy of Data.
            fastView.Data[0] = 9;
            FastView back = DataContractSupport.CreateFromNoahFastViewModel( model );
            Assert.Equal( fastView.CreateDate, back.CreateDate );
            Assert.Equal( fastView.LastModifiedDate, back.LastModifiedDate );
            Assert.Equal( FastView.DataFormat.Rtf, back.Format );
            Assert.Equal( new byte[] { 1, 2 }, back.Data );
            // A model with no dates gives DateTime.MinValue for CreateDate.
            Assert.Equal( DateTime.MinValue, DataContractSupport.CreateFromNoahFastViewModel( new NoahFastViewModel() ).CreateDate );
        }

        /// <summary>
        /// The database's -1 stands for null both ways.
        /// </summary>
        [Fact]
        public void MinusOneStandsForNull()
        {
            Assert.Null( MobileUtility.ToNullableInt( -1 ) );
            Assert.Equal( 0, MobileUtility.ToNullableInt( 0 ) );
            Assert.Equal( -1, MobileUtility.ToInt( null ) );
            Assert.Null( MobileUtility.ToNullableBool( -1 ) );
            Assert.False( MobileUtility.ToNullableBool( 0 ) );
            Assert.True( MobileUtility.ToNullableBool( 1 ) );
            // Active-patient flags map to short, with null becoming -1 and true becoming 1.
            Assert.Equal( (short)-1, MobileUtility.ToShortActivePatient( null ) );
            Assert.Equal( (short)1, MobileUtility.ToShortActivePatient( true ) );
        }

        /// <summary>
        /// A patient's contract carries only the permitted fields, and an update writes only those
        /// into the stored patient.
        /// </summary>
        [Fact]
        public void OnlyThePermittedPatientFieldsGoBothWays()
        {
            var stored = new NoahDataObjects.Patient { m_intN_PatientID = 4, PatientGuid = Guid.NewGuid(), FirstName = "Ada", LastName = "Lovelace", DateOfBirth = new DateTime( 1815, 12, 10 ), TestPatient = 1 };
            // Only the last name column is permitted.
            var fields = new List<PatientDemographicFielsPermission> { new PatientDemographicFielsPermission { FieldName = NoahDataObjects.Patient.colLAST_NAME } };

            NoahPatientModel model = DataContractSupport.CreateFromNoah4Patient( stored, fields );
            // Id and PatientGuid are carried regardless of the permissions, while the unpermitted
            // FirstName and BirthDate stay null.
            Assert.Equal( new object[] { 4, stored.PatientGuid, "Lovelace", null, null }, new object[] { model.Id, model.PatientGuid, model.LastName, model.FirstName, model.BirthDate } );
            // With no permission list every field is carried, and the birth date is written in
            // round-trip form with seven fractional second digits and no zone.
            Assert.Equal( "1815-12-10T00:00:00.0000000", DataContractSupport.CreateFromNoah4Patient( stored, null ).BirthDate );

            model.LastName = "King";
            model.FirstName = "Augusta";
            // Only LastName is permitted, so the new last name is taken while the first name,
            // birth date and test flag keep their stored values.
            NoahDataObjects.Patient updated = DataContractSupport.CreateFromNoahPatientModel( model, stored, fields );
            Assert.Equal( new object[] { "King", "Ada", new DateTime( 1815, 12, 10 ), 1 }, new object[] { updated.LastName, updated.FirstName, updated.DateOfBirth, updated.TestPatient } );
        }
    }
}
