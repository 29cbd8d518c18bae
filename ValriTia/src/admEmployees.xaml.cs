/*
 * Manages employee records like the doctor screen: a DBSQL instance from application settings, a
 * grid that bindGrid reloads after every change, and btnNew toggling between clearing the form and
 * saving it. Each record carries first and last name, phone, email, address, salary, a
 * police-vetting flag and start and end dates. Add and update read the same controls, turn the
 * checkbox into "Y" or "N" and parse the salary before validating, while isEmailvalid keeps email
 * optional but well-formed. Names are stored as one EmpName value that the grid handlers split
 * back into two boxes, and key filters keep phone and salary input numeric.
 */
using ValneFen.DAL.Data;
using System;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ValriTia
{
    /// <summary>
    /// Interaction logic for admEmployees.xaml
    /// </summary>
    public partial class admEmployees : Window
    {
        /// <summary>
        /// Created once in the constructor and shared by every handler; it stays null if the
        /// settings could not be read.
        /// </summary>
        DBSQL objDB;
        /// <summary>
        /// Logged-in user name, passed to DeleteEmployee with the action and log text.
        /// </summary>
        string LogonUser = "";
        public admEmployees()
        {
            InitializeComponent();
            try
            {
                string strPath = Application.Current.Properties["SqlitePath"].ToString();
                string strCon = Application.Current.Properties["DbConnStr"].ToString();
                LogonUser = Application.Current.Properties["LoggedUser"].ToString();
                objDB = new DBSQL(strCon,strPath);
                bindGrid();
                // Only today or later can be picked as an end date; an earlier stored end date is
                // still shown, as the picker then starts at that date.
                dpEnd.DisplayDateStart = DateTime.Today;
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
                // The police-vetting flag travels as "Y" or "N"; the grid handlers read it back
                // the same way.
                String strPolice = "N"; 
                if (chkPolice.IsChecked == true)
                {
                    strPolice = "Y"; 
                }
                decimal dSal=0;
                // An empty box leaves salary at 0; text such as "1.2.3", which the key filter lets
                // through, makes decimal.Parse throw and the catch shows the message in lblMsg.
                // Parsing runs before the mode check, so it also happens on a "New" click.
                if (txtSalary.Text.Trim().Length > 0)
                {
                    dSal = decimal.Parse(txtSalary.Text.Trim());
                }
                // "New" clears the form, defaults salary to 0 and the start date to today, and
                // switches the button to "Save".
                if (btnNew.Content.ToString().ToUpper().Trim() == "NEW")
                {
                    lblID.Content = "";
                    txtPhone.Text = "";
                    txtFname.Text = "";
                    txtLname.Text = "";
                    txtSalary.Text = "0";
                    txtAddr.Text = "";
                    txtEmail.Text = "";
                    chkPolice.IsChecked = false;
                    dpStart.SelectedDate = DateTime.Today;
                    dpEnd.Text = "";
                    btnNew.Content = "Save";
                    btnDelete.IsEnabled = false;
                    btnUpdate.IsEnabled = false;
                }
                else
                {
                    // Checks run in order: required fields, then email format, then the sign of
                    // the salary; each failure returns without saving.
                    if (txtPhone.Text.Trim().Length == 0 || txtFname.Text.Trim().Length == 0 || txtLname.Text.Trim().Length == 0 || txtAddr.Text.Trim().Length == 0 || txtSalary.Text.Trim().Length == 0 || dpStart.ToString().Length == 0)
                    {
                        MessageBox.Show("Please enter at least Phone, First Name, Last Name, Address, Salary, Start Date and valid Email address of the Employee to save.", "Incomplete information", MessageBoxButton.OK, MessageBoxImage.Warning);
                        return;
                    }
                    else if (!isEmailvalid(txtEmail.Text.Trim()))
                    {
                        MessageBox.Show("Please enter valid Email address of the Employee to save.", "Incomplete information", MessageBoxButton.OK, MessageBoxImage.Warning);
                        return;
                    }
                    else if (dSal < (decimal)0.0)
                    {
                        MessageBox.Show("Salary can not be negative number.", "Incomplete information", MessageBoxButton.OK, MessageBoxImage.Warning);
                        dSal = 0;
                        return;
                    }
                    // addEmployee returns the new PKID; zero or less means nothing was stored.
                    int iID = objDB.addEmployee(txtFname.Text.Trim(), txtLname.Text.Trim(), txtPhone.Text.Trim(), txtEmail.Text.Trim(), txtAddr.Text.Trim(), strPolice, dpStart.ToString(), dpEnd.ToString(), dSal);
                    lblID.Content = iID.ToString();
                    if (iID > 0)
                    {
                        MessageBox.Show("Employee information Added", "Added", MessageBoxButton.OK, MessageBoxImage.Information);
                        btnNew.Content = "New";
                        btnDelete.IsEnabled = true;
                        btnUpdate.IsEnabled = true;
                        bindGrid();
                    }
                    else
                    {
                        MessageBox.Show("Employee was not added. Please check if Phone number is already registered.", "Not Added", MessageBoxButton.OK, MessageBoxImage.Warning);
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
                String strPolice = "N";
                if (chkPolice.IsChecked==true)
                {
                    strPolice = "Y"; 
                }
                decimal dSal = 0;
                if (txtSalary.Text.Trim().Length > 0)
                {
                    dSal = decimal.Parse(txtSalary.Text.Trim());
                }
                // Email is optional on update, but a non-empty one must be valid; this gives the
                // specific message before the general check below.
                if (txtEmail.Text.Trim().Length > 0 && !isEmailvalid(txtEmail.Text.Trim()))
                {
                    MessageBox.Show("Please enter valid Email address of the Employee to save.", "Incomplete information", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
                if (txtPhone.Text.Trim().Length > 0 && txtFname.Text.Trim().Length > 0 && txtLname.Text.Trim().Length > 0 && txtAddr.Text.Trim().Length > 0 && txtSalary.Text.Trim().Length > 0 && dpStart.ToString().Length>0 && isEmailvalid(txtEmail.Text.Trim()))
                {
                    // Any result above zero counts as success; the grid reloads either way, which
                    // moves the form back to the first employee.
                    if (objDB.UpdateEmployee(lblID.Content.ToString().Trim(), txtFname.Text.Trim(), txtLname.Text.Trim(), txtPhone.Text.Trim(), txtEmail.Text.Trim(), txtAddr.Text.Trim(), strPolice, dpStart.ToString(), dpEnd.ToString(), dSal) > 0)
                    {
                        MessageBox.Show("Employee information Updated", "Information Updated", MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                    bindGrid();
                }
                else
                {
                    MessageBox.Show("Please enter at least Phone, First Name, Last Name, Address, Salary, Start Date and valid Email address of the Employee to save.", "Incomplete information", MessageBoxButton.OK, MessageBoxImage.Warning);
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
                if (MessageBoxResult.Yes == MessageBox.Show("Are you sure that you want to delete the information of the selected Employee? \n\n It can not be retrieved later.", "Delete Employee from system", MessageBoxButton.YesNo, MessageBoxImage.Question))
                {
                    // Log text joins first and last name, so first "Jane" and last "Doe" give
                    // "Employee Jane Doe DELETED from system".
                    string strLog = "Employee " + txtFname.Text.Trim() + " " + txtLname.Text.Trim() + " DELETED from system";
                    if (objDB.DeleteEmployee(lblID.Content.ToString().Trim(),LogonUser,"DELETE",strLog))
                    {
                        lblMsg.Content = "Employee deleted from the system";
                        bindGrid();
                    }
                    else
                    {
                        lblMsg.Content = "Error: Employee could not be deleted from the system";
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
                // When the selection is cleared, SelectedValue is null and so is the row.
                DataRow row = (grdList.SelectedValue as DataRowView)?.Row;
                if (row != null)
                {
                    lblID.Content = row["PKID"].ToString().Trim();
                    txtPhone.Text = row["Phone"].ToString().Trim();
                    // EmpName holds "Last, First": "Doe, Jane" splits into index 0 "Doe" for the
                    // last name and index 1 " Jane", trimmed to "Jane", for the first. A name
                    // without a comma makes index 1 throw, and the catch shows the error.
                    string[] strSplit=row["EmpName"].ToString().Split(new char[]{','});
                    txtFname.Text = strSplit[1].Trim();
                    txtLname.Text = strSplit[0].Trim();
                    if (row["Salary"] != null)
                    {
                        txtSalary.Text = row["Salary"].ToString().Trim();
                    }
                    else
                    {
                        txtSalary.Text = "0";
                    }
                    txtEmail.Text = row["Email"].ToString().Trim();
                    txtAddr.Text = row["Address"].ToString().Trim();
                    // Only "Y", in any case and with spaces trimmed, checks the box; any other
                    // value unchecks it.
                    if (row["PV"].ToString().Trim().ToUpper()=="Y")
                    {
                        chkPolice.IsChecked = true;
                    }
                    else
                    {
                        chkPolice.IsChecked = false;
                    }
                    // Blank date text clears the picker instead of parsing; non-blank text is the
                    // dd-MM-yyyy text of getEmployeesALL.
                    if (row["EmpStart"].ToString().Trim().Length > 0)
                    {
                        dpStart.SelectedDate = DateTime.ParseExact(row["EmpStart"].ToString(), "dd-MM-yyyy", CultureInfo.InvariantCulture);
                    }
                    else
                    {
                        dpStart.Text = "";
                    }
                    if (row["EmpEnd"].ToString().Trim().Length > 0)
                    {
                        dpEnd.SelectedDate = DateTime.ParseExact(row["EmpEnd"].ToString(), "dd-MM-yyyy", CultureInfo.InvariantCulture);
                    }
                    else
                    {
                        dpEnd.Text = "";
                    }

                }

            }
            catch (Exception Ex)
            {
                lblMsg.Content = Ex.Message;
            }
        }
        /// <summary>
        /// Reloads all employees and copies the first row into the form the same way
        /// SelectionChanged does; with no rows it puts btnNew into "Save" mode.
        /// </summary>
        private void bindGrid()
        {
            try
            {
                DataTable dt = objDB.getEmployeesALL();
                if (dt.Rows.Count > 0)
                {
                    grdList.ItemsSource = dt.DefaultView;
                    btnDelete.IsEnabled = true;
                    btnUpdate.IsEnabled = true;
                    grdList.SelectedIndex = 0;
                    lblID.Content = dt.Rows[0]["PKID"].ToString();
                    txtPhone.Text = dt.Rows[0]["Phone"].ToString();
                    // Same "Last, First" split as in SelectionChanged; a name without a comma
                    // throws here and the catch puts the error text in lblMsg instead of the
                    // count.
                    string[] strSplit = dt.Rows[0]["EmpName"].ToString().Split(new char[] { ',' });
                    txtFname.Text = strSplit[1].Trim();
                    txtLname.Text = strSplit[0].Trim();
                    txtSalary.Text = dt.Rows[0]["Salary"].ToString();
                    txtEmail.Text = dt.Rows[0]["Email"].ToString().Trim();
                    txtAddr.Text = dt.Rows[0]["Address"].ToString().Trim();
                    if (dt.Rows[0]["PV"].ToString().Trim().ToUpper() == "Y")
                    {
                        chkPolice.IsChecked = true;
                    }
                    else
                    {
                        chkPolice.IsChecked = false;
                    }
                    if (dt.Rows[0]["EmpStart"].ToString().Trim().Length > 0)
                    {
                        dpStart.SelectedDate = DateTime.ParseExact(dt.Rows[0]["EmpStart"].ToString(), "dd-MM-yyyy", CultureInfo.InvariantCulture);
                    }
                    else
                    {
                        dpStart.Text = "";
                    }
                    if (dt.Rows[0]["EmpEnd"].ToString().Trim().Length > 0)
                    {
                        dpEnd.SelectedDate = DateTime.ParseExact(dt.Rows[0]["EmpEnd"].ToString(), "dd-MM-yyyy", CultureInfo.InvariantCulture);
                    }
                    else
                    {
                        dpEnd.Text = "";
                    }
                    lblMsg.Content = dt.Rows.Count.ToString() + " Employee(s) found";
                }
                else
                {
                    lblMsg.Content = "No Employees found. Please add New.";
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

        bool isEmailvalid(String EmailAddr)
        {
            if (EmailAddr.Trim().Length == 0)
            {
                return true;
            }
            return Regex.IsMatch(EmailAddr,
                @"\A(?:[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\.)+[a-z0-9](?:[a-z0-9-]*[a-z0-9])?)\Z",
                RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// Only the first character of each text input is checked; digits and '.' pass and
        /// everything else is blocked, so '-' cannot be typed.
        /// </summary>
        private void txtSalary_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            char pressedValue = e.Text[0];
            if (!Char.IsDigit(pressedValue) && pressedValue != '.') e.Handled = true;
        }

        /// <summary>
        /// Digits only, so spaces, '+' or '-' cannot be typed into the phone box.
        /// </summary>
        private void txtPhone_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            char pressedValue = e.Text[0];
            if (!Char.IsDigit(pressedValue)) e.Handled = true;
        }
    }
}
