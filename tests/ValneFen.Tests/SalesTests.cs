/*
 * Exercises the sales side of the data layer against a fresh database copy per test: billing, held
 * bills, returns, sales searches, daily and monthly totals and top-ten rankings. Each test starts
 * from Stocked, which buys one product, and then sells through Shop.Sell or builds a bill with
 * Shop.BillingInfo and Shop.AddLine. Stock levels, next invoice numbers and report rows are read
 * back to check each step. Several tests also blank a line's expiry so that a save fails, and then
 * check that the failed save changed nothing.
 */
using System;
using System.Data;
using System.Linq;
using ValneFen.DAL.Data;
using Xunit;

namespace ValneFen.Tests
{
    public class SalesTests
    {
        /// <summary>
        /// Opens a new database and buys 20 units of one product at MRP 50 into batch B1, so every
        /// test starts from a stock of 20; the distributor ID is handed out for further purchases.
        /// </summary>
        private static DBSQL Stocked(out int distId)
        {
            DBSQL db = Shop.Open();
            distId = Shop.NewDistributor(db);
            Shop.BuyNew(db, "PARACETAMOL 500", "B1", 20, 50m, DateTime.Today.AddDays(200), distId);
            return db;
        }

        /// <summary>
        /// Reads the quantity of the first batch of the first product matching the name; the cast
        /// to long means the Qty column comes back as a 64-bit integer.
        /// </summary>
        private static long Stock(DBSQL db, string product)
        {
            return (long)db.SearchBatches(db.SearchMedicines(product).Rows[0]["PCode"].ToString()).Rows[0]["Qty"];
        }

        //job 6: SalesReg registers the patient and doctor, sells a picked batch, lowers its stock and adds reward points
        [Fact]
        public void NewSaleLowersStockAndEarnsPoints()
        {
            DBSQL db = Stocked(out _);
            // The first bill number on a fresh database is V000000001, and the number only moves
            // on once an invoice is saved.
            Assert.Equal("V000000001", db.getNewInvoiceNo());
            Assert.Equal("OTC", db.getSalesTypes().Rows[0]["SaleTypeID"]);
            Assert.Equal("CASH", db.getPaymentTypes().Rows[0]["PayTypeID"]);
            Assert.Equal("A4PLAINPAPER", db.getInvoicePaperType());

            // The phone number is looked up before it is added, showing the fresh copy has no such
            // customer.
            Assert.Equal(0, db.getCustDetail("9822222222").Rows.Count);
            int custId = db.addCustomer("9822222222", "Meera Shah", "2 Lake View", 0);
            Assert.True(db.UpdateCustomer("9822222222", "Meera Shah", "3 Lake View", 0));
            Assert.Equal("3 Lake View", db.getCustDetail("9822222222").Rows[0]["custAddr"]);
            Assert.Equal(0, db.getDoctors("Rao", "F").Rows.Count);
            int docId = db.addDoctor("Dr. Rao", "City Hospital");
            Assert.True(db.UpdateDoctor("Dr. Rao", "Lake Hospital", docId.ToString()));
            // The search is case-insensitive, and with "T" the name comes back upper-cased and
            // joined with the updated hospital after a leading part.
            Assert.EndsWith(" - DR. RAO - Lake Hospital", db.getDoctors("rao", "T").Rows[0]["DocName"].ToString());

            string billNo = Shop.Sell(db, "para", 3, custId.ToString(), docId.ToString());

            Assert.Equal("V000000001", billNo);
            // 20 bought minus 3 sold leaves 17.
            Assert.Equal(17, Stock(db, "PARACETAMOL"));
            Assert.Equal("V000000002", db.getNewInvoiceNo());
            DataRow line = db.getDSRbyBillNo(billNo).Rows.Cast<DataRow>().Single();
            // 168 is 3 units at a net rate of 56: rate 50 plus 12% tax of 6, with no discount.
            Assert.Equal(168.0, (double)line["Amount"], 6);
            Assert.Equal(DateTime.Today.AddDays(200).ToString("dd-MM-yyyy"), line["Expiry"]);

            // Points are added by a separate call after the sale, not by CreateInvoice.
            Assert.True(db.UpdateCustRewardPoints(custId, 8, billNo, 168m, "ADMIN", "8 Points added to customer ID " + custId));
            Assert.Equal(8, db.getCustRewardPoints(custId));

            //a bill whose second line cannot be saved leaves no header, no line, no stock change and the same next number
            DataTable bill = Shop.BillingInfo();
            Shop.AddLine(db, bill, "PARACETAMOL", 1, 0);
            Shop.AddLine(db, bill, "PARACETAMOL", 1, 0);
            // A blank expiry on the second line makes CreateInvoice fail after the first line
            // would already have been written.
            bill.Rows[1]["ExpiryD"] = "";
            Assert.False(db.CreateInvoice("V000000002", custId.ToString(), docId.ToString(), "2", 12m, 112m, "OTC", "CASH", "ADMIN", "Invoice Header", "Invoice - V000000002 created", bill));
            Assert.Equal(0, db.SearchInvoices("INVOICE", "V000000002").Rows.Count);
            Assert.Equal(0, db.getDSRbyBillNo("V000000002").Rows.Count);
            Assert.Equal(17, Stock(db, "PARACETAMOL"));
            // The failed save consumes no number, so the next bill still gets V000000002.
            Assert.Equal("V000000002", db.getNewInvoiceNo());
        }

