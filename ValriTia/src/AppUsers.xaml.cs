/*
 * Lets an administrator list, add, remove and change application users and their roles. The
 * constructor binds the role combo and Window_Loaded fills the grid. Selecting a grid row copies
 * its username and role into the form, and the buttons then act on that form. Adding a user,
 * removing one or changing a role rebinds the grid through bindGrid, which also records whether
 * any user exists. Closing the window before any user has been found shuts the whole application
 * down. Exceptions in handlers go to objDB.LogError with the logged-in user instead of being
 * shown.
 */
using ValneFen.DAL.Data;
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ValriTia
{
    /// <summary>
    /// Interaction logic for AppUsers.xaml
    /// </summary>
    public partial class AppUsers : Window
    {
        DBSQL objDB; 
        /// <summary>
        /// Set true by bindGrid once a user row is seen and never set back to false; read by
        /// Window_Unloaded.
        /// </summary>
        public Boolean AppUsersFound { get; set; } = false;

        public AppUsers()
        {
            InitializeComponent();
            try
            {
                string sqlitePath = Application.Current.Properties["SqlitePath"].ToString();
                string connstr = Application.Current.Properties["DbConnStr"].ToString();
                objDB = new DBSQL(connstr, sqlitePath);
                // Roles bind with Rolename as the value and RoleDesc as the text.
                // grdList_SelectionChanged and the add and role buttons rely on SelectedValue
                // being a Rolename.
                DataTable rolestbl = objDB.getAppRoles();
                if (rolestbl.Rows.Count > 0)
                {
                    cmbRole.ItemsSource = rolestbl.DefaultView;
                    cmbRole.SelectedValuePath = "Rolename";
                    cmbRole.DisplayMemberPath = "RoleDesc";
                }
                else
                {
                    tbMsg.Text = "Roles have not been created in the application.";
                }
            }
            catch (System.Exception ex)
            {
                tbMsg.Text = ex.Message;
            }

        }

        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            // if no app user was found, close the application, so the user can restart the app
            // which will find the users. 
            if (AppUsersFound == false)
            {
                Application.Current.Shutdown(); 
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        { 
            try
            {
               // bindGrid catches its own exceptions, so this catch only sees failures outside
               // that call.
               bindGrid();  
            }
            catch(System.Exception ex)
            {
                string LoggedUser = Application.Current.Properties["LoggedUser"].ToString();
                objDB.LogError(ex, "AppUsers", "Window_Loaded", LoggedUser); 
            }
        }
        
        private void grdList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // The grid has no SelectedValuePath, so SelectedValue is the selected DataRowView
                // itself.
                if (grdList.SelectedValue != null)
                {
                    DataRow drow = ((DataRowView)grdList.SelectedValue).Row;
                    if (drow != null)
                    {
                        txtUserName.Text = drow["Username"].ToString().Trim();
                        // ShortRole is matched against the Rolename values of cmbRole. The
                        // password box is not filled, so a password update needs a new password
                        // typed.
                        string srole = drow["ShortRole"].ToString().Trim();
                        cmbRole.SelectedValue = srole;
                    }
                }
            }
            catch (System.Exception ex)
            {
                string LoggedUser = Application.Current.Properties["LoggedUser"].ToString();
                objDB.LogError(ex, "AppUsers", "grdList_SelectionChanged", LoggedUser);
            }
        }

        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // After a successful add the button doubles as Reset. Clicking it then only clears
                // the form and restores the Add User caption, without creating anyone.
                if (btnAdd.Content.ToString().ToUpper().Trim() == "RESET")
                {
                    txtUserName.Text = "";
                    txtPwd.Password = "";
                    cmbRole.SelectedIndex = -1;
                    btnAdd.Content = "Add User";
                    return;
                }
                
                if (dataReady() == true)
                {  
                    // Username and password are stored trimmed, the same trimming btnUpd_Click
                    // uses, so leading or trailing spaces in a password are dropped.
                    if(objDB.addUserToApp(txtUserName.Text.Trim(), txtPwd.Password.Trim(), cmbRole.SelectedValue.ToString()))
                    {
                        btnAdd.Content = "Reset";
                        // The audit entry is written before the grid refresh, which selects the
                        // first row and fills the form with that user. Both success and failure
                        // are recorded against the logged-in user.
                        objDB.LogAuditTrail("User creation", "New user : " + txtUserName.Text.Trim() +
                                      " created.", Application.Current.Properties["LoggedUser"].ToString());
                        bindGrid(); // refresh grid
                    }
                    else
                    {
                        MessageBox.Show("User was not created. Please check Username," +
                                    " Password and select Role for a new user and click on 'Add User' button.",
                                    "Not Created", MessageBoxButton.OK, MessageBoxImage.Warning);
                        objDB.LogAuditTrail("User creation", "New user : " + txtUserName.Text.Trim() +
                                    " NOT created due to error.", Application.Current.Properties["LoggedUser"].ToString());
                    }
                }
            }
            catch (System.Exception ex)
            {
                string LoggedUser = Application.Current.Properties["LoggedUser"].ToString();
                objDB.LogError(ex, "AppUsers", "btnAdd_Click", LoggedUser);
            }
        }
        private Boolean dataReady()
        {
            // Collects every problem into one message instead of stopping at the first. Example:
            // username "ab" with no role selected gives one box with two lines, and the method
            // returns false. An exception also leaves res false.
            Boolean res = false; 
            string err = "";
            try
            {
                if (txtUserName.Text.Trim().Length < 4)
                {
                    err = "Username must be at least 4 characters. \n";
                }

                if (txtPwd.Password.Trim().Length < 4)
                {
                    err = err + "Password must be at least 4 characters. \n";
                }

                if (cmbRole.SelectedIndex < 0)
                {
                    err = err + "Please select a Role. \n";
                }
                if (err.Length == 0)
                {
                    res = true;
                }
                else
                {
                    MessageBox.Show(err, "Data Validation", MessageBoxButton.OK, MessageBoxImage.Error);
                } 
            }
            catch(System.Exception ex)
            {
                string LoggedUser = Application.Current.Properties["LoggedUser"].ToString();
                objDB.LogError(ex, "AppUsers", "dataready()", LoggedUser);
            }

            return res;
        }
 
        private void txtUserName_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            char c = e.Text[0];
            // Only letters and digits get through, so spaces never reach a username; only the
            // first character of the input is tested.
            if (!(Char.IsLetterOrDigit(c)))
            {
                e.Handled = true; //disable keypress
            }
        }

        private void btnDisable_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string username = txtUserName.Text.Trim();
                // The only check is the four-character minimum. The name need not match a grid
                // row, and the result of DisabelAppUser alone decides success.
                if (username.Length >= 4)
                {
                    if (objDB.DisabelAppUser(username))
                    {
                        MessageBox.Show("User " + username + " removed from the application.", "User Removed", MessageBoxButton.OK, MessageBoxImage.Information);
                        bindGrid();
                    }
                    else
                    {
                        tbMsg.Text = "User was not removed from the application.";
                    }
                }
                else
                {
                    MessageBox.Show("Please select the user in the list for removing.", "Data Validation", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            catch (System.Exception ex)
            {
                string LoggedUser = Application.Current.Properties["LoggedUser"].ToString();
                objDB.LogError(ex, "AppUsers", "btnDisable_Click", LoggedUser);
            }
        }

        private void btnUpd_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Both fields are checked against the same four-character minimum that dataReady
                // uses. The grid is not rebound after a password change.
                if (txtUserName.Text.Trim().Length < 4 || txtPwd.Password.Trim().Length < 4)
                {
                    MessageBox.Show("Username and Password must be at least 4 characters.", "Invalid Username/Password", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                if (objDB.UpdateAppUserPassword(txtUserName.Text.Trim(), txtPwd.Password.Trim()))
                {
                    MessageBox.Show("Password updated for " + txtUserName.Text.Trim() + ".", "Password Update", MessageBoxButton.OK, MessageBoxImage.Information);
                }
                else
                {
                    MessageBox.Show("Password could not be updated for " + txtUserName.Text.Trim() + ".", "Password Update", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            catch (System.Exception ex)
            {
                string LoggedUser = Application.Current.Properties["LoggedUser"].ToString();
                objDB.LogError(ex, "AppUsers", "btnUpd_Click", LoggedUser);
            }
        }

        private void btnUpdRole_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Checks only that a role is selected, not that it differs from the user's current
                // role.
                if (txtUserName.Text.Trim().Length < 4 || cmbRole.SelectedIndex < 0)
                {
                    MessageBox.Show("Username must be at least 4 characters and Role should be selected.", "Invalid Username/Role", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                if (objDB.UpdateAppUserRole(txtUserName.Text.Trim(), cmbRole.SelectedValue.ToString().Trim() ))
                {
                    MessageBox.Show("Role updated for " + txtUserName.Text.Trim() + ".", "Role Update", MessageBoxButton.OK, MessageBoxImage.Information);
                    // Rebinding selects row 0 again, so the form moves to the first user rather
                    // than staying on the one just changed.
                    bindGrid();
                }
                else
                {
                    MessageBox.Show("Role could not be updated for " + txtUserName.Text.Trim() + ".", "Role Update", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            catch (System.Exception ex)
            {
                string LoggedUser = Application.Current.Properties["LoggedUser"].ToString();
                objDB.LogError(ex, "AppUsers", "btnUpdRole_Click", LoggedUser);
            }
        }

        private void bindGrid()
        {
            try
            {
                DataTable dtable = objDB.getAppUsers();
                // Only a non-empty result sets AppUsersFound, which is what lets the window close
                // without shutting the application down.
                if (dtable.Rows.Count > 0)
                {
                    AppUsersFound = true;
                    tbMsg.Text = dtable.Rows.Count.ToString().Trim() + " user(s) found";
                    grdList.ItemsSource = dtable.DefaultView;
                    btnDisable.IsEnabled = true;
                    btnUpd.IsEnabled = true;
                    grdList.Focus();
                    // Setting the index after binding raises grdList_SelectionChanged, which fills
                    // the form with the first user.
                    grdList.SelectedIndex = 0;
                }
                else
                {
                    MessageBox.Show("No users found. Please enter Username," +
                                    " Password and select Role for a new user and click on 'Add User' button.",
                                    "No Users", MessageBoxButton.OK, MessageBoxImage.Warning);
                    // With no users, the remove and password buttons are turned off and the
                    // caption returns to Add User; btnUpdRole is left as it is.
                    btnDisable.IsEnabled = false;
                    btnUpd.IsEnabled = false;
                    btnAdd.Content = "Add User";
                }
            }
            catch (System.Exception ex)
            {
                string LoggedUser = Application.Current.Properties["LoggedUser"].ToString();
                objDB.LogError(ex, "AppUsers", "bindGrid", LoggedUser);
            }
        }
    }
}
