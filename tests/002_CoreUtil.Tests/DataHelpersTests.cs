/*
 * Checks the SQLUtilityCE conversions between database values and .NET values, and what
 * NoahHttpException keeps of a response.
 */
using System;
using System.Collections.Generic;
using CoreHelper;
using Xunit;

namespace CoreUtil.Tests
{
    public class DataHelpersTests
    {
        [Fact]
        public void DatabaseNullsReadAsDefaultsAndAreWrittenBack()
        {
            // DBNull gives the default passed in, 7; a long 42 reads as the int 42.
            Assert.Equal(7, SQLUtilityCE.GetDataAsInt(DBNull.Value, 7));
            Assert.Equal(42, SQLUtilityCE.GetDataAsInt(42L));
            Assert.Null(SQLUtilityCE.GetDataAsNullableGUID(DBNull.Value));
            Assert.False(SQLUtilityCE.GetDataAsBoolean(null));

            Assert.Equal(DBNull.Value, SQLUtilityCE.GetSQLData((string)null));
            // DateTime.MinValue is written as DBNull, unless GetSQLDataNotNull is used, which
            // gives MinSqlDate instead.
            Assert.Equal(DBNull.Value, SQLUtilityCE.GetSQLData(DateTime.MinValue));
            Assert.Equal(SQLUtilityCE.MinSqlDate, SQLUtilityCE.GetSQLDataNotNull(DateTime.MinValue));
        }

        [Fact]
        public void HttpExceptionKeepsTheWholeResponseAndRefusesNoHeaders()
        {
            string response = new string('x', 600);
            var e = new NoahHttpException("Failed", 404, response, new Dictionary<string, IEnumerable<string>>(), null);

            Assert.Equal(404, e.StatusCode);
            Assert.Equal(response, e.Response);
            // The 600-character response stays whole in Response, while Message holds no run of
            // 513 of its characters.
            Assert.DoesNotContain(new string('x', 513), e.Message);
            Assert.Throws<ArgumentNullException>(() => new NoahHttpException("Failed", 500, "", null, null));
        }
    }
}
