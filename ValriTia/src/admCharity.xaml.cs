/*
 * Maintains the charity register: a grid of all charities above an edit form for one record.
 * bindGrid reloads the grid and copies its first row into the form, and selecting another row
 * copies that row in. lblID holds the record key that update and delete act on. The New button
 * doubles as Save: its caption is the mode flag. It switches to Save when the form is cleared for
 * a fresh entry and back to New once an insert succeeds. Errors are shown in the message label,
 * not logged.
 */
using System;
using System.Data;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ValneFen.DAL.Data;
using MessageBox = System.Windows.MessageBox;

namespace ValriTia
{
    /// <summary>
    /// Interaction logic for admCharity.xaml
    /// </summary>
    public partial class admCharity : Window
    {
        /// <summary>
        /// The one data-access object, shared by loading, insert, update and delete.
        /// </summary>
        DBSQL objDB;
        /// <summary>
        /// Name of the signed-in user, passed to DeleteCharity for its audit record.
        /// </summary>
        string LogonUser = "";

        public admCharity()
        {
            InitializeComponent();
            // InitializeComponent stays outside the try so lblMsg exists when the catch writes to
            // it. A missing application property or a failed first load ends up in that label
            // instead of stopping the window.
            try
            {
                string sqlFPath = System.Windows.Application.Current.Properties["SqlitePath"].ToString();
                string DbConnString = System.Windows.Application.Current.Properties["DbConnStr"].ToString();
                LogonUser = System.Windows.Application.Current.Properties["LoggedUser"].ToString();
                this.objDB = new DBSQL(DbConnString, sqlFPath);

                //Load the data
                this.bindGrid();
            }
            catch (Exception ex)
            {
                this.lblMsg.Content = ex.Message;
            }
        }


        /// <summary>
        /// Reloads all charities. With rows, the first one is selected and copied into the form.
        /// With none, the form switches to entry mode: New is relabelled Save, and Update and
        /// Delete are disabled.
        /// </summary>
        private void bindGrid()
        {
            try
            {
                System.Data.DataTable dt = this.objDB.getCharities();
                if (dt.Rows.Count > 0)
                {
                    this.grdList.ItemsSource = dt.DefaultView;
                    this.btnDelete.IsEnabled = true;
                    this.btnUpdate.IsEnabled = true;
                    // Setting SelectedIndex raises SelectionChanged, which fills the form from the
                    // same first row; the explicit copy below does it again.
                    this.grdList.SelectedIndex = 0;
                    this.lblID.Content = dt.Rows[0]["PKID"].ToString();
                    this.txtPhone.Text = dt.Rows[0]["Phone"].ToString();
                    this.txtName.Text = dt.Rows[0]["Name"].ToString();
                    this.txtRegist.Text = dt.Rows[0]["RegistNo"].ToString();
                    this.txtEmail.Text = dt.Rows[0]["Email"].ToString().Trim();
                    this.txtAddr.Text = dt.Rows[0]["Address"].ToString().Trim();
                    this.txtContact.Text = dt.Rows[0]["ContactPerson"].ToString();
                    this.lblMsg.Content = dt.Rows.Count.ToString() + " Charitie(s) found";
                }
                else
                {
                    this.lblMsg.Content = "No Charities found. Please add New.";
                    // The emptied list, and the form cleared as New clears it, show nothing
                    // of a record just deleted.
                    this.grdList.ItemsSource = dt.DefaultView;
                    this.btnNew.Content = "New";
                    this.btnNew_Click(this, null);
                    this.btnNew.Content = "Save";
                    this.btnDelete.IsEnabled = false;
                    this.btnUpdate.IsEnabled = false;
                }
            }
            catch (Exception ex)
            {
                this.lblMsg.Content = ex.Message;
            }
        }