        //job 9: SalesReg holds a bill with a fractional discount; popDrafts lists it; it reopens line for line and is closed by its sale
        [Fact]
        public void HeldBillReopensLineForLine()
        {
            DBSQL db = Stocked(out _);
            int custId = db.addCustomer("9822222222", "Meera Shah", "", 0);
            string billNo = db.getNewInvoiceNo();
            DataTable bill = Shop.BillingInfo();
            // With a 2.5% discount on 50 and tax of 6, the net rate is 56 - 1.25 = 54.75, and the
            // amount for 2 units is 109.5.
            Shop.AddLine(db, bill, "PARACETAMOL", 2, 2.5m);

            Assert.True(db.CreateDraft(billNo, "9822222222", custId.ToString(), "0", 2, "DRAFT", "ADMIN", "Draft added", "Draft saved for Invoice No " + billNo, bill));

            DataRow listed = db.getDraftsList().Rows.Cast<DataRow>().Single();
            Assert.Equal(billNo, listed["InvoiceNo"]);
            Assert.Equal("9822222222", db.getDraftHeaderDetails(billNo).Rows[0]["CustPhone"]);
            DataRow line = db.getDraftDetails(billNo).Rows.Cast<DataRow>().Single();
            DataRow held = bill.Rows[0];
            Assert.Equal(held["BatchNo"], line["BatchNo"]);
            Assert.Equal(held["ExpiryD"], line["ExpiryD"]);
            // Discount and amount come back from the draft tables as doubles, hence the
            // conversions from the decimals held in the bill.
            Assert.Equal(2.5, line["Disc"]);
            Assert.Equal((double)(decimal)held["Amt"], (double)line["Amt"], 6);

            // Marking the draft closed drops it from the list that popDrafts shows.
            Assert.True(db.UpdateDraftStatus(billNo));
            Assert.Equal(0, db.getDraftsList().Rows.Count);

            //a held bill whose line cannot be saved is not listed
            bill.Rows[0]["ExpiryD"] = "";
            Assert.False(db.CreateDraft(db.getNewInvoiceNo(), "9822222222", custId.ToString(), "0", 2, "DRAFT", "ADMIN", "Draft added", "Draft saved", bill));
            Assert.Equal(0, db.getDraftsList().Rows.Count);
        }

        //job 10: SalesReturn finds the sale (a discounted one) by phone and by bill number and puts the returned stock back
        [Fact]
        public void SalesReturnPutsStockBack()
        {
            DBSQL db = Stocked(out _);
            int custId = db.addCustomer("9822222222", "Meera Shah", "", 0);
            // Five units sold at a 2.5% discount leave 15 in stock.
            string billNo = Shop.Sell(db, "PARACETAMOL", 5, custId.ToString(), "0", 2.5m);

            Assert.Equal(billNo, db.SearchInvoices("PHONE", "9822222222").Rows[0]["BillNo"]);
            // The bill number is given in lower case, so the INVOICE search matches regardless of
            // case.
            DataTable sale = db.SearchInvoices("INVOICE", billNo.ToLower());
            Assert.Single(sale.Rows);
            string returnNo = db.getNewInvoiceNo();
            DataTable lines = db.getSRInvoicesItems(sale.Rows[0]["BillNo"].ToString());
            lines.Rows[0]["QtyReturned"] = 2;
            // The returned amount is two units at the net rate stored for the sale line.
            lines.Rows[0]["Amount"] = 2 * Convert.ToDecimal(lines.Rows[0]["NetRate"]);

            Assert.True(db.CreateInvoiceReturn(returnNo, sale.Rows[0]["CustID"].ToString(), "2", 0m, 112m, "ADMIN", "Invoice Return",
                "Invoice Return - " + returnNo + " created for total Items 2", lines));

            // 15 left after the sale plus the 2 returned gives 17.
            Assert.Equal(17, Stock(db, "PARACETAMOL"));
            DataRow ret = db.getDSRbyCustomer(custId, "Y").Rows.Cast<DataRow>().Single(r => r["TransType"].ToString() == "R");
            // The return is recorded with transaction type R and its total stored as a negative
            // amount.
            Assert.Equal(-112.0, ret["TotalAmt"]);

            //a return whose line cannot be saved puts no stock back and is not recorded
            lines.Rows[0]["Expiry"] = "";
            // The same lines with a blank expiry must fail as a whole, leaving stock at 17 and
            // still only one R row.
            Assert.False(db.CreateInvoiceReturn(db.getNewInvoiceNo(), sale.Rows[0]["CustID"].ToString(), "2", 0m, 112m, "ADMIN", "Invoice Return", "Invoice Return", lines));
            Assert.Equal(17, Stock(db, "PARACETAMOL"));
            Assert.Single(db.getDSRbyCustomer(custId, "Y").Rows.Cast<DataRow>(), r => r["TransType"].ToString() == "R");
        }

