using System;
using System.Collections.Generic;
using NoahServerCore.Mobile;
using NoahServerPublic.Model;
using Xunit;

namespace NoahServerCore.Tests
{
    public class DataContractSupportTests
    {
        /// <summary>
        /// A patient's contract carries only the permitted fields, and an update writes only those
        /// into the stored patient.
        /// </summary>
        [Fact]
        public void OnlyThePermittedPatientFieldsGoBothWays()
        {
            var stored = new NoahDataObjects.Patient { m_intN_PatientID = 4, PatientGuid = Guid.NewGuid(), FirstName = "Ada", LastName = "Lovelace", DateOfBirth = new DateTime( 1815, 12, 10 ), TestPatient = 1 };
            var fields = new List<PatientDemographicFielsPermission> { new PatientDemographicFielsPermission { FieldName = NoahDataObjects.Patient.colLAST_NAME } };

            NoahPatientModel model = DataContractSupport.CreateFromNoah4Patient( stored, fields );
            Assert.Equal( new object[] { 4, stored.PatientGuid, "Lovelace", null, null }, new object[] { model.Id, model.PatientGuid, model.LastName, model.FirstName, model.BirthDate } );
            Assert.Equal( "1815-12-10T00:00:00.0000000", DataContractSupport.CreateFromNoah4Patient( stored, null ).BirthDate );

            model.LastName = "King";
            model.FirstName = "Augusta";
            NoahDataObjects.Patient updated = DataContractSupport.CreateFromNoahPatientModel( model, stored, fields );
            Assert.Equal( new object[] { "King", "Ada", new DateTime( 1815, 12, 10 ), 1 }, new object[] { updated.LastName, updated.FirstName, updated.DateOfBirth, updated.TestPatient } );
        }
    }
}
