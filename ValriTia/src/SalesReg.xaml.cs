/*
 * Holds the window's shared state: database helper, last edited grid row, bill-saved flag and next
 * row number.
 */
using System.Data;
using System.Windows;
using ValneFen.DAL.Data;

namespace ValriTia
{
    public partial class SalesReg : Window
    {
        private ValneFen.DAL.Data.DBSQL objDB;
        private DataRowView rowBeingEdited;
        private bool InvoiceSaved;
        private int PKID;

        public SalesReg()
        {
            InitializeComponent();
        }
    }
}
