/*
 * Records an amount owed to a person, with a reason, as one payment entry. On opening, the window
 * builds a data-access object from paths stored in the application properties at startup and fills
 * the recipient-type combo. The chosen type decides which person list fills the second combo. For
 * a type with no list of its own, the person combo is turned off and the entry is saved against
 * "Others" with id 0. Saving checks the inputs, builds a readable sentence and passes everything
 * to addPayment.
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
    /// Interaction logic for admTobePaid.xaml
    /// </summary>
    public partial class admTobePaid : Window
    {
        /// <summary>
        /// Created once in the constructor and used by every handler; it stays null if reading the
        /// application properties throws first.
        /// </summary>
        DBSQL objDB;
        /// <summary>
        /// Name of the logged-in user, sent with each saved payment.
        /// </summary>
        String LogonUser = "";
        /// <summary>
        /// Rows behind cmbPerson for the current recipient type; replaced on every type change.
        /// </summary>
        DataTable tblPersons = new DataTable();
        public admTobePaid()
        {
            InitializeComponent();
            try
            {
                // These keys are set in App.Application_Startup. A missing key makes ToString
                // throw, the catch shows the message, and both combos stay empty.
                string SqlitePath = Application.Current.Properties["SqlitePath"].ToString();
                string connstr = Application.Current.Properties["DbConnStr"].ToString();
                LogonUser = Application.Current.Properties["LoggedUser"].ToString();
                objDB = new DBSQL(connstr, SqlitePath);
                bindComboRecipients(); 
            }
            catch(Exception ex)
            {
                lblMsg.Content = "Error: " + ex.Message;
            }
            
        }

        private void bindComboRecipients()
        {
            try
            {
                DataTable tbl = objDB.getPaymentRecipients();
                // With no recipient rows the combos are left unbound and only the label explains
                // why.
                if (tbl.Rows.Count > 0)
                {
                    cmbRecipient.ItemsSource = tbl.DefaultView;
                    cmbRecipient.SelectedValuePath = "PKID";
                    cmbRecipient.DisplayMemberPath = "PersonType";
                    // Selecting index 0 raises cmbRecipient_SelectionChanged, which binds the
                    // person list. The call below binds it again from the first row's PersonType.
                    cmbRecipient.SelectedIndex = 0;
                    cmbPerson.IsEnabled = true; 
                    string selected = tbl.Rows[0]["PersonType"].ToString().Trim().ToUpper();
                    bindPersonCombo(selected);
                }
                else
                {
                    lblMsg.Content = "No Recipients found. Please add data to master table.";
                }
            }
            catch(Exception ex)
            {
                lblMsg.Content = ex.Message;
            }
        }

        private void bindPersonCombo(string PersonType)
        {
            try
            {
                // The type arrives trimmed and upper-cased, so a row holding " Salesman " matches
                // SALESMAN. Each known type loads its own table and shows its own name column,
                // while the value is always PKID. An empty table clears the list and turns Save
                // off, so nothing is saved without a person.
                switch (PersonType)
                {
                    case "SALESMAN":

                        tblPersons = objDB.getSalesmenCombo();
                        if (tblPersons.Rows.Count > 0)
                        {
                            cmbPerson.ItemsSource = tblPersons.DefaultView;
                            cmbPerson.SelectedValuePath = "PKID";
                            cmbPerson.DisplayMemberPath = "SName";
                            cmbPerson.SelectedIndex = 0;
                            btnSave.IsEnabled = true; 
                            cmbPerson.IsEnabled = true;
                        }
                        else
                        {
                            cmbPerson.ItemsSource = null;
                            lblMsg.Content = "No Salesman found, please add.";
                            btnSave.IsEnabled = false;
                        }
                        break;

                    case "DISTRIBUTOR":

                        tblPersons = objDB.getDistributorsCombo();
                        if (tblPersons.Rows.Count > 0)
                        {
                            cmbPerson.ItemsSource = tblPersons.DefaultView;
                            cmbPerson.SelectedValuePath = "PKID";
                            cmbPerson.DisplayMemberPath = "DName";
                            cmbPerson.SelectedIndex = 0;
                            btnSave.IsEnabled = true; 
                            cmbPerson.IsEnabled = true;
                        }
                        else
                        {
                            cmbPerson.ItemsSource = null;
                            lblMsg.Content = "No Distributor found, please add.";
                            btnSave.IsEnabled = false;
                        }
                        break;

                    case "EMPLOYEE":

                        tblPersons = objDB.getEmployeesCombo();
                        if (tblPersons.Rows.Count > 0)
                        {
                            cmbPerson.ItemsSource = tblPersons.DefaultView;
                            cmbPerson.SelectedValuePath = "PKID";
                            cmbPerson.DisplayMemberPath = "EName";
                            cmbPerson.SelectedIndex = 0;
                            btnSave.IsEnabled = true;
                            cmbPerson.IsEnabled = true;
                        }
                        else
                        {
                            cmbPerson.ItemsSource = null;
                            lblMsg.Content = "No Employee found, please add.";
                            btnSave.IsEnabled = false;
                        }
                        break;

                    case "DOCTOR":

                        tblPersons = objDB.getDoctorsALL();
                        if (tblPersons.Rows.Count > 0)
                        {
                            cmbPerson.ItemsSource = tblPersons.DefaultView;
                            cmbPerson.SelectedValuePath = "PKID";
                            cmbPerson.DisplayMemberPath = "DocName";
                            cmbPerson.SelectedIndex = 0;
                            btnSave.IsEnabled = true;
                            cmbPerson.IsEnabled = true;
                        }
                        else
                        {
                            cmbPerson.ItemsSource = null;
                            lblMsg.Content = "No Doctor found, please add.";
                            btnSave.IsEnabled = false;
                        }
                        break;

                    case "CHARITY":

                        tblPersons = objDB.getCharitiesCombo();
                        if (tblPersons.Rows.Count > 0)
                        {
                            cmbPerson.ItemsSource = tblPersons.DefaultView;
                            cmbPerson.SelectedValuePath = "PKID";
                            cmbPerson.DisplayMemberPath = "ChaName";
                            cmbPerson.SelectedIndex = 0;
                            btnSave.IsEnabled = true;
                            cmbPerson.IsEnabled = true;
                        }
                        else
                        {
                            cmbPerson.ItemsSource = null;
                            lblMsg.Content = "No Charity found, please add.";
                            btnSave.IsEnabled = false;
                        }
                        break;

                    // Any other type has no person list. Turning cmbPerson off here is the signal
                    // btnSave_Click reads to save the entry against "Others" with id 0.
                    default:
                        cmbPerson.ItemsSource  = null;
                        cmbPerson.IsEnabled = false;
                        btnSave.IsEnabled = true; 
                        break;

                }   // end switch
            }
            catch(Exception ex)
            {
                lblMsg.Content = ex.Message;
            }
        }

        private void cmbRecipient_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                lblMsg.Content = "";
                // Reads the type from column index 1 rather than by name, so it relies on
                // PersonType being the second column returned by getPaymentRecipients. A null
                // selection makes drw.Row throw; the empty catch drops it and leaves the person
                // list as it was.
                DataRowView drw = (DataRowView)cmbRecipient.SelectedItem;
                string personType = drw.Row.ItemArray[1].ToString().Trim().ToUpper(); 
                bindPersonCombo(personType);
            }
            catch(Exception)
            { 
            }
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Only blank input is rejected here. Text such as "." or "1.2.3" passes this
                // check, fails later in Convert.ToDecimal, and lands in the catch below.
                if (txtAmt.Text.Trim().Length == 0 || txtReason.Text.Trim().Length == 0)
                {
                    MessageBox.Show("Please enter Amount and Reason for the payment.", "Information missing", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                string sPerson = "";
                string sPersonPKID = "";
                // cmbPerson is disabled only by the default case of bindPersonCombo, so this
                // branch marks a recipient type without a person list.
                if(!cmbPerson.IsEnabled)
                {
                    sPerson = "Others";
                    sPersonPKID = "0";
                }
                else
                {
                    // The type name keeps its stored case, unlike the upper-cased copy used for
                    // the switch. The person id is taken from column index 0 of the person row.
                    DataRowView drw = (DataRowView)cmbRecipient.SelectedItem;
                    sPerson = drw.Row.ItemArray[1].ToString().Trim();
                    DataRowView drw1 = (DataRowView)cmbPerson.SelectedItem;
                    sPersonPKID = drw1.Row.ItemArray[0].ToString().Trim();
                }
 
                // Example: amount "250", type "Doctor" and reason "Checkup fee" give "To be paid
                // Rupees 250 to a Doctor for the reason - Checkup fee".
                string payDetails = "To be paid Rupees " + txtAmt.Text.Trim() + " to a " + sPerson + 
                                    " for the reason - " + txtReason.Text.Trim();

                // The amount is parsed to decimal with the current culture, while the raw text
                // goes into payDetails. A false result from addPayment and any exception both tell
                // the user nothing was saved.
                if (objDB.addPayment(sPersonPKID, sPerson, Convert.ToDecimal(txtAmt.Text.Trim()), txtReason.Text.Trim(),
                                     LogonUser, "To be Paid entry Added", payDetails, "TOBEPAID") == true)
                {
                    MessageBox.Show("To be Paid information saved", "Added", MessageBoxButton.OK, MessageBoxImage.Information);
                }
                else
                { 
                    MessageBox.Show("To be Paid information could not be saved", "Not Added", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            catch(Exception ex)
            {
                MessageBox.Show("To be Paid information could not be saved" + "\n\n" + ex.Message, "Not Added", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void txtAmt_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Only the first character of the input is tested, and repeated dots are not blocked,
            // so the text can still fail to parse on save.
            char c = e.Text[0]; 
            if (!(Char.IsDigit(c) || c == '.'))
            {
                e.Handled = true; //disable keypress
            }
        }
    }
}
