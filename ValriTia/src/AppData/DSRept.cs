/*
 * The bill's data for printing and the PDF: SalesInvoice holds the bill lines with the columns,
 * types and order of SalesReg's BillingInfo (rows are copied by ItemArray), InvoiceHeader the
 * patient, bill number, doctor and date, and BusinessDetails the shop's details.
 */
using System.Data;

namespace ValriTia.AppData
{
    public class DSRept : DataSet
    {
        public DSRept()
        {
            this.DataSetName = "DSRept";
            DataTable lines = this.Tables.Add("SalesInvoice");
            lines.Columns.Add("Product", typeof(string));
            lines.Columns.Add("BatchNo", typeof(string));
            lines.Columns.Add("ExpiryD", typeof(string));
            lines.Columns.Add("Bill", typeof(int));
            lines.Columns.Add("Qty", typeof(int));
            lines.Columns.Add("Rate", typeof(decimal));
            lines.Columns.Add("Disc", typeof(decimal));
            lines.Columns.Add("NetRate", typeof(decimal));
            lines.Columns.Add("Amt", typeof(decimal));
            lines.Columns.Add("Status", typeof(string));
            lines.Columns.Add("StateGST", typeof(decimal));
            lines.Columns.Add("CenterGST", typeof(decimal));
            lines.Columns.Add("BatchID", typeof(int));
            lines.Columns.Add("H1Drug", typeof(string));
            lines.Columns.Add("TaxAmt", typeof(decimal));
            lines.Columns.Add("TotalTax", typeof(decimal));
            lines.Columns.Add("Packing", typeof(string));
            lines.Columns.Add("PKID", typeof(int));

            AddTextTable("InvoiceHeader", "PatientName", "BillNo", "DoctorName", "InvoiceDate");
            AddTextTable("BusinessDetails", "BusName", "BusAddr", "BusLogo", "RegistNo", "DLNo", "BusPhone", "BusMobile", "GSTNo");
        }

        private void AddTextTable(string tableName, params string[] columnNames)
        {
            DataTable table = this.Tables.Add(tableName);
            foreach (string columnName in columnNames)
            {
                table.Columns.Add(columnName, typeof(string));
            }
        }
    }
}
