using System;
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
            var fastView = new FastView { CreateDate = new DateTime( 2026, 3, 1, 8, 30, 0, DateTimeKind.Utc ), LastModifiedDate = DateTime.UtcNow, Format = FastView.DataFormat.Rtf, Version = 3, Data = new byte[] { 1, 2 } };
            NoahFastViewModel model = DataContractSupport.CreateFromNoah4FastView( fastView );
            fastView.Data[0] = 9;
            FastView back = DataContractSupport.CreateFromNoahFastViewModel( model );
            Assert.Equal( fastView.CreateDate, back.CreateDate );
            Assert.Equal( fastView.LastModifiedDate, back.LastModifiedDate );
            Assert.Equal( FastView.DataFormat.Rtf, back.Format );
            Assert.Equal( new byte[] { 1, 2 }, back.Data );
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
            Assert.Equal( (short)-1, MobileUtility.ToShortActivePatient( null ) );
            Assert.Equal( (short)1, MobileUtility.ToShortActivePatient( true ) );
        }
    }
}
