/*
 * Checks purchases and the stock reports that read them back through DBSQL. Each test opens a
 * database, adds a distributor and buys stock through Shop.BuyNew, which returns the product code.
 * Later purchases and the reports are then checked against that stock. Expiry and purchase dates
 * are compared in the dd-MM-yyyy form in which the queries return them, and relative to today, so
 * each test sets the expiry it needs.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using ValneFen.DAL.Data;
using Xunit;

namespace ValneFen.Tests
{
    public class PurchaseTests
    {
        //job 14: PurchaseReg buys a new product, then more of it as an existing product
        [Fact]
        public void NewAndExistingProductPurchases()
        {
            DBSQL db = Shop.Open();
            int distId = Shop.NewDistributor(db);
            // The combo text joins the upper-cased name, the phone and the company with " - ".
            Assert.Equal("MEDI SUPPLY - 9800000001 - Medi Supply Co", db.getDistributorsCombo().Rows[0]["DName"]);
            string pcode = Shop.BuyNew(db, "CETIRIZINE 10", "C1", 10, 20m, DateTime.Today.AddDays(100), distId);

            DataRow product = db.getProductsCombo().Rows.Cast<DataRow>().Single();
            // The combo shows the product name followed by its packing in brackets.
            Assert.Equal("CETIRIZINE 10 (10 TAB)", product["ProductName"]);
            DataRow details = db.getProductDetails(product["PKID"].ToString()).Rows[0];
            Assert.Equal(pcode, details["PCode"]);
            Assert.Equal(6.0, details["StateGstP"]);
            Assert.Equal(20.0, details["MRP"]);

            // This purchase is marked Existing Product and uses batch c1 in lower case. It adds to
            // the batch C1 rather than opening a new one, so the single batch holds 10 + 5 = 15
            // and there is still one product.
            Assert.True(db.CreatePurchase(pcode, "c1", 5, 20m, 0, 6, 6, 22.4m, 112m, DateTime.Today.AddDays(100).ToShortDateString(), 2.4m,
                distId, "ADMIN", "N", "CETIRIZINE 10", "10 TAB", "N", "ACME PHARMA", "Purchase added", "Existing Product", "10", "PO-2"));
            DataRow batch = db.SearchBatches(pcode).Rows.Cast<DataRow>().Single();
            Assert.Equal(15L, batch["Qty"]);
            Assert.Equal(DateTime.Today.AddDays(100).ToString("dd-MM-yyyy"), batch["ExpDt"]);
            Assert.Single(db.getProductsCombo().Rows);
        }

        //job 15: the CSV import saves a row laid out as the template, into the existing product found by name and company
        [Fact]
        public void CsvRowInTheTemplateLayoutIsImported()
        {
            DBSQL db = Shop.Open();
            int distId = Shop.NewDistributor(db);
            string pcode = Shop.BuyNew(db, "CETIRIZINE 10", "C1", 10, 20m, DateTime.Today.AddDays(100), distId);
            // Columns are looked up by their names in the template header, so the test follows the
            // template's column order. There are 13 columns.
            string[] header = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "PurchasesTemplate.csv"))[0].Split(',');
            Assert.Equal(13, header.Length);
            string line = "cetirizine 10,C2,PO-9,Acme Pharma,10 TAB,30,20,5,6,6,N," + DateTime.Today.AddDays(400).ToShortDateString() + ",10";
            string[] parts = line.Split(',');
            Func<string, string> col = name => parts[Array.IndexOf(header, name)];

            // The product is found from a lower-case name, and an unknown name gives an empty
            // code, not null.
            Assert.Equal(pcode, db.getProductCodeIfExists(col("ProdName"), col("Company")));
            Assert.Equal("", db.getProductCodeIfExists("ASPIRIN", col("Company")));
            // The tax is price × 12 / 100, so for 20 it is 2.4, matching the state rate of 6 plus
            // the centre rate of 6. The total is 30 × 22.4 × 0.95 = 638.4 after the 5 per cent
            // discount.
            decimal price = Convert.ToDecimal(col("Price")), tax = price * 12 / 100;
            decimal total = Convert.ToInt32(col("Quantity")) * (price + tax) * 0.95m;
            Assert.True(db.CreatePurchase(pcode, col("BatchNo"), Convert.ToInt16(col("Quantity")), price, Convert.ToDecimal(col("DiscPercent")),
                Convert.ToDecimal(col("StateGst")), Convert.ToDecimal(col("CentreGst")), price + tax, total, col("ExpiryDate"), tax, distId, "ADMIN", "N",
                col("ProdName"), col("Packing"), col("IsHSN"), col("Company"), "Purchase added", "CSV File import", col("ReOrderQty"), col("PO")));

            // The new batch C2 is kept beside C1 with its own quantity of 30 and its own expiry.
            DataRow batch = db.SearchBatches(pcode).Rows.Cast<DataRow>().Single(r => r["BatchNo"].ToString() == "C2");
            Assert.Equal(30L, batch["Qty"]);
            Assert.Equal(DateTime.Today.AddDays(400).ToString("dd-MM-yyyy"), batch["ExpDt"]);
        }

        //jobs 16 and 17: PurchaseSearch by distributor and by batch and dates; PurchaseHist lists every purchase
        [Fact]
        public void PurchaseSearchAndHistory()
        {
            DBSQL db = Shop.Open();
            int distId = Shop.NewDistributor(db);
            Shop.BuyNew(db, "CETIRIZINE 10", "C1", 10, 20m, DateTime.Today.AddDays(100), distId);
            Shop.BuyNew(db, "AMOXICILLIN 250", "A1", 10, 100m, DateTime.Today.AddDays(100), distId);
            string start = DateTime.Today.AddDays(-30).ToString("yyyy-MM-dd"), end = DateTime.Today.ToString("yyyy-MM-dd");

            Assert.Equal(2, db.getSRPurchasebyDist(distId).Rows.Count);
            // With empty dates there is no date limit. Batch c finds only C1, whatever the case,
            // and shows the distributor's name.
            Assert.Equal("MEDI SUPPLY", db.getSRPurchasebyBatchandDates("c", "", "").Rows.Cast<DataRow>().Single()["DistName"]);
            Assert.Equal(DateTime.Today.AddDays(100).ToString("dd-MM-yyyy"), db.getSRPurchasebyBatchandDates("A", start, end).Rows.Cast<DataRow>().Single()["ExpDate"]);
            Assert.Equal(2, db.getSRPurchasebyBatchandDates("", start, end).Select("ExpDate = '" + DateTime.Today.AddDays(100).ToString("dd-MM-yyyy") + "'").Length);
            // A date range that ends yesterday leaves out the purchases made today.
            Assert.Equal(0, db.getSRPurchasebyBatchandDates("", start, DateTime.Today.AddDays(-1).ToString("yyyy-MM-dd")).Rows.Count);

            DataTable history = db.getPurchaseHistory("ADMIN");
            Assert.Equal(2, history.Rows.Count);
            // Each purchase shows today's date as its purchase date.
            Assert.Equal(DateTime.Today.ToString("dd-MM-yyyy"), history.Rows[0]["PurchaseDt"]);
        }
    }

    public class StockReportTests
    {
        //job 2: MainWindow warns of a batch expiring within 30 days
        [Fact]
        public void ExpiringWarningFindsTheBatch()
        {
            DBSQL db = Shop.Open();
            int distId = Shop.NewDistributor(db);
            Shop.BuyNew(db, "CETIRIZINE 10", "C1", 10, 20m, DateTime.Today.AddDays(20), distId);
            Shop.BuyNew(db, "AMOXICILLIN 250", "A1", 10, 100m, DateTime.Today.AddDays(90), distId);

            // 20 days is within the 30-day window, while 90 days is outside it.
            DataRow expiring = db.getExpiringMeds(30).Rows.Cast<DataRow>().Single();
            Assert.Equal("CETIRIZINE 10", expiring["Product"]);
        }

        //job 18: rptStockInv lists every batch with its expiry
        [Fact]
        public void StockInventoryShowsExpiry()
        {
            DBSQL db = Shop.Open();
            Shop.BuyNew(db, "CETIRIZINE 10", "C1", 10, 20m, DateTime.Today.AddDays(100), Shop.NewDistributor(db));

            DataRow stock = db.getInventoryMeds().Rows.Cast<DataRow>().Single();
            Assert.Equal(10L, stock["Quantity"]);
            Assert.Equal(DateTime.Today.AddDays(100).ToString("dd-MM-yyyy"), stock["Expiry"]);
            // DaysLeft is a double. The range allows for a fraction of a day between today and the
            // expiry.
            Assert.InRange((double)stock["DaysLeft"], 99, 100);
        }

        //job 21: rptCustDues lists customers who owe, largest first
        [Fact]
        public void CustomerDues()
        {
            DBSQL db = Shop.Open();
            db.addCustomer("9822222221", "Owes Little", "", 10.5m);
            db.addCustomer("9822222222", "Owes Nothing", "", 0);
            db.addCustomer("9822222223", "Owes Much", "", 300m);

            DataTable dues = db.getCustomerswithDues();
            // A customer with no dues is left out, and the rest are ordered by the largest dues
            // first.
            Assert.Equal(new[] { "OWES MUCH", "OWES LITTLE" }, dues.Rows.Cast<DataRow>().Select(r => r["CustName"].ToString()));
        }

        //job 22: rptMedExp lists batches expiring within the days asked, filtered on the distributor they came from
        [Fact]
        public void ExpiringMedicinesByDistributor()
        {
            DBSQL db = Shop.Open();
            int first = Shop.NewDistributor(db);
            int second = db.addDistributor("Pharma Hub", "9800000002", "", "Pharma Hub", "");
            Assert.Equal(2, db.getDistributorsCombo().Rows.Count);
            Shop.BuyNew(db, "CETIRIZINE 10", "C1", 10, 20m, DateTime.Today.AddDays(5), first);
            Shop.BuyNew(db, "AMOXICILLIN 250", "A1", 10, 100m, DateTime.Today.AddDays(6), second);
            Shop.BuyNew(db, "ASPIRIN 75", "S1", 10, 10m, DateTime.Today.AddDays(60), second);

            // A 7-day window takes the batches expiring in 5 and 6 days but not the one in 60. The
            // row filter then narrows them to one distributor, as the report window does.
            DataTable expiring = db.getExpiringMeds(7);
            Assert.Equal(2, expiring.Rows.Count);
            DataView dv = expiring.DefaultView;
            dv.RowFilter = "DistID=" + second;
            Assert.Equal("AMOXICILLIN 250", dv.Cast<DataRowView>().Single()["Product"]);
        }

        //job 23: rptmedexpired lists expired batches; rptLeakage reads their distributor and the shop's settings
        [Fact]
        public void ExpiredMedicinesForTheLeakageLetter()
        {
            DBSQL db = Shop.Open();
            int distId = Shop.NewDistributor(db);
            // A batch that expired 3 days ago is the only one listed as expired. Its distid column
            // leads to the distributor for the letter.
            Shop.BuyNew(db, "CETIRIZINE 10", "C1", 10, 20m, DateTime.Today.AddDays(-3), distId);
            Shop.BuyNew(db, "AMOXICILLIN 250", "A1", 10, 100m, DateTime.Today.AddDays(30), distId);
            db.addUserAppSetting("BusName", "City Pharmacy");

            DataRow expired = db.getExpiredMeds().Rows.Cast<DataRow>().Single();
            Assert.Equal("CETIRIZINE 10", expired["Product"]);
            Assert.Equal("MEDI SUPPLY", db.getDistributorDetails(expired["distid"].ToString()).Rows[0]["dName"]);
            Assert.Contains(db.getAppUserSettings().Rows.Cast<DataRow>(), r => r["CurrVal"].ToString() == "CITY PHARMACY");
        }
    }
}