        //job 11: SalesSearch over the last 30 days finds today's bill, so do the customer and doctor searches; popDetails shows its lines
        [Fact]
        public void SalesSearchFindsTodaysBill()
        {
            DBSQL db = Stocked(out _);
            int custId = db.addCustomer("9822222222", "Meera Shah", "", 0);
            int docId = db.addDoctor("Dr. Rao", "");
            string billNo = Shop.Sell(db, "PARACETAMOL", 1, custId.ToString(), docId.ToString());
            // The date search takes ISO yyyy-MM-dd strings covering the last 30 days, today
            // included.
            string start = DateTime.Today.AddDays(-30).ToString("yyyy-MM-dd");
            string end = DateTime.Today.ToString("yyyy-MM-dd");

            Assert.Equal(billNo, db.getDSRbyBillandDates("", start, end, "Y").Rows[0]["BillNo"]);
            // The first four characters of the bill number are enough to find the bill.
            Assert.Single(db.getDSRbyBillandDates(billNo.Substring(0, 4), start, end, "N").Rows);
            // A range that ends yesterday must miss today's bill.
            Assert.Equal(0, db.getDSRbyBillandDates("", start, DateTime.Today.AddDays(-1).ToString("yyyy-MM-dd"), "Y").Rows.Count);
            Assert.Equal("MEERA SHAH", db.getDSRbyCustomer(custId, "N").Rows[0]["CustName"]);
            Assert.Equal("DR. RAO", db.getDSRbyDoctor(docId, "N").Rows[0]["DocName"]);
            Assert.Equal("PARACETAMOL 500", db.getDSRbyBillNo(billNo).Rows[0]["Product"]);
        }

        //jobs 12 and 13: DailySales and MonthlySales total today's bills
        [Fact]
        public void DailyAndMonthlyTotals()
        {
            DBSQL db = Stocked(out _);
            Shop.Sell(db, "PARACETAMOL", 1, "0", "0");
            Shop.Sell(db, "PARACETAMOL", 2, "0", "0");

            DataTable days = db.getDailySalesParams();
            // The parameter list holds 30 rows; the row at index 6 carries DayID 7, and asking for
            // that ID returns only today's row.
            Assert.Equal(30, days.Rows.Count);
            Assert.Equal(7L, days.Rows[6]["DayID"]);
            DataRow today = db.getDailySales(7).Rows.Cast<DataRow>().Single();
            Assert.Equal(DateTime.Today.ToString("dd-MM-yyyy"), today["TransDt"]);
            // Sales of 1 and 2 units at the net rate of 56 give 168, and their tax of 6 per unit
            // gives 18.
            Assert.Equal(168.0, (double)today["Amount"], 6);

            DateTime first = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
            // The range runs from the first to the last day of the current month.
            DataRow month = db.getMonthwiseSales(first.ToString("yyyy-MM-dd"), first.AddMonths(1).AddDays(-1).ToString("yyyy-MM-dd")).Rows.Cast<DataRow>().Single();
            Assert.Equal(DateTime.Today.ToString("MM/yyyy"), month["SaleMonth"]);
            Assert.Equal(168.0, month["SaleAmt"]);
            Assert.Equal(18.0, month["TaxAmt"]);
        }

        //job 24: rptTop10 ranks customers, doctors, the fastest moving and the highest revenue products
        [Fact]
        public void TopTenRankings()
        {
            DBSQL db = Stocked(out int distId);
            Shop.BuyNew(db, "AMOXICILLIN 250", "A1", 10, 100m, DateTime.Today.AddDays(300), distId);
            int custId = db.addCustomer("9822222222", "Meera Shah", "", 0);
            int docId = db.addDoctor("Dr. Rao", "");
            // The first product sells 4 units for 224 (4 × 56); the second sells 3 units for 336
            // (3 × 112), so it is fastest by units for the first and highest revenue for the
            // second.
            Shop.Sell(db, "PARACETAMOL", 4, "0", docId.ToString());
            Shop.Sell(db, "AMOXICILLIN", 3, custId.ToString(), "0");

            Assert.Equal("MEERA SHAH", db.getTop10("CUSTOMERS", 30).Rows[0]["ItemName"]);
            DataTable doctors = db.getTop10("DOCTORS", 30);
            // Only one sale names a doctor, so the doctor ranking has a single row.
            Assert.Equal("DR. RAO", doctors.Rows.Cast<DataRow>().Single()["ItemName"]);
            Assert.Equal("PARACETAMOL 500", db.getTop10("FASTEST", 30).Rows[0]["ItemName"]);
            Assert.Equal("AMOXICILLIN 250", db.getTop10("REVENUE", 30).Rows[0]["ItemName"]);
        }
    }
}
