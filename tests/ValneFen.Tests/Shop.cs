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
            Assert(db.CreatePurchase("", batch, qty, mrp, 0, 6, 6, mrp * 1.12m, qty * mrp * 1.12m, expiry.ToShortDateString(), mrp * 0.12m,
                distId, "ADMIN", "Y", product, "10 TAB", "N", "ACME PHARMA", "Purchase added", "New Product", "10", "PO-1"));
            return db.SearchMedicines(product).Rows[0]["PCode"].ToString();
        }

        public static int NewDistributor(DBSQL db)
        {
            return db.addDistributor("Medi Supply", "9800000001", "orders@medisupply.in", "Medi Supply Co", "9800000001");
        }

        //an exception as the windows catch it: thrown, so that its Source is set
        public static Exception Thrown(string message)
        {
            try { throw new InvalidOperationException(message); }
            catch (Exception ex) { return ex; }
        }

        private static void Assert(bool ok)
        {
            if (!ok) throw new InvalidOperationException("CreatePurchase failed");
        }
    }
}
