/*
 * Checks that errors written directly to CaExceptNC.xml by LogErrorInXML come back from
 * getErrorLogFromXML in the order they were written.
 */
using System;
using System.Data;
using System.IO;
using ValneFen.DAL.Data;
using Xunit;

namespace ValneFen.Tests
{
    public class ErrorLogXmlTests
    {
        //job 37, XML tab: errors logged in CaExceptNC.xml are read back by getErrorLogFromXML
        [Fact]
        public void LoggedXmlErrorsAreReadBack()
        {
            string folder = Path.Combine(Path.GetTempPath(), "vf-xml-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            DBSQL objDB = new DBSQL(Path.Combine(folder, "none.sya"), folder);
            objDB.LogErrorInXML(Shop.Thrown("first failure"), "SalesReg", "btnSave_Click", "clerk", folder);
            objDB.LogErrorInXML(Shop.Thrown("second failure"), "PurchaseReg", "btnSave_Click", "clerk", folder);

            DataTable errors = objDB.getErrorLogFromXML();

            Assert.Equal(2, errors.Rows.Count);
            Assert.Equal("first failure", errors.Rows[0]["ExpMsg"]);
            // The page name is stored in upper case. RecID, a string column of DSErrors, numbers
            // the rows from 1, so the second entry is "2".
            Assert.Equal("PURCHASEREG", errors.Rows[1]["PageName"]);
            Assert.Equal("2", errors.Rows[1]["RecID"]);
        }
    }
}
