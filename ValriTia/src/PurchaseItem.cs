/*
 * Holds one purchased product line as settable properties. AddItem fills all thirteen properties
 * at once from its arguments, which come in the same order as the properties are declared.
 */
using System.Windows;
using System.Windows.Controls;
using ValneFen.DAL.Data;

namespace ValriTia
{
    public class PurchaseItem
    {
        public string ProdName { set; get; }
        public string BatchNo { set; get; }
        public string PO { set; get; }
        public string Company { set; get; }
        public string Packing { set; get; }
        public int Quantity { set; get; }
        public decimal Price { set; get; }
        public decimal DiscPercent { set; get; }
        /// <summary>
        /// The tax and discount values are stored as passed; nothing here derives them from Price.
        /// </summary>
        public decimal CentreGst { set; get; }
        public decimal StateGst { set; get; }
        public string IsHSN { set; get; }
        public string ExpiryDate { set; get; }
        public int ReOrderQty { set; get; }

        /// <summary>
        /// Each argument overwrites its matching property, so calling this again on the same
        /// instance replaces the whole line rather than adding to it.
        /// </summary>
        public void AddItem(string PName, string BatchName, string PONum, string ManufName, string PackingType, int PQty, decimal Pprice,
            decimal Discount, decimal CGST, decimal SGST, string HSNorNot,string Expiry, int ReOrderQuantity)
        {
            ProdName = PName; BatchNo = BatchName; PO = PONum;
            Company = ManufName; Packing = PackingType; Quantity = PQty;
            Price = Pprice; DiscPercent = Discount;
            CentreGst = CGST; StateGst = SGST; IsHSN = HSNorNot; 
            ExpiryDate = Expiry; ReOrderQty = ReOrderQuantity;
        }
    }
}
