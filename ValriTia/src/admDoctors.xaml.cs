/*
 * Lets the user browse, add, edit and delete doctor records, each a name plus a hospital name or
 * address, through a DBSQL instance built from values in Application.Current.Properties. bindGrid
 * reloads the whole list and copies the first row into the form, and every successful add, update
 * or delete calls it again, so the form then shows the first doctor. btnNew doubles as a mode
 * switch whose caption decides whether a click clears the form or saves it. Selecting a grid row
 * copies it into the form, and lblID carries the PKID that update and delete act on.
 */
using ValneFen.DAL.Data;
using System;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace ValriTia
{
    /// <summary>
    /// Interaction logic for admDoctors.xaml
    /// </summary>
    public partial class admDoctors : Window
    {
        /// <summary>
        /// Created once in the constructor and shared by every handler; it stays null if the
        /// settings could not be read.
        /// </summary>
        DBSQL objDB;
        /// <summary>
        /// Logged-in user name, passed to DeleteDoctor together with the action and log text.
        /// </summary>
        string LogonUser = "";
        public admDoctors()
        {
            InitializeComponent();
            try
            {
                // The three properties must be set before this window opens; a missing one makes
                // ToString throw, and the catch leaves only the error text in lblMsg.
                string strPath = Application.Current.Properties["SqlitePath"].ToString();
                string strCon = Application.Current.Properties["DbConnStr"].ToString();
                LogonUser = Application.Current.Properties["LoggedUser"].ToString();
                objDB = new DBSQL(strCon,strPath);
                bindGrid();
                
            }
            catch (Exception Ex)
            {
                lblMsg.Content = Ex.Message;
            }
        }

        private void btnNew_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Caption-driven toggle: "New" clears the form and turns the button into "Save";
                // any other caption means the form holds a new entry to store.
                if (btnNew.Content.ToString().ToUpper().Trim() == "NEW")
                {
                    lblID.Content = "";
                    txtCode.Text = "";
                    txtName.Text = "";
                    txtAddr.Text = "";
                    btnNew.Content = "Save";
                    // Update and Delete are disabled while adding because lblID has been cleared
                    // and there is no record for them to act on.
                    btnDelete.IsEnabled = false;
                    btnUpdate.IsEnabled = false;
                }
                else
                {
                    // Both fields are required; whitespace-only input counts as empty because of
                    // Trim.
                    if (txtName.Text.Trim().Length == 0 || txtAddr.Text.Trim().Length == 0)
                    {
                        MessageBox.Show("Please enter Doctor and Hospital name of the doctor to save.", "Incomplete information", MessageBoxButton.OK, MessageBoxImage.Warning);
                        return;
                    }
                    // addDoctor returns the new PKID; zero or less is treated as a failed insert.
                    int iID = objDB.addDoctor(txtName.Text.Trim(), txtAddr.Text.Trim());
                    lblID.Content = iID.ToString();
                    if (iID > 0)
                    {
                        MessageBox.Show("Doctor information Added", "Added", MessageBoxButton.OK, MessageBoxImage.Information);
                        btnNew.Content = "New";
                        btnDelete.IsEnabled = true;
                        btnUpdate.IsEnabled = true;
                        bindGrid();
                    }
                    else
                    {
                        MessageBox.Show("Doctor was not added. Please check if Phone number is already registered.", "Not Added", MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                }
            }
            catch (Exception Ex)
            {
                lblMsg.Content = Ex.Message;
            }
        }

        private void btnUpdate_Click(object sender, RoutedEventArgs e)
        {
            try
            {                
                if (txtName.Text.Trim().Length > 0 && txtAddr.Text.Trim().Length > 0 )
                {
                    // Updates the record whose PKID is in lblID; the grid is reloaded even when
                    // UpdateDoctor returns false.
                    if (objDB.UpdateDoctor(txtName.Text.Trim(), txtAddr.Text.Trim(), lblID.Content.ToString().Trim()))
                    {
                        MessageBox.Show("Doctor information Updated", "Information Updated", MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                    bindGrid();
                }
                else
                {
                    MessageBox.Show("Please enter Doctor Name and Hospital Name/Address", "Information required", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
            catch (Exception Ex)
            {
                lblMsg.Content = Ex.Message;
            }
        }

        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (MessageBoxResult.Yes == MessageBox.Show("Are you sure that you want to delete the information of the selected Doctor? \n It can not be retrieved later.", "Delete Doctor from system", MessageBoxButton.YesNo, MessageBoxImage.Question))
                {
                    // The name box shows the selected doctor because a grid selection refills the
                    // form, so the log names the record being deleted.
                    string strLog = "Doctor " + txtName.Text.Trim() + " DELETED from system";
                    if (objDB.DeleteDoctor(lblID.Content.ToString().Trim(), LogonUser, "DELETE" ,strLog))
                    {
                        lblMsg.Content = "Doctor deleted from the system";
                        bindGrid();
                    }
                    else 
                    {
                        lblMsg.Content = "Error: Doctor could not be deleted from the system";
                    }
                }
            }
            catch (Exception Ex)
            {
                lblMsg.Content = Ex.Message;
            }
        }

        private void grdList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // When the selection is cleared, for example while ItemsSource is replaced,
                // SelectedValue is null, .Row throws and the empty catch ignores it.
                DataRow row = ((DataRowView)grdList.SelectedValue).Row;
                if (row != null)
                {
                    lblID.Content = row["PKID"].ToString().Trim();
                    txtCode.Text = row["DCode"].ToString().Trim();
                    txtName.Text = row["DocName"].ToString().Trim();
                    txtAddr.Text = row["HospName"].ToString().Trim();
                }                
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Reloads all doctors; with rows it selects and shows the first one, with none it switches
        /// btnNew to "Save" so the form is ready for the first entry.
        /// </summary>
        private void bindGrid()
        {
            try
            {
                DataTable dt = objDB.getDoctorsAllSep();
                if (dt.Rows.Count > 0)
                {
                    grdList.ItemsSource = dt.DefaultView;
                    btnDelete.IsEnabled = true;
                    btnUpdate.IsEnabled = true;
                    // Setting SelectedIndex also raises SelectionChanged, which fills the same
                    // boxes with trimmed values.
                    grdList.SelectedIndex = 0;
                    lblID.Content = dt.Rows[0]["PKID"].ToString();
                    txtCode.Text = dt.Rows[0]["DCode"].ToString();
                    txtName.Text = dt.Rows[0]["DocName"].ToString();
                    txtAddr.Text = dt.Rows[0]["HospName"].ToString();
                    lblMsg.Content = dt.Rows.Count.ToString() + " Doctors found";
                }
                else
                {
                    lblMsg.Content = "No Doctors found. Please add New.";
                    // The emptied list, and the form cleared as New clears it, show nothing
                    // of a record just deleted.
                    grdList.ItemsSource = dt.DefaultView;
                    btnNew.Content = "New";
                    btnNew_Click(this, null);
                    btnNew.Content = "Save";
                    btnDelete.IsEnabled = false;
                    btnUpdate.IsEnabled = false;
                }
            }
            catch (Exception Ex)
            {
                lblMsg.Content = Ex.Message;
            }
        }

    }
}
