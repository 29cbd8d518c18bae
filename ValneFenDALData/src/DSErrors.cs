using System.Data;

namespace ValneFen.DAL.Data
{
    //the error log kept in CaExceptNC.xml when the database cannot be written: one table ErrorLog
    public class DSErrors : DataSet
    {
        public DSErrors()
        {
            this.DataSetName = "DSErrors";
            DataTable errTable = this.Tables.Add("ErrorLog");
            foreach (string colName in new string[] { "RecID", "PageName", "MethodName", "ExpSrc", "ExpMsg", "UserName", "ErrDt" })
            {
                errTable.Columns.Add(colName, typeof(string));
            }
        }
    }
}
