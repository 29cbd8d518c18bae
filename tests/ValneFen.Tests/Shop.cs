/*
 * Test helpers that open a private copy of the shipped database and replay the data-layer calls
 * the windows make for purchases, distributors, bill lines and sales. Open gives every test its
 * own folder and file, so tests never share state. BuyNew stocks a product, and BillingInfo builds
 * the bill table that AddLine fills. Sell chains these steps into one saved invoice. Helper saves
 * that fail throw, so a broken setup stops the calling test.
 */
using System;
using System.Data;
using System.IO;
using ValneFen.DAL.Data;

namespace ValneFen.Tests
{
    //a fresh copy of the shipped database per test, opened as the windows open it
    internal static class Shop
    {
        public static DBSQL Open()
        {
            return Open(out _);
        }

        /// <summary>
        /// Copies the database from the test output folder into a unique temporary folder and
        /// passes both the file and its folder to DBSQL.
        /// </summary>
        public static DBSQL Open(out string folder)
        {
            folder = Path.Combine(Path.GetTempPath(), "vf-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string dbFile = Path.Combine(folder, "PelmenexMp.sya");
            File.Copy(Path.Combine(AppContext.BaseDirectory, "PelmenexMp.sya"), dbFile);
            return new DBSQL(dbFile, folder);
        }

        //PurchaseReg.btnAdd_Click for a new product: empty code, IsNewProd "Y", the expiry as the date picker's text
        public static string BuyNew(DBSQL db, string product, string batch, int qty, decimal mrp, DateTime expiry, int distId)
        {
            // Purchase rate, total and tax are all derived from the MRP at 12%: for 20 units at 50
            // the rate is 56, the total 1120 and the tax 6.
            Assert(db.CreatePurchase("", batch, qty, mrp, 0, 6, 6, mrp * 1.12m, qty * mrp * 1.12m, expiry.ToShortDateString(), mrp * 0.12m,
                distId, "ADMIN", "Y", product, "10 TAB", "N", "ACME PHARMA", "Purchase added", "New Product", "10", "PO-1"));
            // The code is read back by name from the first match, so a name matching several
            // products would return the first one's code.
            return db.SearchMedicines(product).Rows[0]["PCode"].ToString();
        }

        public static int NewDistributor(DBSQL db)
        {
            return db.addDistributor("Medi Supply", "9800000001", "orders@medisupply.in", "Medi Supply Co", "9800000001");
        }

        //SalesReg's BillingInfo columns, in the order the data layer reads them by position
        public static DataTable BillingInfo()
        {
            // The 18 columns are filled by position in AddLine and Sell, so adding or moving one
            // shifts every value after it.
            DataTable bill = new DataTable();
            bill.Columns.Add("Product", typeof(string));
            bill.Columns.Add("BatchNo", typeof(string));
            bill.Columns.Add("ExpiryD", typeof(string));
            bill.Columns.Add("Bill", typeof(int));
            bill.Columns.Add("Qty", typeof(int));
            foreach (string name in new[] { "Rate", "Disc", "NetRate", "Amt" }) bill.Columns.Add(name, typeof(decimal));
            bill.Columns.Add("Status", typeof(string));
            bill.Columns.Add("StateGST", typeof(decimal));
            bill.Columns.Add("CenterGST", typeof(decimal));
            bill.Columns.Add("BatchID", typeof(int));
            bill.Columns.Add("H1Drug", typeof(string));
            bill.Columns.Add("TaxAmt", typeof(decimal));
            bill.Columns.Add("TotalTax", typeof(decimal));
            bill.Columns.Add("Packing", typeof(string));
            bill.Columns.Add("PKID", typeof(int));
            return bill;
        }

        //a bill line as PopMedicines hands a picked batch to SalesReg: SearchMedicines, then SearchBatches
        public static void AddLine(DBSQL db, DataTable bill, string product, int qty, decimal disc)
        {
            DataRow med = db.SearchMedicines(product).Rows[0];
            DataRow batch = db.SearchBatches(med["PCode"].ToString()).Rows[0];
            decimal rate = Convert.ToDecimal(med["MRP"]);
            decimal tax = rate * (Convert.ToDecimal(med["StateGST"]) + Convert.ToDecimal(med["CenterGST"])) / 100;
            // The discount comes off the rate only, not the tax: at rate 50, 12% tax and a 2.5%
            // discount, 50 + 6 - 1.25 = 54.75.
            decimal net = rate + tax - rate * disc / 100;
            // The batch's PKID fills the BatchID column, while the PKID column gets the line's
            // 1-based position.
            bill.Rows.Add(med["PName"], batch["BatchNo"], batch["ExpDt"], 0, qty, rate, disc, net, net * qty, "NEW",
                med["StateGST"], med["CenterGST"], batch["PKID"], "N", tax, tax * qty, med["Packing"], bill.Rows.Count + 1);
        }

        //SalesReg.saveInvoice for one line of a product bought beforehand; returns the bill number
        public static string Sell(DBSQL db, string product, int qty, string custId, string docId, decimal disc = 0)
        {
            string billNo = db.getNewInvoiceNo();
            DataTable bill = BillingInfo();
            AddLine(db, bill, product, qty, disc);
            // A trailing row with an empty batch number is added; the Compute filters below leave
            // it out of the totals.
            bill.Rows.Add("", "", "", 0, 1, 0, 0, 0, 0, "NEW", 0, 0, 0, "N", 0, 0, "", 2);
            decimal total = (decimal)bill.Compute("SUM(Amt)", "BatchNo <> ''");
            decimal tax = (decimal)bill.Compute("SUM(TotalTax)", "BatchNo <> ''");
            Assert(db.CreateInvoice(billNo, custId, docId, qty.ToString(), tax, total, "OTC", "CASH", "ADMIN", "Invoice Header",
                "Invoice - " + billNo + " created", bill));
            return billNo;
        }

        //an exception as the windows catch it: thrown, so that its Source is set
        public static Exception Thrown(string message)
        {
            // The exception is returned from its catch block instead of being built with new
            // alone.
            try { throw new InvalidOperationException(message); }
            catch (Exception ex) { return ex; }
        }

        /// <summary>
        /// Turns a false result from a save into an exception, so the test using the helper fails
        /// at the save.
        /// </summary>
        private static void Assert(bool ok)
        {
            if (!ok) throw new InvalidOperationException("the save failed");
        }
    }
}
