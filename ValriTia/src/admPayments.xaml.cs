/*
 * Records one payment from the form to the database through DBSQL. The constructor reads the
 * connection settings and the user from application properties, then fills the recipient combo.
 * Choosing a recipient type rebinds the person combo from the matching DBSQL list. Save sends the
 * amount, the reason and the chosen person to addPayment. The person combo's IsEnabled flag is
 * shared state: bindPersonCombo turns it off for types it does not list, and btnSave_Click reads
 * it to decide between a listed person and Others.
 */
using ValneFen.DAL.Data;
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;

namespace ValriTia
{
    public partial class admPayments : Window
    {
        /// <summary>
        /// Name of the logged-in user, passed to addPayment with every saved payment.
        /// </summary>
        private string LogonUser = "";
        private DBSQL objDB;
        /// <summary>
        /// Holds the person list last loaded by bindPersonCombo; each recipient change replaces it
        /// with a fresh table.
        /// </summary>
        private DataTable tblPersons = new DataTable();

        public admPayments()
        {
            InitializeComponent();
            try
            {
                // If any of these three application properties is missing, the lookup yields null
                // and ToString throws. objDB then stays unset and the window opens showing only
                // the error.
                string FilePath = Application.Current.Properties["SqlitePath"].ToString();
                string ConnStr = Application.Current.Properties["DbConnStr"].ToString();
                LogonUser = Application.Current.Properties["LoggedUser"].ToString();
                objDB = new DBSQL(ConnStr, FilePath);
                bindComboRecipients();
            }
            catch (Exception ex)
            {
                lblMsg.Content = "Error: " + ex.Message;
            }
        }

        /// <summary>
        /// Binds the recipient types with PKID as value and PersonType as text, then loads the
        /// persons for the first type. An empty table leaves both combos unbound and shows a hint
        /// instead.
        /// </summary>
        void bindComboRecipients()
        {
            try
            {
                DataTable dt = objDB.getPaymentRecipients();
                if (dt.Rows.Count > 0) //there is some data
                {
                    cmbRecipient.ItemsSource = dt.DefaultView;
                    cmbRecipient.SelectedValuePath = "PKID";
                    cmbRecipient.DisplayMemberPath = "PersonType";
                    // Selecting index 0 raises cmbRecipient_SelectionChanged, which binds the
                    // person combo. The explicit call below then binds the same type a second
                    // time.
                    cmbRecipient.SelectedIndex = 0;
                    cmbPerson.IsEnabled = true;
                    
                    //populate the second combo
                    string PersonType = dt.Rows[0]["PersonType"].ToString().Trim().ToUpper();
                    bindPersonCombo(PersonType);
                }
                else
                {
                    //if nothing found, e.g. init issue
                    lblMsg.Content = "No Recipients found. Please add data to master table.";
                }
            }
            catch (Exception ex)
            {
                lblMsg.Content = ex.Message;
            }
        }

        /// <summary>
        /// Maps an upper-cased recipient type to its DBSQL list and display column, all keyed by
        /// PKID: SALESMAN uses SName, DISTRIBUTOR DName, EMPLOYEE EName, DOCTOR DocName and CHARITY
        /// ChaName. Callers trim and upper-case first, so a stored type such as ' Doctor' still
        /// matches DOCTOR.
        /// </summary>
        void bindPersonCombo(string PersonType)
        {
            try
            {

                switch (PersonType)
                {
                    case "SALESMAN":
                        tblPersons = objDB.getSalesmenCombo();
                        // With no persons of a known type, Save is disabled rather than falling
                        // back to Others; only the combo's items are cleared.
                        if (tblPersons.Rows.Count > 0) // there is some data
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
                        if (tblPersons.Rows.Count > 0) //there is some data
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
                        if (tblPersons.Rows.Count > 0) //there is some data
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
                        if (tblPersons.Rows.Count > 0) //there is some data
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
                        if (tblPersons.Rows.Count > 0) //there is some data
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
                    // Any other type disables cmbPerson but keeps Save enabled. btnSave_Click
                    // reads the disabled combo and stores the payment with PersonType Others and
                    // PersonID 0.
                    default:
                        cmbPerson.ItemsSource = null;
                        cmbPerson.IsEnabled = false;
                        btnSave.IsEnabled = true;
                        break;
                }
            }
            catch (Exception ex)
            {
                lblMsg.Content = ex.Message;
            }
        }

        /// <summary>
        /// Takes the type from column 1 of the selected recipient row. This relies on PersonType
        /// being the table's second column, while bindComboRecipients looks it up by name. Clearing
        /// lblMsg first drops an old 'No ... found' text before the rebind can set a new one.
        /// </summary>
        private void cmbRecipient_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                lblMsg.Content = "";
                string PersonType = ((DataRowView)cmbRecipient.SelectedItem).Row.ItemArray[1].ToString().Trim().ToUpper();

                //populate the second combo
                bindPersonCombo(PersonType);
            }
            catch(Exception)
            {

            }
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Amount and Reason are both required; text made only of whitespace counts as
                // empty.
                if(txtAmt.Text.Trim().Length == 0 || txtReason.Text.Trim().Length == 0)
                {
                    MessageBox.Show("Please enter Amount and Reason for the payment.", "Information missing", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
                else
                {
                    string PersonType = "", PersonID = "";
                    if (cmbPerson.IsEnabled == false) //for Others 
                    {
                        PersonType = "Others";
                        PersonID = "0";
                    }
                    else
                    {
                        // The type keeps the recipient row's own casing, unlike the upper-cased
                        // value used for binding. The person ID is read from column 0 of the
                        // person row by position, not by the PKID name.
                        PersonType = ((DataRowView)cmbRecipient.SelectedItem).Row.ItemArray[1].ToString().Trim();
                        PersonID = ((DataRowView)cmbPerson.SelectedItem).Row.ItemArray[0].ToString().Trim();
                    }
                    

                    //Detailed descrition - variables are in order in the message
                    string payDetails = "Payment of Rupees "  //please don't change the word "Payment"
                                + txtAmt.Text.Trim() + 
                                " given to a "                              
                                + PersonType + 
                                " for the reason - " 
                                + txtReason.Text.Trim();

                    // With amount 500, type Doctor and reason 'Stock advance', payDetails reads
                    // 'Payment of Rupees 500 given to a Doctor for the reason - Stock advance'.
                    // addPayment's boolean result picks the message, and the form is left filled
                    // afterwards.
                    if (objDB.addPayment(PersonID, PersonType, Convert.ToDecimal(txtAmt.Text.Trim()), txtReason.Text.Trim(), 
                        LogonUser, "Payment Added", payDetails, "PAID"))
                    {
                        MessageBox.Show("Payment information saved", "Added", MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                    else
                    {
                        MessageBox.Show("Payment information could not be saved", "Not Added", MessageBoxButton.OK, MessageBoxImage.Stop);
                    }
                }
            }
            catch(Exception ex)
            {
                // Parse failures land here too, for example '12.5.0', which the amount filter lets
                // through; the message then carries the exception text.
                MessageBox.Show("Payment information could not be saved" + "\n\n" + ex.Message, "Not Added", MessageBoxButton.OK, MessageBoxImage.Stop);
                
            }
        }

        /// <summary>
        /// Lets only digits and the dot into Amount, checking the first character of each input, so
        /// more than one dot can still be typed.
        /// </summary>
        private void txtAmt_PreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            char chk = e.Text[0];
            if (!char.IsDigit(chk) && chk.ToString() != ".")
            {
                e.Handled = true;
            }
        }
    }
}
