/*
 * Runs the distributor contact screen. The constructor loads the settings and fills the grid
 * through one DBSQL object. New clears the form and then saves; Update saves the row whose ID is
 * in lblID; Delete removes it after a confirmation. Each change rebinds the grid, and selecting a
 * row fills the form. Phone, name and company are required. Email may be empty, but when given it
 * must pass a regular-expression check. The two number boxes accept only digit input, and each
 * handler shows any exception in lblMsg.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Data;
using System.Text.RegularExpressions;

using ValneFen.DAL.Data;

namespace ValriTia
{
    /// <summary>
    /// Interaction logic for admDistributors.xaml
    /// </summary>
    public partial class admDistributors : Window
    {
        private string LogonUser = "";
        private DBSQL objDB;
        /// <summary>
        /// Public so that code holding this window can read it. It is set to true only after a
        /// successful add and is never reset in this class.
        /// </summary>
        public bool popDistAdded;

        public admDistributors()
        {
            InitializeComponent();

            try
            {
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
                // The caption decides the step: "NEW" clears the fields, and "Save" checks and
                // stores them.
                if (btnNew.Content.ToString().ToUpper().Trim() == "NEW")
                {
                    //============ prepare to add new Distributor =================//
                    lblID.Content = "";
                    txtPhone.Text = "";
                    txtName.Text = "";
                    txtWhatsApp.Text = "";
                    txtComp.Text = "";
                    txtEmail.Text = "";

                    btnNew.Content = "Save";
                    btnDelete.IsEnabled = false;
                    btnUpdate.IsEnabled = false;
                    //=========================================================//
                }
                else
                {
                    //======= Saving new Distributor entry ============//
                    if (txtPhone.Text.Trim().Length == 0 || txtName.Text.Trim().Length == 0 || txtComp.Text.Trim().Length == 0)//Phone and Name are required
                    {
                        MessageBox.Show("Please enter at least Phone, Name and Company of the Distributor to save."
                                         , "Incomplete information",
                                         MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                    else
                    {
                        // isEmailvalid returns true for blank text, so a distributor can be saved
                        // without an email.
                        if (this.isEmailvalid(txtEmail.Text.Trim()) == false)
                        {
                            MessageBox.Show("Please enter valid Email address of the Distributor to save."
                                         , "Incomplete information",
                                         MessageBoxButton.OK, MessageBoxImage.Warning);
                        }
                        else
                        {
                            // addDistributor takes the name before the phone. A positive result is
                            // the new ID and counts as success; any other value still appears in
                            // lblID, and the form stays in Save mode.
                            int resDist = this.objDB.addDistributor(txtName.Text.Trim(), txtPhone.Text.Trim(),
                                                                 txtEmail.Text.Trim(), txtComp.Text.Trim(), txtWhatsApp.Text.Trim());
                            lblID.Content = resDist.ToString();

                            if (resDist > 0) //if success then put view in editable mode
                            {
                                MessageBox.Show("Distributor information Added", "Added",
                                                                     MessageBoxButton.OK, MessageBoxImage.Information);
                                btnNew.Content = "New";
                                btnDelete.IsEnabled = true;
                                btnUpdate.IsEnabled = true;

                                // Marks that at least one distributor was added while this window
                                // was open.
                                this.popDistAdded = true;
                                this.bindGrid();
                            }
                            else
                            {
                                MessageBox.Show("Distributor was not added. Please check if Phone number is already registered."
                                    , "Not Added", MessageBoxButton.OK, MessageBoxImage.Warning);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                lblMsg.Content = ex.Message;
            }
        }

        private void btnUpdate_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Email is checked only when it is non-empty, so clearing the email box lets the
                // update go through.
                if (txtEmail.Text.Trim().Length > 0 && this.isEmailvalid(txtEmail.Text.Trim()) == false)
                {
                    MessageBox.Show("Please enter valid Email address of the Distributor to save."
                                , "Incomplete information",
                                MessageBoxButton.OK, MessageBoxImage.Warning);
                }
                else
                {
                    if (txtPhone.Text.Trim().Length > 0 && txtName.Text.Trim().Length > 0 && txtComp.Text.Trim().Length > 0)//Phone and Name are required
                    {
                        // The row is identified by the ID in lblID. The grid is rebound whatever
                        // the result, and a message appears only on success.
                        if (this.objDB.UpdateDistributor(lblID.Content.ToString().Trim(), txtName.Text.Trim(), txtPhone.Text.Trim(),
                                                     txtEmail.Text.Trim(), txtComp.Text.Trim(), txtWhatsApp.Text.Trim()))
                        {
                            MessageBox.Show("Distributor information Updated", "Information Updated",
                                            MessageBoxButton.OK, MessageBoxImage.Information);
                        }
                        this.bindGrid();
                    }
                    else
                    {
                        MessageBox.Show("Please enter at least Phone, Name, Company and valid Email address of the Distributor to save.", "Incomplete information",
                                              MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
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
                MessageBoxResult bres = MessageBox.Show("Are you sure that you want to delete the information of the selected Distributor? \n\n It can not be retrieved later.", "Delete Distributor from system", MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (MessageBoxResult.Yes == bres)
                {
                    string strPreValue = "Distributor " + txtName.Text.Trim() + " DELETED from system";

                    // Passes the ID, the logged-on user, "DELETE" and a description that names the
                    // distributor. On failure the grid is left as it is.
                    if (this.objDB.DeleteDistributor(lblID.Content.ToString().Trim(), this.LogonUser, "DELETE", strPreValue))
                    {
                        lblMsg.Content = "Distributor deleted from the system";
                        this.bindGrid();
                    }
                    else
                    {
                        lblMsg.Content = "Error: Distributor could not be deleted from the system";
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
                // SelectedValue can be null when the selection is cleared, for example while
                // ItemsSource is being replaced, so the cast happens only after this check.
                if (grdList.SelectedValue != null)
                {
                    DataRow drv = ((DataRowView)grdList.SelectedValue).Row;
                    if (drv != null)
                    {
                        lblID.Content = drv["PKID"].ToString().Trim();
                        txtPhone.Text = drv["dPhone"].ToString().Trim();
                        txtName.Text = drv["dName"].ToString().Trim();
                        txtWhatsApp.Text = drv["WhatsApp"].ToString().Trim();
                        txtEmail.Text = drv["dEmail"].ToString().Trim();
                        txtComp.Text = drv["dCompany"].ToString().Trim();
                    }
                }
            }
            catch (Exception ex)
            {
                lblMsg.Content = ex.Message;
            }
        }

        private void bindGrid()
        {
            try
            {
                // Reloads every distributor. Setting SelectedIndex to 0 fills the form through
                // SelectionChanged, and the lines after it write row 0 into the fields again.
                DataTable dtDist = this.objDB.getDistributorAllSep();
                if (dtDist.Rows.Count > 0)
                {
                    grdList.ItemsSource = dtDist.DefaultView;

                    btnDelete.IsEnabled = true;
                    btnUpdate.IsEnabled = true;

                    grdList.SelectedIndex = 0;
                    lblID.Content = dtDist.Rows[0]["PKID"].ToString();
                    txtPhone.Text = dtDist.Rows[0]["dPhone"].ToString();
                    txtName.Text = dtDist.Rows[0]["dName"].ToString();
                    txtWhatsApp.Text = dtDist.Rows[0]["WhatsApp"].ToString();
                    txtEmail.Text = dtDist.Rows[0]["dEmail"].ToString().Trim();
                    txtComp.Text = dtDist.Rows[0]["dCompany"].ToString().Trim();

                    lblMsg.Content = dtDist.Rows.Count.ToString() + " Distributor(s) found";
                }
                else// no data 
                {
                    lblMsg.Content = "No Distributor found. Please add New.";
                    // The emptied list, and the form cleared as New clears it, show nothing
                    // of a record just deleted.
                    grdList.ItemsSource = dtDist.DefaultView;
                    btnNew.Content = "New";
                    btnNew_Click(this, null);
                    // An empty list puts the form straight into Save mode, so the first click
                    // saves.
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

        /// <summary>
        /// Email check used by both save paths. Blank or whitespace-only input returns true;
        /// otherwise the whole string must match the pattern, ignoring case.
        /// </summary>
        private bool isEmailvalid(string EmailAddr)
        {
            if (EmailAddr.Trim().Length == 0)//if string is emapty simply return true
                return true;

            string pattern = @"\A(?:[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\.)+[a-z0-9](?:[a-z0-9-]*[a-z0-9])?)\Z";

            Regex r = new Regex(pattern, RegexOptions.IgnoreCase);
            return r.IsMatch(EmailAddr);
        }

        private void txtWhatsApp_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Blocks the typed input unless its first character is a digit.
            if (!Char.IsDigit(e.Text[0]))
            {
                e.Handled = true;
            }
        }

        private void txtPhone_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Same digit-only filter for the phone box.
            if (!Char.IsDigit(e.Text[0]))
            {
                e.Handled = true;
            }
        }

    }
}
