/*
 * Runs the customer maintenance screen. The constructor reads the connection settings and the
 * logged-on user, builds one DBSQL object and fills the grid. The New, Update and Delete handlers
 * then read the text boxes, call that object and rebind the grid. btnNew's caption works as a
 * two-step state: the first click clears the form and the second one saves. Selecting a grid row
 * copies it into the form and turns the reward-point buttons on or off. Every handler catches its
 * exceptions and shows the message in lblMsg.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Data;
using System.Net.Mail;

using ValneFen.DAL.Data;

namespace ValriTia
{
    /// <summary>
    /// Interaction logic for admCustomers.xaml
    /// </summary>
    public partial class admCustomers : Window
    {
        /// <summary>
        /// Holds the logged-on user's name. It is passed as the acting user to DeleteCustomer and
        /// RedeemPoints and also goes into the redeem message.
        /// </summary>
        private string LogonUser = "";
        /// <summary>
        /// The one data-access object that every handler uses. If the constructor fails before it
        /// is assigned, it stays null, and later clicks throw exceptions that end up in lblMsg.
        /// </summary>
        private DBSQL objDB;

        public admCustomers()
        {
            InitializeComponent();

            try
            {
                // All three application properties must be set before this window opens. A missing
                // key makes ToString throw, the message appears in lblMsg and the grid stays
                // empty.
                string dbPath = System.Windows.Application.Current.Properties["SqlitePath"].ToString();
                string strConnection = System.Windows.Application.Current.Properties["DbConnStr"].ToString();
                this.LogonUser = System.Windows.Application.Current.Properties["LoggedUser"].ToString();

                this.objDB = new DBSQL(strConnection, dbPath);

                this.bindGrid();
            }
            catch (Exception ex)
            {
                lblMsg.Content = ex.Message;
            }
        }

        private void btnNew_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The button caption is the mode flag. "NEW" (case and spaces ignored) means clear
                // the form for entry; any other caption, such as "Save", means save what has been
                // typed.
                if (btnNew.Content.ToString().ToUpper().Trim() == "NEW")
                {
                    //============ prepare to add new Customer =================//
                    lblID.Content = "";
                    txtPhone.Text = "";
                    txtName.Text = "";
                    txtAddr.Text = "";
                    // Dues start at "0", so saving without touching this box stores zero dues.
                    txtDues.Text = "0";

                    btnNew.Content = "Save";
                    btnDelete.IsEnabled = false;
                    btnUpdate.IsEnabled = false;
                    //=========================================================//
                }
                else
                {
                    //======= Saving new Customer entry ============//
                    if (txtPhone.Text.Trim().Length == 0 || txtName.Text.Trim().Length == 0)//Phone and Name are required
                    {
                        MessageBox.Show("Please enter at least Phone & Name of the customer to save."
                                         , "Incomplete information",
                                         MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                    else
                    {
                        // Empty dues text leaves d at 0. Otherwise decimal.Parse runs, and text
                        // such as "12a" throws FormatException; lblMsg shows it, nothing is saved
                        // and the button stays "Save".
                        decimal d = 0;
                        if (txtDues.Text.Trim().Length > 0)
                            d = decimal.Parse(txtDues.Text.Trim());

                        // A positive return counts as an added customer. Any other value still
                        // appears in lblID, but the button stays "Save" so staff can correct the
                        // entry and click again.
                        int resCust = this.objDB.addCustomer(txtPhone.Text.Trim(), txtName.Text.Trim(),
                                                  txtAddr.Text.Trim(), d);
                        lblID.Content = resCust.ToString();

                        if (resCust > 0) //if success then put view in editable mode
                        {
                            MessageBox.Show("Customer information Added", "Added", MessageBoxButton.OK, MessageBoxImage.Information);
                            btnNew.Content = "New";
                            btnDelete.IsEnabled = true;
                            btnUpdate.IsEnabled = true;
                            // The rebind selects row 0, so afterwards the form shows the first
                            // listed customer, which may not be the one just added.
                            this.bindGrid();
                        }
                        else
                        {
                            MessageBox.Show("Customer was not added. Please check if Phone number is already registered."
                                , "Not Added", MessageBoxButton.OK, MessageBoxImage.Warning);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                lblMsg.Content = ex.Message;
            }
        }

        /// <summary>
        /// Dues are parsed before the required-field check, so bad dues text fails even when name
        /// or phone is blank. Only field values are passed, not lblID. The grid is rebound whether
        /// or not the update reports success, and a message appears only on success.
        /// </summary>
        private void btnUpdate_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                //Format Dues value ====
                decimal d = 0;
                if (txtDues.Text.Trim().Length > 0)
                    d = decimal.Parse(txtDues.Text.Trim());
                //=======================

                if (txtPhone.Text.Trim().Length > 0 && txtName.Text.Trim().Length > 0)//Phone and Name are required
                {
                    if (this.objDB.UpdateCustomer(txtPhone.Text.Trim(), txtName.Text.Trim(),
                                                 txtAddr.Text.Trim(), d))
                    {
                        MessageBox.Show("Customer information Updated", "Information Updated",
                                        MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                    this.bindGrid();
                }
                else
                {
                    MessageBox.Show("Please enter Customer Name and Phone number", "Information required",
                                          MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
            catch (Exception ex)
            {
                lblMsg.Content = ex.Message;
            }
        }

        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Nothing is sent to the database unless staff answer Yes.
                MessageBoxResult bres = MessageBox.Show("Are you sure that you want to delete the information of the selected customer? \n It can not be retrieved later.", "Delete Customer from system", MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (MessageBoxResult.Yes == bres)
                {
                    string strPreValue = "Customer " + txtName.Text.Trim() + " DELETED from system";

                    // Sends the ID shown in lblID, the logged-on user, the action "DELETE" and a
                    // description built from the name. On a false result the grid is not reloaded.
                    if (this.objDB.DeleteCustomer(lblID.Content.ToString().Trim(), this.LogonUser, "DELETE", strPreValue))
                    {
                        lblMsg.Content = "Customer deleted from the system";
                        this.bindGrid();
                    }
                    else
                    {
                        lblMsg.Content = "Error: Customer could not be deleted from the system";
                    }
                }
            }
            catch (Exception ex)
            {
                lblMsg.Content = ex.Message;
            }
        }

        private void grdList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Copies the selected row's columns into the form, trimming each value.
                DataRow drv = ((DataRowView)grdList.SelectedValue).Row;
                if (drv != null)
                {
                    lblID.Content = drv["PKID"].ToString().Trim();
                    txtPhone.Text = drv["Phone"].ToString().Trim();
                    txtName.Text = drv["custName"].ToString().Trim();
                    if(drv["PastDues"] != null)
                        txtDues.Text = drv["PastDues"].ToString().Trim();
                    else
                        txtDues.Text = "0";
                    txtAddr.Text = drv["custAddr"].ToString().Trim();

                    // Redeem and Show are enabled only when the row's points are above zero; a
                    // value of 0 or none disables both. Non-numeric text throws, lblMsg shows it
                    // and the buttons stay as they were.
                    if (drv["RewardPoints"] != DBNull.Value && Convert.ToInt32(drv["RewardPoints"].ToString()) > 0)
                    {
                        btnRedeem.IsEnabled = true;
                        btnShow.IsEnabled = true;
                    }
                    else
                    {
                        btnRedeem.IsEnabled = false;
                        btnShow.IsEnabled = false;
                    }
                }
            }
            catch (Exception ex)
            {
                lblMsg.Content = ex.Message;

            }
        }

        /// <summary>
        /// Loads all customers not marked deleted and shows the first one. With no rows it switches
        /// the form straight to entry mode.
        /// </summary>
        private void bindGrid()
        {
            try
            {
                DataTable dtCust = this.objDB.getCustomersALL(false); //do not get Deleted
                if (dtCust.Rows.Count > 0)
                {
                    grdList.ItemsSource = dtCust.DefaultView;

                    btnDelete.IsEnabled = true;
                    btnUpdate.IsEnabled = true;

                    // Setting SelectedIndex raises SelectionChanged, which fills the form and sets
                    // the point buttons. The lines after it then write row 0 into the fields
                    // again, this time without trimming.
                    grdList.SelectedIndex = 0;
                    lblID.Content = dtCust.Rows[0]["PKID"].ToString();
                    txtPhone.Text = dtCust.Rows[0]["Phone"].ToString();
                    txtName.Text = dtCust.Rows[0]["CustName"].ToString();
                    txtDues.Text = dtCust.Rows[0]["PastDues"].ToString();
                    txtAddr.Text = dtCust.Rows[0]["CustAddr"].ToString();

                    lblMsg.Content = dtCust.Rows.Count.ToString() + " Customers found";
                }
                else// no data 
                {
                    lblMsg.Content = "No Customers found. Please add New.";
                    // The emptied list, and the form cleared as New clears it, show nothing
                    // of a record just deleted.
                    grdList.ItemsSource = dtCust.DefaultView;
                    btnNew.Content = "New";
                    btnNew_Click(this, null);
                    // With an empty list the caption becomes "Save", so the first click saves
                    // instead of clearing.
                    btnNew.Content = "Save";
                    btnDelete.IsEnabled = false;
                    btnUpdate.IsEnabled = false;
                }
            }
            catch (Exception ex)
            {
                lblMsg.Content = ex.Message;
            }

        }

        private void btnShow_Click(object sender, RoutedEventArgs e)
        {

            try
            {
                string cID = lblID.Content.ToString().Trim();

                // After New clears the form, lblID is blank, so this click does nothing.
                if (cID.Length > 0)
                {
                    admPoints AddPts = new admPoints();
                    // The ID is converted to an int before it is handed to admPoints, which is
                    // opened without blocking this window.
                    AddPts.CustomerID = Convert.ToInt32(cID);
                    AddPts.Show();
                }
            }
            catch (Exception ex)
            {
                lblMsg.Content = ex.Message;
            }
        }

        private void btnRedeem_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (txtReward.Text.Length > 0)
                {
                    string cID = lblID.Content.ToString().Trim();
                    // txtReward accepts only digits, but a value above 32767 still throws
                    // OverflowException, and lblMsg shows it.
                    int xpts = Convert.ToInt16(txtReward.Text.Trim());

                    if (cID.Length > 0 )
                    {
                        // The balance is read fresh from the database, not from the grid. With a
                        // balance of 50, entering 50 redeems and entering 60 shows the warning
                        // below.
                        if (this.objDB.getCustRewardPoints(Convert.ToInt32(cID)) >= xpts)
                        {
                            // The same text is passed to RedeemPoints and shown in the success
                            // message, e.g. "20 Points redeemed for customer by" followed by the
                            // user name.
                            string PreResult = xpts.ToString() + " Points redeemed for customer by " + this.LogonUser;

                            if (this.objDB.RedeemPoints(Convert.ToInt32(cID), xpts, this.LogonUser, PreResult))
                            {
                                MessageBox.Show(PreResult, "Redeem Success", MessageBoxButton.OK, MessageBoxImage.Information);
                            }
                            else
                            {
                                MessageBox.Show("An error occurred while trying to redeem the points.\n Please try again later. If the error persist, please call customer service."
                                          , "Redeem Failure", MessageBoxButton.OK, MessageBoxImage.Error);
                            }
                        }
                        else
                        {
                            MessageBox.Show("You can not redeem points more than what has been earned till date."
                                            , "Can NOT redeem", MessageBoxButton.OK, MessageBoxImage.Warning);
                        }
                    }
                }
                else
                {
                    MessageBox.Show("Please enter the number of points to be redeemed from your account.\n\n This number must be less than or equeal to the total points earned till date."
                                           , "Can NOT redeem", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
            catch (Exception ex)
            {
                lblMsg.Content = ex.Message;
            }
        }

        private void txtReward_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Rejects a typed character unless the first character of the input is a digit.
            if (!Char.IsDigit(e.Text[0]))
            {
                e.Handled = true;
            }
        }

        private void txtReward_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Space does not reach the PreviewTextInput digit check in a TextBox, so it is blocked
            // here on key-down.
            if (e.Key == System.Windows.Input.Key.Space)
            {
                e.Handled = true;
            }
        }
    }
}
