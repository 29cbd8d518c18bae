/*
 * Maintains the salesmen list: the grid shows every salesman, and selecting a row copies its
 * fields into the text boxes. From there the buttons add, update or delete through DBSQL. The
 * hidden lblID label carries the selected PKID between the grid and the update and delete calls.
 * The New button's caption doubles as a mode flag, switching between clearing the form and saving
 * it. After each successful change, bindGrid reloads the list and reselects the first row.
 */
using ValneFen.DAL.Data;
using System;
using System.Linq;
using System.Data;
using System.Windows;
using System.Windows.Controls;

namespace ValriTia
{
    public partial class admSalesmen : Window
    {
        private DBSQL objDB;
        private string LogonUser = "";

        public admSalesmen()
        {
            InitializeComponent();
            try
            {
                string FilePath = Application.Current.Properties["SqlitePath"].ToString();
                string ConnStr = Application.Current.Properties["DbConnStr"].ToString();
                LogonUser = Application.Current.Properties["LoggedUser"].ToString();
                objDB = new DBSQL(ConnStr, FilePath);
                bindGrid(); 
            }
            catch (Exception ex)
            {
                lblMsg.Content = ex.Message;
            }
        }

        /// <summary>
        /// In New mode the form is cleared, the caption becomes Save, and Update and Delete are
        /// disabled so the emptied lblID goes unused. The next click validates and adds. When
        /// bindGrid finds no rows it sets the caption to Save itself, so the first click saves
        /// straight away.
        /// </summary>
        private void btnNew_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (btnNew.Content.ToString().ToUpper().Trim() == "NEW")
                {
                    lblID.Content = "";
                    txtPhone.Text = "";
                    txtName.Text = "";
                    txtDues.Text = "0";
                    txtComp.Text = "";
                    txtEmail.Text = "";
                    btnNew.Content = "Save";
                    btnDelete.IsEnabled = false;
                    btnUpdate.IsEnabled = false;
                }
                else
                {
                    // Phone, Name and Company are required. Email is optional because isEmailvalid
                    // accepts empty text, though the message asks for it.
                    if (txtPhone.Text.Trim().Length == 0 || txtName.Text.Trim().Length == 0 || txtComp.Text.Trim().Length == 0)
                    {
                        MessageBox.Show("Please enter at least Phone, Name, Company and valid Email address of the Salesman to save.", "Incomplete information",
                        MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                    else if (!isEmailvalid(txtEmail.Text.Trim())) //check email addr validity
                    {
                        MessageBox.Show("Please enter valid Email address of the Salesman to save.", "Incomplete information", MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                    else
                    {
                        //finally save it, after required information validation
                        decimal dues = 0;
                        // Empty dues count as 0. Non-numeric dues make decimal.Parse throw, and
                        // the catch shows the error in lblMsg without saving.
                        if (txtDues.Text.Trim().Length > 0)
                        {
                            dues = decimal.Parse(txtDues.Text.Trim());
                        }
                        // A positive value from addSalesman counts as success; it sits in lblID
                        // until bindGrid replaces it with the first row's PKID. Zero or less is
                        // reported as a possibly duplicate phone.
                        int iID = objDB.addSalesman(txtName.Text.Trim(), txtPhone.Text.Trim(), txtEmail.Text.Trim(), txtComp.Text.Trim(), dues);
                        lblID.Content = iID.ToString();
                        if (iID > 0)
                        {
                            MessageBox.Show("Salesman information Added", "Added", MessageBoxButton.OK, MessageBoxImage.Information);
                            btnNew.Content = "New";
                            btnDelete.IsEnabled = true;
                            btnUpdate.IsEnabled = true;
                            bindGrid();
                        }
                        else
                        {
                            MessageBox.Show("Salesman was not added. Please check if Phone number is already registered.", "Not Added", MessageBoxButton.OK, MessageBoxImage.Warning);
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
        /// Updates the salesman whose PKID is in lblID with the trimmed field values. A failed
        /// update shows no message, but the grid is reloaded either way.
        /// </summary>
        private void btnUpdate_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                decimal dues = 0;
                if (txtDues.Text.Trim().Length > 0)
                {
                    dues = decimal.Parse(txtDues.Text.Trim());
                }

                // A non-empty invalid email stops the update early with its own message. An empty
                // one passes, since isEmailvalid returns true for it.
                if (txtEmail.Text.Trim().Length > 0)
                {
                    if (!isEmailvalid(txtEmail.Text.Trim()))
                    {
                        MessageBox.Show("Please enter valid Email address of the Salesman to save.", "Incomplete information", MessageBoxButton.OK, MessageBoxImage.Warning);
                        return;
                    }
                }

                if (txtPhone.Text.Trim().Length > 0 && txtName.Text.Trim().Length > 0 && txtComp.Text.Trim().Length > 0 && isEmailvalid(txtEmail.Text.Trim()))
                {
                    if (objDB.UpdateSalesman(lblID.Content.ToString().Trim(), txtName.Text.Trim(), txtPhone.Text.Trim(), txtEmail.Text.Trim(), 
                                        txtComp.Text.Trim(), dues) == true)
                    {
                        MessageBox.Show("Salesman information Updated", "Information Updated", MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                    bindGrid();
                }
                else //some blank fields are there
                {
                    MessageBox.Show("Please enter at least Phone, Name, Company and valid Email address of the Salesman to save.", "Incomplete information",
                        MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
            catch (Exception ex)
            {
                lblMsg.Content = ex.Message;
            }
        }

        /// <summary>
        /// Deletes by the PKID in lblID after a Yes/No prompt, passing the user, the action DELETE
        /// and a text naming the salesman.
        /// </summary>
        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (MessageBox.Show("Are you sure that you want to delete the information of the selected Salesman? \n\n " +
                    "It can not be retrieved later.", "Delete Salesman from system", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    string msg = "Salesman " + txtName.Text.Trim() + " DELETED from system";
                    if (objDB.DeleteSalesman(lblID.Content.ToString().Trim(), LogonUser, "DELETE", msg))
                    {
                        lblMsg.Content = "Salesman deleted from the system";
                        bindGrid();
                    }
                    else
                    {
                        lblMsg.Content = "Error: Salesman could not be deleted from the system";
                    }
                }
            }
            catch (Exception ex)
            {
                lblMsg.Content = ex.Message;
            }
        }

        /// <summary>
        /// With no SelectedValuePath set, SelectedValue is the row's DataRowView. When a rebind
        /// clears the selection it is null, and the resulting exception is swallowed, leaving the
        /// text boxes unchanged.
        /// </summary>
        private void grdList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                DataRow drSelected = ((DataRowView)grdList.SelectedValue).Row;
                if (drSelected != null)
                {
                    lblID.Content = drSelected["PKID"].ToString().Trim();
                    txtPhone.Text = drSelected["Phone"].ToString().Trim();
                    txtName.Text = drSelected["Name"].ToString().Trim();
                    if(drSelected["PastDues"] != null)
                    {
                        txtDues.Text = drSelected["PastDues"].ToString().Trim();    
                    }
                    else
                    {
                        txtDues.Text = "0";
                    }
                    txtEmail.Text = drSelected["Email"].ToString().Trim();
                    txtComp.Text = drSelected["Company"].ToString().Trim();
                }
            }
            catch(Exception)
            {
                
            }
        }

        /// <summary>
        /// Expects the columns PKID, Phone, Name, PastDues, Email and Company. Besides filling the
        /// grid, it loads row 0 into the form and enables Update and Delete. With no rows it
        /// switches the form to add mode instead.
        /// </summary>
        private void bindGrid()
        {
            try
            {
                DataTable dt = objDB.getSalesmenAllSep();
                if (dt.Rows.Count > 0)
                {
                    grdList.ItemsSource = dt.DefaultView;
                    btnDelete.IsEnabled = true;
                    btnUpdate.IsEnabled = true;
                    grdList.SelectedIndex = 0;
                    lblID.Content = dt.Rows[0]["PKID"].ToString();
                    txtPhone.Text = dt.Rows[0]["Phone"].ToString();
                    txtName.Text = dt.Rows[0]["Name"].ToString();
                    txtDues.Text = dt.Rows[0]["PastDues"].ToString();
                    txtEmail.Text = dt.Rows[0]["Email"].ToString().Trim();
                    txtComp.Text = dt.Rows[0]["Company"].ToString().Trim();
                    lblMsg.Content = dt.Rows.Count.ToString() + " Salesmen found";
                }
                else
                {
                    lblMsg.Content = "No Salesman found. Please add New.";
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
            catch (Exception ex)
            {
                lblMsg.Content = ex.Message;
            }
        }

        bool isEmailvalid(string EmailAddr)
        {            
            if (EmailAddr.Trim().Length == 0)
                return true;

            string pattern = @"\A(?:[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\.)+[a-z0-9](?:[a-z0-9-]*[a-z0-9])?)\Z";
            System.Text.RegularExpressions.Regex reg = new System.Text.RegularExpressions.Regex(pattern, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            return reg.IsMatch(EmailAddr);
        }

        /// <summary>
        /// Only digits enter the phone box, so spaces, dashes and a leading plus are rejected as
        /// they are typed.
        /// </summary>
        private void txtPhone_PreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            char chk = e.Text[0];
            if (!char.IsDigit(chk))
            {
                e.Handled = true;
            }
        }
    }
}
