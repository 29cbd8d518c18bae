/*
 * Exercises the admin, registration, payment, backup and log calls of DBSQL in the way the admin
 * windows use them. Each test takes a database from Shop.Open, changes it through DBSQL and reads
 * it back through the same object. Most assertions therefore pin a rule of the data layer: names
 * are stored in upper case and e-mails in lower case, a repeated phone number is refused with 0 or
 * false, and a delete removes the row from the lists. The two error-log tests cover both paths:
 * the database table when it can be written, and the XML file when it cannot.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using ValneFen.DAL.Data;
using Xunit;

namespace ValneFen.Tests
{
    public class AdminTests
    {
        /// <summary>
        /// SingleOrDefault returns null when the setting is absent and throws when the name occurs
        /// twice. Because of that, the update test also shows that a second add overwrites the
        /// setting rather than adding another row.
        /// </summary>
        private static DataRow Setting(DBSQL db, string name)
        {
            return db.getAppUserSettings().Rows.Cast<DataRow>().SingleOrDefault(r => r["SettName"].ToString() == name);
        }

        //job 25: admSettings stores a new setting, overwrites it, and shows the bill formats
        [Fact]
        public void SettingsAreAddedThenUpdated()
        {
            DBSQL db = Shop.Open();
            // The setting is added as BusName but found below as BUSNAME by an exact comparison.
            // Setting names are therefore stored in upper case, and so are their values.
            Assert.True(db.addUserAppSetting("BusName", "City Pharmacy"));
            Assert.True(db.addUserAppSetting("BusName", "City Pharmacy Two"));
            Assert.Equal("CITY PHARMACY TWO", Setting(db, "BUSNAME")["CurrVal"]);

            // The format name comes back in upper case, while the sample image is still found by
            // the mixed-case name A4PlainPaper.
            Assert.Equal("A4PLAINPAPER", db.getAppInvFormatSettings().Rows[0]["ReportName"]);
            Assert.Single(db.getImageOfSalesInvSample("A4PlainPaper").Rows);
        }

        //job 27: Registration lists countries, stores the business once and reads it back
        [Fact]
        public void RegistrationIsStoredOnce()
        {
            DBSQL db = Shop.Open();
            Assert.Equal("India", db.getCountries().Rows[0]["Country"]);
            // There are no registration rows before the first addBusInfo, so the next call is the
            // first store.
            Assert.Equal(0, db.getRegistInfo().Rows.Count);

            Assert.True(db.addBusInfo("City Pharmacy", "1 Main Road", "Pune", "MH", "India", "Shop@City.in", "9811111111", "", "Ravi", "Kumar", "EVAL1234EVAL1234", "REG1", 91, "SHOP-PC"));
            // This call differs only in the case of the e-mail, and it returns false. A second
            // registration is refused.
            Assert.False(db.addBusInfo("City Pharmacy", "1 Main Road", "Pune", "MH", "India", "shop@city.in", "9811111111", "", "Ravi", "Kumar", "EVAL1234EVAL1234", "REG1", 91, "SHOP-PC"));

            DataRow info = db.getRegistInfo().Rows.Cast<DataRow>().Single();
            Assert.Equal("CITY PHARMACY", info["BusName"]);
            Assert.Equal("shop@city.in", info["BusEmail"]);
            // The account value passed as the int 91 comes back as a long, so the expected value
            // must be 91L to compare equal.
            Assert.Equal(91L, info["BusAcctD"]);
            // getTodayFromSQL is expected to give the UTC date in dd-MM-yyyy form.
            Assert.Equal(DateTime.UtcNow.ToString("dd-MM-yyyy"), db.getTodayFromSQL());
        }

        //job 28: admCustomers adds, updates and deletes customers; admPoints shows earned and redeemed points
        [Fact]
        public void CustomersAndRewardPoints()
        {
            DBSQL db = Shop.Open();
            int id = db.addCustomer("9822222222", "meera shah", "2 Lake View", 0);
            Assert.True(id > 0);
            // A second customer with the same phone number is refused with id 0, not with an
            // exception.
            Assert.Equal(0, db.addCustomer("9822222222", "someone else", "", 0));
            // UpdateCustomer finds the customer by phone number, not by id. The dues are read back
            // as the double 150.5.
            Assert.True(db.UpdateCustomer("9822222222", "Meera Shah", "3 Lake View", 150.5m));

            DataRow cust = db.getCustomersALL(false).Rows[0];
            Assert.Equal("MEERA SHAH", cust["CustName"]);
            Assert.Equal(150.5, cust["PastDues"]);

            // 40 points are earned and then 15 redeemed. The redeem is kept as a separate row of
            // -15, so the balance is 40 + (-15) = 25.
            Assert.True(db.UpdateCustRewardPoints(id, 40, "V000000001", 800m, "ADMIN", "40 Points added"));
            Assert.True(db.RedeemPoints(id, 15, "ADMIN", "15 Points redeemed for customer by ADMIN"));
            Assert.Equal(25, db.getCustRewardPoints(id));
            DataTable history = db.getCustRewardDetails(id);
            // The history is sorted here because the test does not rely on the order the query
            // returns.
            Assert.Equal(new long[] { 40, -15 }, history.Rows.Cast<DataRow>().Select(r => (long)r["RewardPoints"]).OrderByDescending(p => p));

            // The delete takes the id as text together with the user, the action and the audit
            // text. Afterwards the list is empty.
            Assert.True(db.DeleteCustomer(id.ToString(), "ADMIN", "DELETE", "Customer MEERA SHAH deleted"));
            Assert.Equal(0, db.getCustomersALL(false).Rows.Count);
        }

        //job 29: admDoctors; the doctor code is made from the new id
        [Fact]
        public void Doctors()
        {
            DBSQL db = Shop.Open();
            int id = db.addDoctor("dr. rao", "City Hospital");
            Assert.True(id > 0);
            // UpdateDoctor takes the id last. The doctor name is upper-cased, but the hospital
            // name is kept as typed.
            Assert.True(db.UpdateDoctor("Dr. Rao", "Lake Hospital", id.ToString()));

            DataRow doc = db.getDoctorsAllSep().Rows[0];
            Assert.Equal("DR. RAO", doc["DocName"]);
            Assert.Equal("Lake Hospital", doc["HospName"]);
            // Only the presence of a doctor code is checked, not its form.
            Assert.False(string.IsNullOrEmpty(doc["DCode"].ToString()));

            Assert.True(db.DeleteDoctor(id.ToString(), "ADMIN", "DELETE", "Doctor DR. RAO deleted"));
            Assert.Equal(0, db.getDoctorsAllSep().Rows.Count);
        }

        //job 30: admSalesmen
        [Fact]
        public void Salesmen()
        {
            DBSQL db = Shop.Open();
            int id = db.addSalesman("anil", "9833333333", "Anil@Pharma.in", "Pharma Ltd", 0);
            Assert.True(id > 0);
            // A second salesman with the same phone is refused with 0, as customers are.
            Assert.Equal(0, db.addSalesman("other", "9833333333", "", "", 0));
            Assert.True(db.UpdateSalesman(id.ToString(), "Anil K", "9833333333", "anil@pharma.in", "Pharma Ltd", 99.5m));

            DataRow man = db.getSalesmenAllSep().Rows[0];
            Assert.Equal("ANIL K", man["Name"]);
            Assert.Equal(99.5, man["PastDues"]);

            Assert.True(db.DeleteSalesman(id.ToString(), "ADMIN", "DELETE", "Salesman ANIL K deleted"));
            Assert.Equal(0, db.getSalesmenAllSep().Rows.Count);
        }

        //job 31: admDistributors
        [Fact]
        public void Distributors()
        {
            DBSQL db = Shop.Open();
            int id = Shop.NewDistributor(db);
            Assert.True(id > 0);
            // The e-mail is lower-cased, and the last argument comes back as the WhatsApp column
            // of getDistributorDetails.
            Assert.True(db.UpdateDistributor(id.ToString(), "Medi Supply North", "9800000001", "ORDERS@medisupply.in", "Medi Supply Co", "9800000002"));

            DataRow dist = db.getDistributorAllSep().Rows[0];
            Assert.Equal("MEDI SUPPLY NORTH", dist["dName"]);
            Assert.Equal("orders@medisupply.in", dist["dEmail"]);
            Assert.Equal("9800000002", db.getDistributorDetails(id.ToString()).Rows[0]["WhatsApp"]);

            Assert.True(db.DeleteDistributor(id.ToString(), "ADMIN", "DELETE", "Distributor deleted"));
            Assert.Equal(0, db.getDistributorAllSep().Rows.Count);
        }

        //job 32: admEmployees shows the new employee's id and updates it by that id
        [Fact]
        public void EmployeesAreKeptByTheirNewId()
        {
            DBSQL db = Shop.Open();
            // The first employee takes id 1, so the second must be 2. This relies on an empty
            // employee table.
            db.addEmployee("ravi", "kumar", "9844444440", "", "", "N", "2025-01-10", "", 9000m);
            int id = db.addEmployee("sita", "devi", "9844444444", "Sita@Shop.in", "4 Hill Road", "Y", "2025-02-01", "", 12000.5m);
            Assert.Equal(2, id);

            // UpdateEmployee returns a count, 1 here, rather than a bool. Dates go in as
            // yyyy-MM-dd and come out as dd-MM-yyyy.
            Assert.Equal(1, db.UpdateEmployee(id.ToString(), "sita", "rani", "9844444444", "sita@shop.in", "4 Hill Road", "Y", "2025-02-01", "2026-03-31", 12500m));
            DataRow emp = db.getEmployeesALL().Rows.Cast<DataRow>().Single(r => (long)r["PKID"] == id);
            // The name is listed as LAST, FIRST in upper case.
            Assert.Equal("RANI, SITA", emp["EmpName"]);
            Assert.Equal("01-02-2025", emp["EmpStart"]);
            Assert.Equal("31-03-2026", emp["EmpEnd"]);

            Assert.True(db.DeleteEmployee(id.ToString(), "ADMIN", "DELETE", "Employee deleted"));
            // Only the first employee is left after the delete.
            Assert.Single(db.getEmployeesALL().Rows);
        }

        //job 33: admCharity
        [Fact]
        public void Charities()
        {
            DBSQL db = Shop.Open();
            int id = db.addCharity("care trust", "9855555555", "", "ct-9", "5 Temple Street", "mr. iyer");
            Assert.True(id > 0);
            // As for distributors, the name is upper-cased and the e-mail lower-cased on update.
            Assert.True(db.updateCharity(id.ToString(), "Care Trust", "9855555555", "Help@Care.org", "ct-9", "5 Temple Street", "Mr. Iyer"));

            DataRow charity = db.getCharities().Rows[0];
            Assert.Equal("CARE TRUST", charity["Name"]);
            Assert.Equal("help@care.org", charity["Email"]);

            Assert.True(db.DeleteCharity(id.ToString(), "ADMIN", "DELETE", "Charity deleted"));
            Assert.Equal(0, db.getCharities().Rows.Count);
        }

        //jobs 34 and 19: admPayments pays a person chosen from its type's combo; rptpayments lists it with the name
        [Fact]
        public void PaymentsGivenAreReported()
        {
            DBSQL db = Shop.Open();
            // The first recipient type is SALESMAN, as the type combo of the payment window shows.
            Assert.Equal("SALESMAN", db.getPaymentRecipients().Rows[0]["PersonType"]);
            db.addDoctor("Dr. Rao", "City Hospital");
            string personId = db.getDoctorsALL().Rows[0]["PKID"].ToString();

            // The last argument, PAID or TOBEPAID, decides which report lists the entry. The two
            // reports never share an entry, as the zero counts in both payment tests show.
            Assert.True(db.addPayment(personId, "Doctor", 500.75m, "Stock advance", "ADMIN", "Payment Added",
                "Payment of Rupees 500.75 given to a Doctor for the reason - Stock advance", "PAID"));

            DataRow paid = db.getPaymentsGiven(30).Rows.Cast<DataRow>().Single();
            // The report joins the person id back to the person's name, here the upper-cased
            // doctor name.
            Assert.Equal("DR. RAO", paid["RecipientName"]);
            Assert.Equal(500.75, paid["Amount"]);
            Assert.Equal(0, db.getPaymentsTOBEPAID(30).Rows.Count);
        }

        //jobs 35 and 20: admTobePaid records a payment due; rpttobepaid lists it
        [Fact]
        public void PaymentsToBePaidAreReported()
        {
            DBSQL db = Shop.Open();
            int charity = db.addCharity("Care Trust", "9855555555", "", "CT-9", "", "Mr. Iyer");
            Assert.True(db.addPayment(charity.ToString(), "CHARITY", 250m, "Monthly gift", "ADMIN", "To be Paid entry Added",
                "To be paid Rupees 250 to a CHARITY for the reason - Monthly gift", "TOBEPAID"));

            DataRow due = db.getPaymentsTOBEPAID(30).Rows.Cast<DataRow>().Single();
            Assert.Equal("CARE TRUST", due["RecipientName"]);
            Assert.Equal("Monthly gift", due["Reason"]);
            Assert.Equal(0, db.getPaymentsGiven(30).Rows.Count);
        }

        //job 36: admBackup stores the folder, writes a copy that opens with the data, and lists the backup
        [Fact]
        public void BackupCopyHoldsTheData()
        {
            // This overload also gives the folder, so the backup and its copy can be placed beside
            // the database.
            DBSQL db = Shop.Open(out string folder);
            db.addCustomer("9822222222", "Meera Shah", "", 0);
            string backupFolder = Path.Combine(folder, "bk");
            Directory.CreateDirectory(backupFolder);
            // The setting is matched with upper(SettName), so the case in which it was stored does
            // not matter. The path is empty until it has been set.
            const string pathSql = "SELECT CurrVal from Mst_AppSett where  upper(SettName) = 'DBBACKUPPATH';";
            Assert.Equal("", db.getValue(pathSql, "AdmBackup.Window_Loaded"));
            Assert.True(db.addUserAppSetting("DbBackupPath", backupFolder));
            string stored = db.getValue(pathSql, "AdmBackup.Window_Loaded");
            // The stored path comes back upper-cased like any other setting value.
            Assert.Equal(backupFolder.ToUpper(), stored);

            string backupFile = Path.Combine(backupFolder, "PelmenexDb.bak");
            Assert.True(db.CreateDBbackup(backupFile, "T"));
            //a folder that is gone gives no backup, and says so
            Assert.False(db.CreateDBbackup(Path.Combine(folder, "gone", "PelmenexDb.bak"), "T"));
            db.LogAuditTrail("Backup", "PelmenexDb.bak - Full backup created and copied to " + backupFolder, "ADMIN");

            // The backup file opens as a database with the customer, and with the ADMIN login and
            // its password working.
            DBSQL copy = new DBSQL(backupFile, folder);
            Assert.Equal("MEERA SHAH", copy.getCustomersALL(false).Rows[0]["CustName"]);
            Assert.Single(copy.AuthenticateUser("ADMIN", "Admin@123").Rows);
            // The audit entry was logged as Backup but is found by BACKUP.
            Assert.Single(db.getAuditTrail("BACKUP").Rows);
        }

        //job 37: a logged error is listed for all users and for its user within N days
        [Fact]
        public void ErrorLogByUserWithinDays()
        {
            DBSQL db = Shop.Open();
            // The user is given as asha but listed as ASHA. A different user gets no rows within
            // the same one day.
            db.LogError(Shop.Thrown("bad bill"), "SalesReg", "btnSave_Click", "asha");

            DataRow all = db.getErrorLogByUser("ALL", 1).Rows.Cast<DataRow>().Single();
            Assert.Equal("bad bill", all["ErrorMessage"]);
            Assert.Equal("ASHA", all["LoggedUser"]);
            Assert.Single(db.getErrorLogByUser("ASHA", 1).Rows);
            Assert.Equal(0, db.getErrorLogByUser("ADMIN", 1).Rows.Count);
        }

        //job 37: when the database cannot be written, the error goes to the XML log
        [Fact]
        public void ErrorGoesToXmlWhenTheDatabaseFails()
        {
            // A new folder with no database file in it, so the write to the database fails and
            // LogError writes to the XML log instead.
            string folder = Path.Combine(Path.GetTempPath(), "vf-nodb-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            DBSQL db = new DBSQL(Path.Combine(folder, "missing.sya"), folder);
            db.LogError(Shop.Thrown("no database"), "Login", "btnLogin_Click", "asha");

            Assert.Equal("no database", db.getErrorLogFromXML().Rows[0]["ExpMsg"]);
        }

        //job 38: rptAuditTrail lists what a user did
        [Fact]
        public void AuditTrailByUser()
        {
            DBSQL db = Shop.Open();
            db.LogAuditTrail("Backup", "Full backup", "asha");
            db.LogAuditTrail("LogIn", "User ADMIN logged In successfully.", "ADMIN");

            // ALL returns both entries. ASHA finds the entry logged as asha, dated with today's
            // local date in dd-MM-yyyy form.
            Assert.Equal(2, db.getAuditTrailByUser("ALL", 1).Rows.Count);
            DataRow mine = db.getAuditTrailByUser("ASHA", 1).Rows.Cast<DataRow>().Single();
            Assert.Equal("Backup", mine["TransType"]);
            Assert.Equal(DateTime.Today.ToString("dd-MM-yyyy"), mine["Transdate"]);
        }
    }
}