        private void btnNew_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The caption decides the mode. New clears the form and switches to saving; any
                // other caption (Save) validates the form and inserts.
                if (this.btnNew.Content.ToString().ToUpper().Trim() == "NEW")
                {

                    // lblID is cleared so the blank form no longer points at the previously shown
                    // record.
                    this.lblID.Content = "";
                    this.txtPhone.Text = "";
                    this.txtName.Text = "";
                    this.txtRegist.Text = "";
                    this.txtAddr.Text = "";
                    this.txtEmail.Text = "";
                    this.txtContact.Text = "";
                    this.btnNew.Content = "Save";
                    this.btnDelete.IsEnabled = false;
                    this.btnUpdate.IsEnabled = false;

                }
                else
                {
                    //Save Record
                    if (this.txtPhone.Text.Trim().Length == 0 || this.txtName.Text.Trim().Length == 0 || this.txtRegist.Text.Trim().Length==0)
                    {
                        System.Windows.MessageBox.Show("Please enter at least Phone, Name and Registration Number of the Charity to save.", "Incomplete information",
                        MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    }
                    else
                    {
                        // Email is optional: isEmailvalid treats a blank value as valid, so only a
                        // typed, malformed address blocks the save.
                        if(!isEmailvalid(this.txtEmail.Text.Trim()))
                        {
                            System.Windows.MessageBox.Show("Please enter valid Email address of the Charity to save.", "Incomplete information",
                            MessageBoxButton.OK, MessageBoxImage.Exclamation);
                            return;
                        }
                        // addCharity returns the new key. A value above zero means the insert
                        // happened; anything else means it was refused, which the message below
                        // links to a phone number already registered.
                        int lastID = this.objDB.addCharity(this.txtName.Text.Trim(), this.txtPhone.Text.Trim(), this.txtEmail.Text.Trim(),this.txtRegist.Text.Trim(), this.txtAddr.Text.Trim(),this.txtContact.Text.Trim());
                        this.lblID.Content = lastID.ToString();
                        if (lastID > 0)
                        {
                            System.Windows.MessageBox.Show("Charity information Added", "Added",
                                MessageBoxButton.OK, MessageBoxImage.Information);

                            // The caption goes back to New before reloading, because bindGrid
                            // changes the caption only when the list is empty.
                            this.btnNew.Content = "New";
                            this.btnDelete.IsEnabled = true;
                            this.btnUpdate.IsEnabled = true;
                            this.bindGrid();
                        }
                        else
                        {
                            System.Windows.MessageBox.Show("Charity was not added. Please check if Phone number is already registered.", "Not Added",
                            MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                this.lblMsg.Content = ex.Message;
            }
        }

        private void btnUpdate_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Uses the same optional-email rule as saving. It is checked before the required
                // fields, so a bad address is reported first.
                if (this.txtEmail.Text.Trim().Length > 0 && !isEmailvalid(this.txtEmail.Text.Trim()))
                {
                    System.Windows.MessageBox.Show("Please enter valid Email address of the Charity to save.", "Incomplete information",
                        MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return;
                }
                // Phone, name and registration number must all be non-blank; the record to change
                // is the key shown in lblID.
                if (this.txtPhone.Text.Trim().Length > 0 && this.txtName.Text.Trim().Length > 0 && this.txtRegist.Text.Trim().Length > 0)
                {
                    if(this.objDB.updateCharity(this.lblID.Content.ToString().Trim(), this.txtName.Text.Trim(), 
                        this.txtPhone.Text.Trim(), this.txtEmail.Text.Trim(), this.txtRegist.Text.Trim(), this.txtAddr.Text.Trim(), this.txtContact.Text.Trim()))
                    {

                        System.Windows.MessageBox.Show("Charity information Updated", "Information Updated",
                            MessageBoxButton.OK, MessageBoxImage.Information);

                        // The grid is reloaded only after a successful update, so the form
                        // returns to the first row; a failed one keeps the edits on screen.
                        this.bindGrid();
                    }
                    else
                    {
                        System.Windows.MessageBox.Show("Charity information was not updated.", "Not Updated",
                            MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    }
                }
                else
                {
                    System.Windows.MessageBox.Show("Please enter at least Phone, Name, Registration Number and valid Email address of the Charity to save.", "Incomplete information",
                    MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
            }
            catch (Exception ex)
            {
                this.lblMsg.Content = ex.Message;
            }
        }

        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            try
            {

                // A Yes/No confirmation comes first; any answer other than Yes leaves the record
                // untouched.
                MessageBoxResult mResult = System.Windows.MessageBox.Show("Are you sure that you want to delete the information of the selected Charity? \n\n It can not be retrieved later.", "Delete Charity from system",
                            MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (MessageBoxResult.Yes == mResult)
                {
                    // A description such as "Charity Hope Trust DELETED from system" goes to
                    // DeleteCharity with the key, the user and the DELETE action.
                    string AppDesc = "Charity " + this.txtName.Text.Trim() + " DELETED from system";
                    if (this.objDB.DeleteCharity(this.lblID.Content.ToString().Trim(),this.LogonUser,"DELETE", AppDesc))
                    {
                        this.lblMsg.Content = "Charity deleted from the system";
                        this.bindGrid();
                    }
                    else
                    {
                        this.lblMsg.Content = "Error: Charity could not be deleted from the system";
                    }
                }
            }
            catch (Exception ex)
            {
                this.lblMsg.Content = ex.Message;
            }
        }

        private void grdList_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            try
            {
                // SelectedValue is the bound DataRowView. When the selection is cleared, as can
                // happen when bindGrid replaces the source, the Row access throws and the empty
                // catch leaves the form unchanged.
                DataRow datarow = ((DataRowView)this.grdList.SelectedValue).Row;

                if (datarow != null)
                {
                    // Unlike the first-row fill in bindGrid, most fields are trimmed here;
                    // registration number and contact person are copied as they are.
                    this.lblID.Content = datarow["PKID"].ToString().Trim();
                    this.txtPhone.Text = datarow["Phone"].ToString().Trim();
                    this.txtName.Text = datarow["Name"].ToString().Trim();
                    this.txtRegist.Text =datarow["RegistNo"].ToString();
                    this.txtEmail.Text = datarow["Email"].ToString().Trim();
                    this.txtAddr.Text = datarow["Address"].ToString().Trim();
                    this.txtContact.Text = datarow["ContactPerson"].ToString();
                }

            }
            catch (Exception) { }

        }

        /// <summary>
        /// Accepts a blank address. Otherwise the whole string must match local-part@domain,
        /// checked without regard to letter case.
        /// </summary>
        private bool isEmailvalid(string EmailAddr)
        {
            var regex = @"\A(?:[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\.)+[a-z0-9](?:[a-z0-9-]*[a-z0-9])?)\Z";
            if (EmailAddr.Trim().Length == 0) return true;
            return Regex.IsMatch(EmailAddr, regex, RegexOptions.IgnoreCase);

        }

        private void txtPhone_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Only the first character of the incoming text is checked; a non-digit marks the
            // input handled, so it never reaches the phone box.
            if (!Char.IsDigit(e.Text[0]))
            {
                e.Handled = true;
            }
        }


    }
}
