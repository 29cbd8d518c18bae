using System;
using System.IO;
using System.Data;
using System.Globalization;
using System.Reflection;
using Microsoft.Data.Sqlite;

namespace ValneFen.DAL.Data
{
    /// <summary>
    /// Failure is never signalled by an exception here: a failed read returns an empty DataTable,
    /// an empty string or 0, and a failed write returns false or 0. These are the same values a
    /// lookup with no match or an update that changes nothing returns, so only the error log tells
    /// the two apart.
    /// </summary>
    public class DBSQL
    {
        //connection string to the SQLite db
        private string connSQL = "";
        //key of the passwords that older databases hold encrypted: a sign-in still matches them and stores the password's hash in their place
        private string MstEncpKey = "REPLACE_WITH_32_CHAR_SECRET_KEY!";
        /// <summary>
        /// Folder that is joined with a backslash and a file name to reach CaExceptNC.xml and
        /// AppLog.txt; only the XML and text error-log paths use it, never the database.
        /// </summary>
        private string pathFile = "";
        //SQLite command and connection - general purpose
        private SqliteCommand mstCmd = new SqliteCommand();
        /// <summary>
        /// Opened on demand and closed again before each public method returns, so a transaction
        /// begun in one method never outlives that method; the finally blocks close whatever was
        /// left open.
        /// </summary>
        private SqliteConnection mstConn = new SqliteConnection();

        public DBSQL(string ConnString, string errFilePath)
        {
            // SqliteOpenMode.ReadWrite opens an existing file for reading and writing but never
            // creates one, so a wrong path makes every Open fail. LogError then cannot open the
            // database either, and those errors go to the XML log instead.
            this.connSQL = new SqliteConnectionStringBuilder("DataSource=" + ConnString) { Mode = SqliteOpenMode.ReadWrite }.ToString();
            this.pathFile = errFilePath;
        }

        //method to return a datatable of user names and roles
        public DataTable getAppUsers()
        {
            DataTable retDT = new DataTable();
            try
            {
                // The subquery turns the role code into its description from Mst_AppRoles, giving
                // NULL when no role matches, while ShortRole keeps the raw code. The two built-in
                // account names and users marked 'D' by DisabelAppUser are left out, so a disabled
                // user vanishes from this list but its name still blocks reuse in addUserToApp.
                string tableQuery = "select upper(UserName) as Username, CreateDt as CreationDate, ifnull(LastLogin,'') as LastLogin, (select RoleDesc from Mst_AppRoles where RoleName = UserRole) as UserRole, UserRole as ShortRole from Mst_AppUsers WHERE Upper(UserName) NOT IN ('ADMIN','CAMEDICA') AND upper(UserStatus) != 'D' Order by UserName ASC";
                retDT = getTable(tableQuery, "getAppUsers");
            }
            catch (Exception ex)
            {
                // The class name, this method's name and a fixed user label are what LogError
                // stores; the label is uppercased there and lands in the UserName column of
                // Mst_AppErrors.
                LogError(ex, this.GetType().Name, MethodBase.GetCurrentMethod().Name, "System CaMedica");
            }

            return retDT;
        }

        //method to return a datatable of all available roles
        public DataTable getAppRoles()
        {
            DataTable retDT = new DataTable();
            try
            {
                // SUPERADMIN is never offered. Rows come back in PKID order rather than by name,
                // and RoleName is uppercased to line up with the uppercase role codes that
                // addUserToApp and UpdateAppUserRole store.
                string tableQuery = "select upper(RoleName) as Rolename, RoleDesc from Mst_AppRoles WHERE Upper(RoleName) != 'SUPERADMIN' Order by PKID";
                retDT = getTable(tableQuery, "getAppRoles");
            }
            catch (Exception ex)
            {
                LogError(ex, this.GetType().Name, MethodBase.GetCurrentMethod().Name, "System CaMedica");
            }

            return retDT;
        }

        //method to authenticate users on login
        public DataTable AuthenticateUser(string Username, string Password)
        {
            // Returns the sign-in row (name, creation date, previous last login and role code)
            // when the name and password match an active user. A wrong password, an unknown or
            // disabled user, or any error returns an empty table.
            DataTable retDT = new DataTable();
            try
            {
                // Both forms of the trimmed password are computed: the encrypted one matches rows
                // still holding the older stored form, and the hash matches rows already
                // converted. The user name goes to AppSec.HashPassword exactly as received, as it
                // does in addUserToApp and UpdateAppUserPassword, and the stored hash is compared
                // as an exact value, so the three calls must keep passing the name the same way.
                string encryptedTxt = AppSec.EncryptString(MstEncpKey, Password.Trim());
                string hashedTxt = AppSec.HashPassword(Username, Password.Trim());
                //update last login of the signed-in user, and store the hash of a password still held encrypted
                string tableQuery = "Begin TRANSACTION;" +
                    "\n Select UserName, CreateDt as CreationDate, LastLogin as LastLogin, UserRole from Mst_AppUsers WHERE Upper(UserName) = Upper(@UserName) AND UserPwd IN (@UserHash, @UserPwd) AND UserStatus='A';" +
                    "\nUPDATE OR ROLLBACK Mst_AppUsers SET LastLogin = datetime('now','localtime'), UserPwd = @UserHash where Upper(UserName) = Upper(@UserName) AND UserPwd IN (@UserHash, @UserPwd) AND UserStatus='A'; " +
                    "\n COMMIT;";
                //open connection to File system db
                this.mstConn.ConnectionString = connSQL;
                //open connection if not open
                if (this.mstConn.State != ConnectionState.Open)
                {
                    this.mstConn.Open();
                }
                this.mstCmd.Connection = this.mstConn;
                this.mstCmd.CommandType = CommandType.Text;
                this.mstCmd.CommandText = tableQuery;
                // @UserName is uppercased here and again by Upper() in SQL, so the lookup ignores
                // case. The SELECT and the UPDATE share the same WHERE and both require UserStatus
                // 'A', so a disabled user, a wrong password or an unknown name returns zero rows
                // and changes nothing.
                this.mstCmd.Parameters.AddWithValue("@UserName", Username.Trim().ToUpper());
                this.mstCmd.Parameters.AddWithValue("@UserPwd", encryptedTxt.Trim());
                // The UPDATE writes @UserHash into UserPwd for the matched row. A row matched
                // through the encrypted value is therefore converted to the hash on this sign-in,
                // and a row already holding the hash is rewritten with the same value.
                this.mstCmd.Parameters.AddWithValue("@UserHash", hashedTxt);

                // The batch runs one statement at a time as the reader advances: BEGIN is stepped
                // past, the SELECT becomes the first result, and the UPDATE and COMMIT run as the
                // reader moves beyond it. Because the SELECT comes first, LastLogin in the
                // returned row is the previous sign-in time, not the one being written.
                using (SqliteDataReader dataReader = this.mstCmd.ExecuteReader())
                {
                    // ... process data from one result at a time here...
                    do
                    {
                        // A fresh table for each result set means retDT holds the last set loaded.
                        // With the single SELECT in this batch, that is the sign-in row, or an
                        // empty table with the SELECT's columns when nothing matched.
                        retDT = new DataTable();
                        retDT.BeginLoadData();
                        retDT.Load(dataReader);
                        retDT.EndLoadData();
                    } while (!dataReader.IsClosed && dataReader.NextResult());
                }
            }
            catch (Exception ex)
            {
                // Parameters are cleared and the connection closed before LogError, because
                // LogError reuses this command and connection for its own insert. The finally
                // block repeats both checks, which then have nothing left to do.
                this.mstCmd.Parameters.Clear();
                if (this.mstConn.State != ConnectionState.Closed)//close connection
                    this.mstConn.Close();
                LogError(ex, this.GetType().Name, MethodBase.GetCurrentMethod().Name, "System CaMedica");
            }
            finally
            {
                // Whether or not the batch failed, the connection is closed and @UserName,
                // @UserPwd and @UserHash are removed, so they do not carry over into the next call
                // on the shared command.
                if (this.mstConn.State != ConnectionState.Closed)//close connection
                    this.mstConn.Close();
                this.mstCmd.Parameters.Clear();
            }
            // An empty table is the only failure signal the caller gets; an exception shows up
            // only in the error log.
            return retDT;
        }

        //method to return a datatable of user settings
        public DataTable getAppUserSettings()
        {
            DataTable retDT = new DataTable();
            try
            {
                // Only Settype 'U' rows are returned, which is the kind addUserAppSetting writes.
                // Setting names and current values come back uppercased, and NULL values come back
                // as empty strings, so lookups by name should compare in upper case.
                string tableQuery = "select PKID, upper(SettName) SettName, upper(ifNull(CurrVal,'')) CurrVal, ifNull(PreVal,'') PreVal from Mst_appSett WHERE Settype='U'; ";
                retDT = getTable(tableQuery, "getAppUserSettings");
            }
            catch (Exception ex)
            {
                LogError(ex, this.GetType().Name, MethodBase.GetCurrentMethod().Name, "System CaMedica");
            }

            return retDT;
        }

        //method to return a datatable of customer profiles
        public DataTable getCustMaster()
        {
            DataTable retDT = new DataTable();
            try
            {
                // Returns every customer with no filter or ordering. A NULL address comes back as
                // '', but PastDues is passed through as stored, NULL included.
                string tableQuery = "select PKID, Phone, CustName, ifNull(custAddr,'') custAddr, PastDues from Mst_CustMaster;";
                retDT = getTable(tableQuery, "getCustMaster");
            }
            catch (Exception ex)
            {
                LogError(ex, this.GetType().Name, MethodBase.GetCurrentMethod().Name, "System CaMedica");
            }

            return retDT;
        }

        /// <summary>
        /// Finds customers by exact phone after trimming the input. addCustomer checks the same
        /// exact phone before inserting, and UpdateCustomer never changes the phone, so rows added
        /// through these methods give at most one match.
        /// </summary>
        public DataTable getCustDetail(string PhoneNumber)
        {
            DataTable retDT = new DataTable();
            try
            {
                string tableQuery = "select PKID, Phone, CustName, ifNull(custAddr,'') custAddr, PastDues from Mst_CustMaster WHERE Phone = @Phone;";
                // The parameter goes onto the shared command before getTable runs the query, which
                // is the order every parameterised reader here follows; getTable clears it
                // afterwards.
                this.mstCmd.Parameters.AddWithValue("@Phone", PhoneNumber.Trim());
                retDT = getTable(tableQuery, "getCustDetail");
            }
            catch (Exception ex)
            {
                LogError(ex, this.GetType().Name, MethodBase.GetCurrentMethod().Name, "System CaMedica");
            }

            return retDT;
        }

        public DataTable getMonthwiseSales(string StartDt, string EndDt)
        {
                DataTable retDT = new DataTable();
            try {
                // SaleMonth is mm/yyyy for display and TSP is yyyymm for sorting: a sale in month
                // 03 gives 03/yyyy and yyyy03, and because the year leads, TSP sorts months in
                // calendar order across years. Grouping on both the month and TSP yields one row
                // per calendar month, with tax and sale sums rounded to two places. Only TransType
                // 'S' counts, so returns are left out. SQLite reads the double-quoted slash as a
                // string literal because it names no column.
                string tableQuery = "select (strftime('%m', transdt) ||\"/\"|| strftime('%Y', transdt)) as SaleMonth, round(sum(TotalTax),2) as TaxAmt, round(sum(TotalAmt),2) as SaleAmt,(strftime('%Y', transdt) || strftime('%m', transdt)) as TSP from Sales where TransType='S' AND Transdt >= @StartDt AND Transdt <= @EndDt Group by strftime('%m', transdt), TSP Order by TSP ASC;";
                // Both bounds are bound as trimmed strings and compared with Transdt as text, and
                // both ends are inclusive. They must therefore use the same layout as the stored
                // dates for the range to cut where intended.
                this.mstCmd.Parameters.AddWithValue("@StartDt", StartDt.Trim());
                this.mstCmd.Parameters.AddWithValue("@EndDt", EndDt.Trim());
                retDT = getTable(tableQuery, "getMonthwiseSales");
            } catch (Exception ex)
            {
                LogError(ex, this.GetType().Name, MethodBase.GetCurrentMethod().Name, "System CaMedica");
            }
            return retDT;
        }

        public DataTable getProductDetails(string ProductID)
        {
            DataTable retDT = new DataTable();
            try
            {
                // NULL text columns come back as '' and NULL GST rates or MRP as 0, so callers can
                // parse the numbers without null checks; the ID is bound as trimmed text.
                string tableQuery = "select PName, PCode, ifNull(Packing,'') Packing, ifNull(HSN,'') HSN, ifNull(Company,'') Company, ifnull(StateGstP,0) StateGstP, ifnull(CenterGstP,0) CenterGstP, ifnull(MRP,0) MRP from Mst_ProdMaster WHERE PKID = @ProductID;";
                this.mstCmd.Parameters.AddWithValue("@ProductID", ProductID.Trim());
                retDT = getTable(tableQuery, "getProductDetails");
            }
            catch (Exception ex)
            {
                LogError(ex, this.GetType().Name, MethodBase.GetCurrentMethod().Name, "System CaMedica");
            }

            return retDT;
        }

        public DataTable getDoctorsAllSep()
        {
            DataTable retDT = new DataTable();
            try
            {
                // Returns the doctor columns separately, sorted by name. getDoctorsALL returns the
                // same rows joined into one display string.
                string tableQuery = "select PKID, DCode, DocName, ifNull(HospName,'') HospName from Mst_DocMaster Order by DocName ASC;";
                retDT = getTable(tableQuery, "getDoctorsAllSep");
            }
            catch (Exception ex)
            {
                LogError(ex, this.GetType().Name, MethodBase.GetCurrentMethod().Name, "System CaMedica");
            }

            return retDT;
        }

        public DataTable getSalesmenAllSep()
        {
            DataTable retDT = new DataTable();
            try
            {
                // A NULL PastDues becomes 0 and a NULL Email becomes ''; Company is returned as
                // stored, NULL included.
                string tableQuery = "select PKID, Name, Phone, ifNull(PastDues,0) PastDues, ifNull(Email,'') Email, Company from Mst_Salesmen Order by Name ASC;";
                retDT = getTable(tableQuery, "getSalesmenAllSep");
            }
            catch (Exception ex)
            {
                LogError(ex, this.GetType().Name, MethodBase.GetCurrentMethod().Name, "System CaMedica");
            }

            return retDT;
        }

        public DataTable getAuditTrail(string TransType)
        {
            DataTable retDT = new DataTable();
            try
            {
                // Both sides are uppercased, so the type match ignores case. A null TransType is
                // sent as '' and then matches only rows whose type is empty, and the newest
                // entries come first by pkid.
                string tableQuery = "select TransDt, LoggedUser,TransType, TransDesc from transhist where upper(TransType) = upper(@TransType) order by pkid desc;";
                this.mstCmd.Parameters.AddWithValue("@TransType", TransType ?? "");
                retDT = getTable(tableQuery, "getAuditTrail");
            }
            catch (Exception ex)
            {
                LogError(ex, this.GetType().Name, MethodBase.GetCurrentMethod().Name, "System CaMedica");
            }

            return retDT;
        }

        public DataTable getDistributorAllSep()
        {
            DataTable retDT = new DataTable();
            try
            {
                // Returns every distributor sorted by name, with NULL secondary contact columns
                // turned into ''.
                string tableQuery = "select PKID, dName, dPhone, ifNull(WhatsApp,'') WhatsApp, ifNull(dEmail,'') dEmail, dCompany from Mst_Distributers Order by dName ASC;";
                retDT = getTable(tableQuery, "getDistributorAllSep");
            }
            catch (Exception ex)
            {
                LogError(ex, this.GetType().Name, MethodBase.GetCurrentMethod().Name, "System CaMedica");
            }

            return retDT;
        }

        public DataTable getDistributorDetails(string DistbID)
        {
            DataTable retDT = new DataTable();
            try
            {
                // Returns the same columns as getDistributorAllSep for the one PKID given, bound
                // as trimmed text.
                string tableQuery = "select PKID, dName, dPhone, ifNull(WhatsApp,'') WhatsApp, ifNull(dEmail,'') dEmail, dCompany from Mst_Distributers WHERE PKID=@DistbID;";
                this.mstCmd.Parameters.AddWithValue("@DistbID", DistbID.Trim());
                retDT = getTable(tableQuery, "getDistributorDetails");
            }
            catch (Exception ex)
            {
                LogError(ex, this.GetType().Name, MethodBase.GetCurrentMethod().Name, "System CaMedica");
            }

            return retDT;
        }

        public DataTable getCharities()
        {
            DataTable retDT = new DataTable();
            try
            {
                // Only Email is guarded with ifNull; the other columns come back as stored.
                string tableQuery = "select PKID, Name, RegistNo, ContactPerson, Phone, ifNull(Email,'') Email, Address from Mst_Charity Order by Name ASC;";
                retDT = getTable(tableQuery, "getCharities");
            }
            catch (Exception ex)
            {
                LogError(ex, this.GetType().Name, MethodBase.GetCurrentMethod().Name, "System CaMedica");
            }

            return retDT;
        }

        public DataTable getRegistInfo()
        {
            DataTable retDT = new DataTable();
            try
            {
                // Returns every row of Mst_BusInfo. addBusInfo adds one row per distinct primary
                // phone, and the certificate and public key columns come back as '' when NULL.
                string tableQuery = "SELECT BusName,BusAddr,BusCity,BusState,BusCntry,BusEmail,BusP1,BusP2,ContactFName,ContactLName,CustID,RegistID,ifnull(BusCertf,'') BusCertf,RegistDt,ifnull(BusPubK,'') BusPubK,BusAcctD,HstConfig FROM Mst_BusInfo;";
                retDT = getTable(tableQuery, "getRegistInfo");
            }
            catch (Exception ex)
            {
                LogError(ex, this.GetType().Name, MethodBase.GetCurrentMethod().Name, "System CaMedica");
            }

            return retDT;
        }

        public DataTable getCountries()
        {
            DataTable retDT = new DataTable();
            try
            {
                // Countries come back in PKID order, the order a list built from this keeps.
                string tableQuery = "select Country from Mst_Countries order by PKID ASC;";
                retDT = getTable(tableQuery, "getCountries");
            }
            catch (Exception ex)
            {
                LogError(ex, this.GetType().Name, MethodBase.GetCurrentMethod().Name, "System CaMedica");
            }

            return retDT;
        }

        public DataTable getDraftsList()
        {
            DataTable retDT = new DataTable();
            try
            {
                // Lists the drafts saved by CreateDraft that still have status 'DRAFT'.
                // UpdateDraftStatus sets a draft's status to 'INVOICE', which drops it from this
                // list. TransDate is formatted as dd-mm-yyyy HH:MM for display.
                string tableQuery = "select InvoiceNo, CustPhone, CustID, DoctorID, TotalItems, strftime(\"%d-%m-%Y %H:%M\", TransDate) as TransDate from DraftsHeader WHERE status ='DRAFT' Order by TransDate DESC;";
                retDT = getTable(tableQuery, "getDraftsList");
            }
            catch (Exception ex)
            {
                LogError(ex, this.GetType().Name, MethodBase.GetCurrentMethod().Name, "System CaMedica");
            }

            return retDT;
        }

        public DataTable getSalesmenCombo()
        {
            DataTable retDT = new DataTable();
            try
            {
                // The || operator yields NULL if any piece is NULL, which is why Company is
                // wrapped in ifNull. Name and Phone are not wrapped, so either being NULL makes
                // the whole SName NULL.
                string tableQuery = "select PKID, Name || ' - ' || Phone || ' - ' || ifNull(Company,'') SName from Mst_Salesmen Order by Name ASC;";
                retDT = getTable(tableQuery, "getSalesmenCombo");
            }
            catch (Exception ex)
            {
                LogError(ex, this.GetType().Name, MethodBase.GetCurrentMethod().Name, "System CaMedica");
            }

            return retDT;
        }

        public DataTable getCustRewardDetails(int CustID)
        {
            DataTable retDT = new DataTable();
            try
            {
                // Lists one ledger row per entry, newest first. Entries from
                // UpdateCustRewardPoints carry positive points, and entries from RedeemPoints
                // carry BillNo 'Redeem NA' and negative points. The int ID is written into the SQL
                // text as digits.
                string tableQuery = "select TransDt as BillDate, BillNo, TotAmt as BillAmount, ifnull(PointsEarned,0) as RewardPoints FROM CustRewardPoints Where CustID = " + CustID.ToString().Trim() + " ORDER BY TransDt Desc;";
                retDT = getTable(tableQuery, "getCustRewardDetails");
            }
            catch (Exception ex)
            {
                LogError(ex, this.GetType().Name, MethodBase.GetCurrentMethod().Name, "System CaMedica");
            }

            return retDT;
        }

        public DataTable getProductsCombo()
        {
            DataTable retDT = new DataTable();
            try
            {
                // Packing is not wrapped in ifNull, so a product with NULL Packing gets a NULL
                // ProductName, because concatenating with NULL gives NULL.
                string tableQuery = "select PKID, (PName || ' (' || Packing || ')')  as ProductName  from Mst_ProdMaster Order by PName ASC;";
                retDT = getTable(tableQuery, "getProductsCombo");
            }
            catch (Exception ex)
            {
                LogError(ex, this.GetType().Name, MethodBase.GetCurrentMethod().Name, "System CaMedica");
            }

            return retDT;
        }

        public DataTable getDistributorsCombo()
        {
            DataTable retDT = new DataTable();
            try
            {
                // Builds a 'name - phone - company' display string per distributor. An empty
                // company still leaves a trailing ' - '.
                string tableQuery = "select PKID, dName || ' - ' || dPhone || ' - ' || ifNull(dCompany,'') DName from Mst_Distributers Order by dName ASC;";
                retDT = getTable(tableQuery, "getDistributorsCombo");
            }
            catch (Exception ex)
            {
                LogError(ex, this.GetType().Name, MethodBase.GetCurrentMethod().Name, "System CaMedica");
            }

            return retDT;
        }

        public DataTable getEmployeesCombo()
        {
            DataTable retDT = new DataTable();
            try
            {
                // Builds 'first last - phone' per employee. A NULL in any of the three parts makes
                // EName NULL.
                string tableQuery = "select PKID, (FName || ' ' || Lname || ' - ' || Phone) EName from Mst_Employees Order by FName ASC;";
                retDT = getTable(tableQuery, "getEmployeesCombo");
            }
            catch (Exception ex)
            {
                LogError(ex, this.GetType().Name, MethodBase.GetCurrentMethod().Name, "System CaMedica");
            }

            return retDT;
        }
        
        
        public DataTable getTop10(string entityName, int NumofDays)
        {
            DataTable retDT = new DataTable();
            string tableQuery = "";
            try
            {
                // The four entity names are matched exactly, case included. Each query keeps rows
                // dated within NumofDays days of now, counting fractional days, where
                // julianday('now') is UTC: with 7, a row 6.5 days old is kept and one 7.2 days old
                // is not. Results are cut to ten rows.
                switch (entityName)
                {
                    case "CUSTOMERS":
                        // Sales only (transtype 'S'), summed per customer ID. A customer ID with
                        // no master row is labelled 'NA'.
                        tableQuery = "select ifNull((select custName from Mst_CustMaster where PKID = custID),'NA') as ItemName, sum(TotalAmt) Total from Sales where transtype='S' AND (julianday('now') - julianday(Transdt)) <= " + NumofDays.ToString().Trim() + " group by custID order by Total desc LIMIT 10;";
                        break;

                    case "DOCTORS":
                        // doctorid != 0 drops sales with no doctor. CreateInvoiceReturn always
                        // writes DoctorID 0, so returns drop out with them even though TransType
                        // is not filtered here.
                        tableQuery = "select ifNull((select docName from Mst_docMaster where PKID = DoctorID),'') as ItemName, sum(TotalAmt) Total from Sales where doctorid != 0 AND (julianday('now') - julianday(Transdt)) <= " + NumofDays.ToString().Trim() + " group by DoctorID order by Total desc LIMIT 10;";
                        break;

                    case "FASTEST":
                        // Ranks products by the quantity summed from SalesDetail lines in the
                        // window.
                        tableQuery = "select product as ItemName, sum(qty) Total from Salesdetail WHERE (julianday('now') - julianday(Transdt)) <= " + NumofDays.ToString().Trim() + " group by product order by Total desc LIMIT 10;";
                        break;

                    case "REVENUE":
                        // Ranks products by summed Amount. Return lines are written with negated
                        // amounts by CreateInvoiceReturn, so returns lower a product's total here.
                        tableQuery = "select product as ItemName, sum(Amount) Total from Salesdetail WHERE (julianday('now') - julianday(Transdt)) <= " + NumofDays.ToString().Trim() + " group by product order by Total desc LIMIT 10;";
                        break;
                } 
                retDT = getTable(tableQuery, "getTop10");
            }
            catch (Exception ex)
            {
                LogError(ex, this.GetType().Name, MethodBase.GetCurrentMethod().Name, "System CaMedica");
            }
            return retDT;
        }

        public DataTable getCharitiesCombo()
        {
            DataTable retDT = new DataTable();
            try
            {
                // In SQLite an ORDER BY name that matches a result alias uses that alias, so rows
                // sort by the whole 'phone - name' string, which means by phone first.
                string tableQuery = "select PKID, (Phone || ' - ' || Name) ChaName  from Mst_Charity Order by ChaName ASC;";
                retDT = getTable(tableQuery, "getCharitiesCombo");
            }
            catch (Exception ex)
            {
                LogError(ex, this.GetType().Name, MethodBase.GetCurrentMethod().Name, "System CaMedica");
            }

            return retDT;
        }

        public DataTable getAppInvFormatSettings()
        {
            DataTable retDT = new DataTable();
            try
            {
                // Includes the ReportSample blob for every format. getImageOfSalesInvSample
                // fetches just the blob for one report.
                string tableQuery = "select upper(ReportName) ReportName, ifNull(ReportDesc,'') ReportDesc, ReportSample from Mst_SalesInvTypes;";
                retDT = getTable(tableQuery, "getAppInvFormatSettings");
            }
            catch (Exception ex)
            {
                LogError(ex, this.GetType().Name, MethodBase.GetCurrentMethod().Name, "System CaMedica");
            }

            return retDT;
        }

        public DataTable getDoctorsALL()
        {
            DataTable retDT = new DataTable();
            try
            {
                // Returns the same rows as getDoctorsAllSep, but DocName is the joined 'code -
                // name - hospital' string. ORDER BY DocName resolves to that alias in SQLite, so
                // the rows sort by code first.
                string tableQuery = "select PKID, DCode || ' - ' || DocName || ' - ' || ifNull(HospName,'') DocName from Mst_DocMaster Order by DocName ASC;";
                retDT = getTable(tableQuery, "getDoctorsALL");
            }
            catch (Exception ex)
            {
                LogError(ex, this.GetType().Name, MethodBase.GetCurrentMethod().Name, "System CaMedica");
            }

            return retDT;
        }

        public DataTable getEmployeesALL()
        {
            DataTable retDT = new DataTable();
            try
            {
                // EmpName is 'last, first', and the ORDER BY uses that alias, so rows sort by last
                // name. A NULL PoliceVerify shows as 'N', and a NULL end date shows as a single
                // space, which is what addEmployee stores for an empty end date.
                string tableQuery = "select PKID, (LName || ', ' || Fname) EmpName, Phone, ifNull(Salary,0) Salary, ifnull(PoliceVerify,'N') PV,strftime(\"%d-%m-%Y\", EmpStart) as EmpStart,ifnull(strftime(\"%d-%m-%Y\", EmpEnd),' ') as EmpEnd, ifNull(Email,'') Email, ifnull(Address,'') Address from Mst_Employees Order by EmpName ASC;";
                retDT = getTable(tableQuery, "getEmployeesALL");
            }
            catch (Exception ex)
            {
                LogError(ex, this.GetType().Name, MethodBase.GetCurrentMethod().Name, "System CaMedica");
            }

            return retDT;
        }

        public DataTable getCustomersALL(bool Concatenated)
        {
            DataTable retDT = new DataTable();
            string tableQuery = "";
            try
            {
                // When Concatenated is true, one display column is built and ORDER BY CustName
                // sorts by that 'phone - name - address' alias, so by phone first. When it is
                // false, the separate columns come back sorted by name, with reward points and
                // dues defaulting to 0.
                if (Concatenated)
                {
                    tableQuery = "select PKID, Phone || ' - ' || CustName || ' - ' || ifNull(custAddr,'') CustName from Mst_CustMaster Order by CustName ASC;";
                }
                else
                {
                    tableQuery = "select PKID, Phone, CustName, ifNull(PastDues,0) PastDues, ifNull(custAddr,'') CustAddr, ifNull(RewardPoints,0) RewardPoints from Mst_CustMaster Order by CustName ASC;";
                }
                retDT = getTable(tableQuery, "getCustomersALL");
            }
            catch (Exception ex)
            {
                LogError(ex, this.GetType().Name, MethodBase.GetCurrentMethod().Name, "System CaMedica");
            }

            return retDT;
        }

        public DataTable getDSRbyCustomer(int CustomerID, string incReturns)
        {
            DataTable retDT = new DataTable();
            string tableQuery = ""; 
            try
            {
                // Only the exact string "Y" includes returns (TransType 'R', written by
                // CreateInvoiceReturn with negated totals); any other value limits the rows to
                // sales. The subqueries replace the customer, doctor, sale type and payment type
                // IDs with their names, or '' when no row matches.
                if (incReturns == "Y")
                {
                    tableQuery = "select BillNo, ifNull((select custName from Mst_CustMaster where PKID = custID),'') as CustName, ifNull((select DocName from Mst_DocMaster where PKID = DoctorID),'') as DocName, TotalItems, TotalTax, TotalAmt, ifNull((select SaleTypeDesc from mst_SaleTypes where SaleTypeID = SaleType),'') as SaleType, ifNull((select PayTypeDesc from Mst_PaymentTypes where PayTypeID = PayType),'') as PayType, SalesPerson, strftime(\"%d-%m-%Y %H:%M\", transdt) as TransDt, TransType from Sales where CustID = "+CustomerID.ToString().Trim()+";";
                }
                else
                {
                    tableQuery = "select BillNo, ifNull((select custName from Mst_CustMaster where PKID = custID),'') as CustName, ifNull((select DocName from Mst_DocMaster where PKID = DoctorID),'') as DocName, TotalItems, TotalTax, TotalAmt, ifNull((select SaleTypeDesc from mst_SaleTypes where SaleTypeID = SaleType),'') as SaleType, ifNull((select PayTypeDesc from Mst_PaymentTypes where PayTypeID = PayType),'') as PayType, SalesPerson, strftime(\"%d-%m-%Y %H:%M\", transdt) as TransDt, TransType from Sales where CustID = " + CustomerID.ToString().Trim() + " AND TransType = 'S';";
                }
                retDT = getTable(tableQuery, "getDSRbyCustomer");
            }
            catch (Exception ex)
            {
                LogError(ex, this.GetType().Name, MethodBase.GetCurrentMethod().Name, "System CaMedica");
            }

            return retDT;
        }

        public DataTable getDSRbyDoctor(int DoctorID, string incReturns)
        {
            DataTable retDT = new DataTable();
            string tableQuery = "";
            try
            {
                // Returns are written with DoctorID 0, so for a real doctor "Y" adds no rows. With
                // DoctorID 0, "Y" returns every sale without a doctor plus every return.
                if (incReturns == "Y")
                {
                    tableQuery = "select BillNo, ifNull((select custName from Mst_CustMaster where PKID = custID),'') as CustName, ifNull((select DocName from Mst_DocMaster where PKID = DoctorID),'') as DocName, TotalItems, TotalTax, TotalAmt, ifNull((select SaleTypeDesc from mst_SaleTypes where SaleTypeID = SaleType),'') as SaleType, ifNull((select PayTypeDesc from Mst_PaymentTypes where PayTypeID = PayType),'') as PayType, SalesPerson, strftime(\"%d-%m-%Y %H:%M\", transdt) as TransDt, TransType from Sales where DoctorID = " + DoctorID.ToString().Trim() + ";";
                }
                else
                {
                    tableQuery = "select BillNo, ifNull((select custName from Mst_CustMaster where PKID = custID),'') as CustName, ifNull((select DocName from Mst_DocMaster where PKID = DoctorID),'') as DocName, TotalItems, TotalTax, TotalAmt, ifNull((select SaleTypeDesc from mst_SaleTypes where SaleTypeID = SaleType),'') as SaleType, ifNull((select PayTypeDesc from Mst_PaymentTypes where PayTypeID = PayType),'') as PayType, SalesPerson, strftime(\"%d-%m-%Y %H:%M\", transdt) as TransDt, TransType from Sales where DoctorID = " + DoctorID.ToString().Trim() + " AND TransType = 'S';";
                }
                retDT = getTable(tableQuery, "getDSRbyDoctor");
            }
            catch (Exception ex)
            {
                LogError(ex, this.GetType().Name, MethodBase.GetCurrentMethod().Name, "System CaMedica");
            }

            return retDT;
        }

        public DataTable getSRPurchasebyDist(int DistributorID)
        {
            DataTable retDT = new DataTable();
            try
            {
                // Returns every purchase line from one distributor, with expiry and purchase dates
                // shown as dd-mm-yyyy. The int ID is written into the SQL text as digits.
                string tableQuery = "SELECT BatchNo, Qty, MRP, DiscountAmt,StateGstP as StateGST, CenterGstP as CenterGST, NetRate, TaxAmt, TotalAmt, strftime(\"%d-%m-%Y\", ExpDate) as ExpDate, strftime(\"%d-%m-%Y\", PurchaseDt) as PurchaseDt, ifNull((select dName from Mst_Distributers where PKID = DistID),'') as DistName, LoginUser, ifNull(PONum,'') PONum FROM Purchases WHERE DistID = " + DistributorID.ToString().Trim()+"; ";
                retDT = getTable(tableQuery, "getSRPurchasebyDist");
            }
            catch (Exception ex)
            {
                LogError(ex, this.GetType().Name, MethodBase.GetCurrentMethod().Name, "System CaMedica");
            }

            return retDT;
        }

        public DataTable getPurchaseHistory(string LoginUser)
        {
            DataTable retDT = new DataTable();
            try
            {
                // Returns every purchase row. LoginUser does not filter anything; it is only
                // passed to LogError as the user label if the read fails.
                string tableQuery = "SELECT ifNull((select dName from Mst_Distributers where PKID = DistID),'') as DistName,strftime(\"%d-%m-%Y\", PurchaseDt) as PurchaseDt, ifNull(PONum,'') PONum, Pcode as ProductCode, BatchNo, Qty, MRP, StateGstP as StateGST, CenterGstP as CenterGST, NetRate, DiscountAmt,TaxAmt, TotalAmt, strftime(\"%d-%m-%Y\", ExpDate) as ExpDate,LoginUser as AppUser FROM Purchases; ";
                retDT = getTable(tableQuery, "getPurchaseHistory");
            }
            catch (Exception ex)
            {
                LogError(ex, this.GetType().Name, MethodBase.GetCurrentMethod().Name, LoginUser);
            }

            return retDT;
        }

        public DataTable getSRPurchasebyBatchandDates(string BatchNo, string startDate, string endDate)
        {
            DataTable retDT = new DataTable();
            string tableQuery = "";
            try
            {
                // All three parameters are placed on the command before the query is chosen, so
                // whichever query is chosen finds the ones it names.
                this.mstCmd.Parameters.AddWithValue("@BatchNo", BatchNo.Trim());
                this.mstCmd.Parameters.AddWithValue("@startDate", startDate.Trim());
                this.mstCmd.Parameters.AddWithValue("@endDate", endDate.Trim());
                // Three cases. A batch number with both dates empty searches by batch prefix
                // alone. A batch number with both dates searches by prefix within the purchase
                // date range. Anything else, including a batch number with only one date, drops
                // the batch and searches the date range alone. For example, 'ab' with no dates
                // matches AB12 and ab9, because both sides are uppercased and '%' is appended.
                if (BatchNo.Trim().Length > 0 && startDate.Trim().Length == 0 && endDate.Trim().Length == 0)
                {
                    tableQuery = "SELECT BatchNo, Qty, MRP, DiscountAmt,StateGstP as StateGST, CenterGstP as CenterGST, NetRate, TaxAmt,TotalAmt,strftime(\"%d-%m-%Y\", ExpDate) as ExpDate, strftime(\"%d-%m-%Y\", PurchaseDt) as PurchaseDt, ifNull((select dName from Mst_Distributers where PKID = DistID),'') as DistName, LoginUser, ifNull(PONum,'') PONum FROM Purchases WHERE upper(BatchNo) LIKE upper(@BatchNo || '%');";
                }
                else if (BatchNo.Trim().Length > 0 && startDate.Trim().Length > 0 && endDate.Trim().Length > 0)
                {
                    tableQuery = "SELECT BatchNo, Qty, MRP, DiscountAmt,StateGstP as StateGST, CenterGstP as CenterGST, NetRate, TaxAmt,TotalAmt,strftime(\"%d-%m-%Y\", ExpDate) as ExpDate, strftime(\"%d-%m-%Y\", PurchaseDt) as PurchaseDt, ifNull((select dName from Mst_Distributers where PKID = DistID),'') as DistName, LoginUser, ifNull(PONum,'') PONum FROM Purchases WHERE PurchaseDt >= @startDate AND PurchaseDt <= @endDate AND upper(BatchNo) LIKE upper(@BatchNo || '%');";
                }
                else
                {
                    tableQuery = "SELECT BatchNo, Qty, MRP, DiscountAmt,StateGstP as StateGST, CenterGstP as CenterGST, NetRate, TaxAmt,TotalAmt,strftime(\"%d-%m-%Y\", ExpDate) as ExpDate, strftime(\"%d-%m-%Y\", PurchaseDt) as PurchaseDt, ifNull((select dName from Mst_Distributers where PKID = DistID),'') as DistName, LoginUser, ifNull(PONum,'') PONum FROM Purchases WHERE PurchaseDt >= @startDate AND PurchaseDt <= @endDate;";
                }
                retDT = getTable(tableQuery, "getSRPurchasebyBatchandDates");
            }
            catch (Exception ex)
            {
                LogError(ex, this.GetType().Name, MethodBase.GetCurrentMethod().Name, "System CaMedica");
            }

            return retDT;
        }

        public DataTable getDSRbyBillandDates(string BillNo, string startDate, string endDate, string incReturns)
        {
            DataTable retDT = new DataTable();
            string tableQuery = "";
            try
            {
                // All three parameters go on the command first, whichever query below is chosen.
                this.mstCmd.Parameters.AddWithValue("@BillNo", BillNo.Trim());
                this.mstCmd.Parameters.AddWithValue("@startDate", startDate.Trim());
                this.mstCmd.Parameters.AddWithValue("@endDate", endDate.Trim());
                // This uses the same three cases as getSRPurchasebyBatchandDates, applied to
                // Sales.BillNo and TransDt. Inside each case, incReturns "Y" keeps returns and any
                // other value limits the rows to TransType 'S'. Dates compare as text against the
                // stored TransDt with inclusive bounds.
                if (BillNo.Trim().Length > 0 && startDate.Trim().Length == 0 && endDate.Trim().Length == 0)
                {
                    if (incReturns == "Y")
                    {
                        tableQuery = "select BillNo, ifNull((select custName from Mst_CustMaster where PKID = custID),'') as CustName, ifNull((select DocName from Mst_DocMaster where PKID = DoctorID),'') as DocName, TotalItems, TotalTax, TotalAmt, ifNull((select SaleTypeDesc from mst_SaleTypes where SaleTypeID = SaleType),'') as SaleType, ifNull((select PayTypeDesc from Mst_PaymentTypes where PayTypeID = PayType),'') as PayType, SalesPerson, strftime(\"%d-%m-%Y\", transdt) as TransDt, TransType from Sales where upper(billno) like upper(@BillNo || '%');";
                    }
                    else
                    {
                        tableQuery = "select BillNo, ifNull((select custName from Mst_CustMaster where PKID = custID),'') as CustName, ifNull((select DocName from Mst_DocMaster where PKID = DoctorID),'') as DocName, TotalItems, TotalTax, TotalAmt, ifNull((select SaleTypeDesc from mst_SaleTypes where SaleTypeID = SaleType),'') as SaleType, ifNull((select PayTypeDesc from Mst_PaymentTypes where PayTypeID = PayType),'') as PayType, SalesPerson, strftime(\"%d-%m-%Y\", transdt) as TransDt, TransType from Sales where upper(billno) like upper(@BillNo || '%') AND TransType = 'S';";
                    }
                }
                else if (BillNo.Trim().Length > 0 && startDate.Trim().Length > 0 && endDate.Trim().Length > 0)
                {
                    if (incReturns == "Y")
                    {
                        tableQuery = "select BillNo, ifNull((select custName from Mst_CustMaster where PKID = custID),'') as CustName, ifNull((select DocName from Mst_DocMaster where PKID = DoctorID),'') as DocName, TotalItems, TotalTax, TotalAmt, ifNull((select SaleTypeDesc from mst_SaleTypes where SaleTypeID = SaleType),'') as SaleType, ifNull((select PayTypeDesc from Mst_PaymentTypes where PayTypeID = PayType),'') as PayType, SalesPerson, strftime(\"%d-%m-%Y\", transdt) as TransDt, TransType from Sales WHERE (TransDt >= @startDate AND TransDt <= @endDate) AND upper(billno) like upper(@BillNo || '%');";
                    }
                    else
                    {
                        tableQuery = "select BillNo, ifNull((select custName from Mst_CustMaster where PKID = custID),'') as CustName, ifNull((select DocName from Mst_DocMaster where PKID = DoctorID),'') as DocName, TotalItems, TotalTax, TotalAmt, ifNull((select SaleTypeDesc from mst_SaleTypes where SaleTypeID = SaleType),'') as SaleType, ifNull((select PayTypeDesc from Mst_PaymentTypes where PayTypeID = PayType),'') as PayType, SalesPerson, strftime(\"%d-%m-%Y\", transdt) as TransDt, TransType from Sales where (TransDt >= @startDate AND TransDt <= @endDate) AND upper(billno) like upper(@BillNo || '%') AND TransType = 'S';";
                    }
                }
                else
                {
                    if (incReturns == "Y")
                    {
                        tableQuery = "select BillNo, ifNull((select custName from Mst_CustMaster where PKID = custID),'') as CustName, ifNull((select DocName from Mst_DocMaster where PKID = DoctorID),'') as DocName, TotalItems, TotalTax, TotalAmt, ifNull((select SaleTypeDesc from mst_SaleTypes where SaleTypeID = SaleType),'') as SaleType, ifNull((select PayTypeDesc from Mst_PaymentTypes where PayTypeID = PayType),'') as PayType, SalesPerson, strftime(\"%d-%m-%Y\", transdt) as TransDt, TransType from Sales WHERE TransDt >= @startDate AND TransDt <= @endDate;";
                    }
                    else
                    {
                        tableQuery = "select BillNo, ifNull((select custName from Mst_CustMaster where PKID = custID),'') as CustName, ifNull((select DocName from Mst_DocMaster where PKID = DoctorID),'') as DocName, TotalItems, TotalTax, TotalAmt, ifNull((select SaleTypeDesc from mst_SaleTypes where SaleTypeID = SaleType),'') as SaleType, ifNull((select PayTypeDesc from Mst_PaymentTypes where PayTypeID = PayType),'') as PayType, SalesPerson, strftime(\"%d-%m-%Y\", transdt) as TransDt, TransType from Sales where TransDt >= @startDate AND TransDt <= @endDate AND TransType = 'S';";
                    }
                }
                retDT = getTable(tableQuery, "getDSRbyBillandDates");
            }
            catch (Exception ex)
            {
                LogError(ex, this.GetType().Name, MethodBase.GetCurrentMethod().Name, "System CaMedica");
            }

            return retDT;
        }
        
        public DataTable getDSRbyBillNo(string BillNumber)
        {
            DataTable retDT = new DataTable();
            try
            {
                // Returns the sale lines of one bill by exact number, ignoring case, with
                // TransType 'S' only. Return lines that share the bill number are left out.
                string tableQuery = "select PKID,Product,Batch,strftime(\"%d-%m-%Y\", Expiry) as Expiry,Bill, Qty, Rate, Disc, NetRate, StateGST, CenterGST, Amount, strftime(\"%d-%m-%Y\", TransDt) as TransDt from SalesDetail where upper(BillNo) = upper(@BillNumber) AND TransType ='S';";
                this.mstCmd.Parameters.AddWithValue("@BillNumber", BillNumber.Trim());
                retDT = getTable(tableQuery, "getDSRbyBillNo");
            }
            catch (Exception ex)
            {
                LogError(ex, this.GetType().Name, MethodBase.GetCurrentMethod().Name, "System CaMedica");
            }

            return retDT;
        }

        public DataTable getDoctors(string DoctorName, string Concated)
        {
            DataTable retDT = new DataTable();
            string tableQuery = "";
            try
            {
                // The name is matched as a substring anywhere, ignoring case ('%' on both sides),
                // unlike SearchMedicines, which matches a prefix.
                this.mstCmd.Parameters.AddWithValue("@DoctorName", DoctorName.Trim());
                // Only the exact "F" gives separate columns; any other value returns the 'code -
                // name - hospital' display string in DocName, with DCode kept as its own column.
                if (Concated == "F")
                {
                    tableQuery = "select PKID, DCode, DocName, ifNull(HospName,'') HospName from Mst_DocMaster WHERE upper(DocName) like upper('%' || @DoctorName || '%');";
                }
                else
                {
                    tableQuery = "select PKID,DCode, DCode || ' - ' || DocName || ' - ' || ifNull(HospName,'') DocName from Mst_DocMaster WHERE upper(DocName) like upper('%' || @DoctorName || '%');";
                }
                retDT = getTable(tableQuery, "getDoctors");
            }
            catch (Exception ex)
            {
                LogError(ex, this.GetType().Name, MethodBase.GetCurrentMethod().Name, "System CaMedica");
            }

            return retDT;
        }

        public DataTable getDailySales(int NumOfDays)
        {
            DataTable retDT = new DataTable();
            try {
                // Groups by calendar day using %Y-%m-%d, so each day gives one row, and shows the
                // day as dd-mm-yyyy. Only sales within the last NumOfDays days count, and returns
                // are excluded.
                string tableQuery = "select strftime(\"%d-%m-%Y\", transdt) as TransDt, sum(TotalAmt) as Amount from sales where Transtype='S' AND (julianday('now') - julianday(Transdt)) <= " + NumOfDays.ToString().Trim() + " GROUP BY strftime(\"%Y-%m-%d\", transdt);";
                retDT = getTable(tableQuery, "getDailySales");
            } catch (Exception ex)
            {
                LogError(ex, this.GetType().Name, MethodBase.GetCurrentMethod().Name, "System CaMedica");
            }
            return retDT;
        }

        public DataTable getImageOfSalesInvSample(string ReportName)
        {
            DataTable retDT = new DataTable();
            try
            {
                // Returns the stored sample blob, which is NULL when addinvSampleImage was given
                // null; the report name matches ignoring case.
                string tableQuery = "select ReportSample from Mst_SalesInvTypes where upper(reportName) = upper(@ReportName);";
                this.mstCmd.Parameters.AddWithValue("@ReportName", ReportName.Trim());
                retDT = getTable(tableQuery, "getImageOfSalesInvSample");
            }
            catch (Exception ex)
            {
                LogError(ex, this.GetType().Name, MethodBase.GetCurrentMethod().Name, "System CaMedica");
            }

            return retDT;
        }

        public DataTable getDraftDetails(string InvoiceNo)
        {
            DataTable retDT = new DataTable();
            try
            {
                // The first sixteen columns come in the order CreateInvoice and CreateDraft read
                // by position (0 product through 15 total tax, with expiry as dd-mm-yyyy, the
                // format they parse back). A loaded draft can therefore be passed straight to
                // them. Packing and PKID are empty columns for the caller to fill.
                string tableQuery = "select Product, BatchNo, strftime(\"%d-%m-%Y\", ExpiryD) ExpiryD, Bill, Qty, Rate, Disc, NetRate, Amt, Status,StateGST, CenterGST, BatchID, H1Drug, TaxAmt, TotalTax,'' as Packing, '' as PKID from DraftsDetail WHERE upper(BillNo) = upper(@InvoiceNo);";
                this.mstCmd.Parameters.AddWithValue("@InvoiceNo", InvoiceNo.Trim());
                retDT = getTable(tableQuery, "getDraftDetails");
            }
            catch (Exception ex)
            {
                LogError(ex, this.GetType().Name, MethodBase.GetCurrentMethod().Name, "System CaMedica");
            }

            return retDT;
        }

        public DataTable getDraftHeaderDetails(string InvoiceNo)
        {
            DataTable retDT = new DataTable();
            try
            {
                // Returns the header of one draft, matched ignoring case, whatever its status.
                string tableQuery = "select InvoiceNo, CustPhone, CustID, DoctorID, TotalItems, strftime(\"%d-%m-%Y\", TransDate) as TransDate from DraftsHeader WHERE upper(InvoiceNo) = upper(@InvoiceNo);";
                this.mstCmd.Parameters.AddWithValue("@InvoiceNo", InvoiceNo.Trim());
                retDT = getTable(tableQuery, "getDraftHeaderDetails");
            }
            catch (Exception ex)
            {
                LogError(ex, this.GetType().Name, MethodBase.GetCurrentMethod().Name, "System CaMedica");
            }

            return retDT;
        }

        public DataTable getDoctorbyID(string DocID)
        {
            DataTable retDT = new DataTable();
            try
            {
                // Returns the same separate columns as getDoctorsAllSep for one PKID, bound as
                // trimmed text.
                string tableQuery = "select PKID, DCode, DocName, ifNull(HospName,'') HospName from Mst_DocMaster WHERE PKID =@DocID;";
                this.mstCmd.Parameters.AddWithValue("@DocID", DocID.Trim());
                retDT = getTable(tableQuery, "getDoctorbyID");
            }
            catch (Exception ex)
            {
                LogError(ex, this.GetType().Name, MethodBase.GetCurrentMethod().Name, "System CaMedica");
            }

            return retDT;
        }

        public DataTable getDailySalesParams()
        {
            DataTable retDT = new DataTable();
            try
            {
                // These rows are the day-count choices a screen offers. The DayID values are the
                // kind passed on as NumOfDays to the day-window reports.
                string tableQuery = "select DayID, DayDisp from Mst_DSR_Params order by DayID ASC;";
                retDT = getTable(tableQuery, "getDailySalesParams");
            }
            catch (Exception ex)
            {
                LogError(ex, this.GetType().Name, MethodBase.GetCurrentMethod().Name, "System CaMedica");
            }

            return retDT;
        }

        public DataTable SearchMedicines(string MedicineName)
        {
            DataTable retDT = new DataTable();
            try
            {
                // Prefix match ignoring case: 'par' finds PARA 500 but not APARA. NULL GST rates
                // come back as 0, while Packing, HSN, Company and MRP are returned as stored.
                string tableQuery = "SELECT PCode, PName,Packing, HSN, Company, ifnull(StateGstP,0) StateGST, ifnull(CenterGstP,0) CenterGST, MRP from Mst_ProdMaster  WHERE upper(PName) like upper(@MedicineName || '%');";
                this.mstCmd.Parameters.AddWithValue("@MedicineName", MedicineName.Trim());
                retDT = getTable(tableQuery, "SearchMedicines");
            }
            catch (Exception ex)
            {
                LogError(ex, this.GetType().Name, MethodBase.GetCurrentMethod().Name, "System CaMedica");
            }

            return retDT;
        }

        public DataTable SearchBatches(string ProductCode)
        {
            DataTable retDT = new DataTable();
            try
            {
                // Only the input is uppercased, not the stored PCode. The match is exact, which
                // holds because AddNewProduct and CreatePurchase write codes in upper case.
                string tableQuery = "SELECT PKID, BatchNo, Qty, strftime(\"%d-%m-%Y\", ExpDt) as ExpDt from Mst_BatchMaster where PCode = upper(@ProductCode);";
                this.mstCmd.Parameters.AddWithValue("@ProductCode", ProductCode.Trim());
                retDT = getTable(tableQuery, "SearchBatches");
            }
            catch (Exception ex)
            {
                LogError(ex, this.GetType().Name, MethodBase.GetCurrentMethod().Name, "System CaMedica");
            }

            return retDT;
        }

        public DataTable getPaymentsGiven(int NumOfDays)
        {
            DataTable retDT = new DataTable();
            try
            {
                // The CASE picks the name table from PersonType for the five listed person types,
                // gives the literal 'OTHERS' for OTHERS, and gives NULL for any other type, which
                // ifnull turns into ''. The payment must be marked 'PAID' and added within the
                // last NumOfDays days; addPayment stores both PersonType and this flag uppercased
                // so they match.
                string tableQuery = "select personID,\r\n\tifnull(CASE PersonType\r\n\t\tWHEN 'SALESMAN' THEN (select Name from Mst_Salesmen where pkid=PersonID)\r\n\t\tWHEN 'EMPLOYEE' THEN (select Fname || ' ' || Lname from Mst_Employees where pkid=PersonID)\r\n\t\tWHEN 'DISTRIBUTOR' THEN (select dName from Mst_Distributers where pkid=PersonID)\r\n\t\tWHEN 'DOCTOR' THEN (select DocName from Mst_DocMaster where pkid=PersonID)\r\n\t\tWHEN 'CHARITY' THEN (select Name from Mst_Charity where pkid=PersonID)\r\n\t\tWHEN 'OTHERS' THEN 'OTHERS'\r\n\tEND,'') as RecipientName, \r\n\tPersonType, Amount, Reason, strftime(\"%d-%m-%Y\", AddedDt) as TransDate\r\nfrom Mst_Payments\r\nWHERE TransType = 'PAID'\r\nAND (julianday('now') - julianday(AddedDt)) <= " + NumOfDays.ToString().Trim() + ";";
                retDT = getTable(tableQuery, "getPaymentsGiven");
            }
            catch (Exception ex)
            {
                LogError(ex, this.GetType().Name, MethodBase.GetCurrentMethod().Name, "System CaMedica");
            }

            return retDT;
        }

        public DataTable getPaymentsTOBEPAID(int NumOfDays)
        {
            DataTable retDT = new DataTable();
            try
            {
                // This is the same mapping as getPaymentsGiven for 'TOBEPAID' rows, except
                // RecipientName is not wrapped in ifnull here. An unlisted type or a person with
                // no master row gives NULL instead of ''.
                string tableQuery = "select personID,\r\n\tCASE PersonType\r\n\t\tWHEN 'SALESMAN' THEN (select Name from Mst_Salesmen where pkid=PersonID)\r\n\t\tWHEN 'EMPLOYEE' THEN (select Fname || ' ' || Lname from Mst_Employees where pkid=PersonID)\r\n\t\tWHEN 'DISTRIBUTOR' THEN (select dName from Mst_Distributers where pkid=PersonID)\r\n\t\tWHEN 'DOCTOR' THEN (select DocName from Mst_DocMaster where pkid=PersonID)\r\n\t\tWHEN 'CHARITY' THEN (select Name from Mst_Charity where pkid=PersonID)\r\n\t\tWHEN 'OTHERS' THEN 'OTHERS'\r\n\tEND as RecipientName, \r\n\tPersonType, Amount, Reason, strftime(\"%d-%m-%Y\", AddedDt) as TransDate\r\nfrom Mst_Payments\r\nWHERE TransType = 'TOBEPAID'\r\nAND (julianday('now') - julianday(AddedDt)) <= " + NumOfDays.ToString().Trim() + ";";
                retDT = getTable(tableQuery, "getPaymentsTOBEPAID");
            }
            catch (Exception ex)
            {
                LogError(ex, this.GetType().Name, MethodBase.GetCurrentMethod().Name, "System CaMedica");
            }

            return retDT;
        }

        public DataTable getExpiringMeds(int NumOfDays)
        {
            DataTable retDT = new DataTable();
            try
            {
                // Keeps batches whose expiry lies after now and no more than NumOfDays ahead: with
                // 30, a batch 10.4 days from expiry is listed with DaysLeft 10. distid is the
                // lowest distributor ID among purchases of that product code and batch, or '' when
                // no purchase row matches.
                string tableQuery = "select a.pcode, a.pname as Product,b.BatchNo,b.qty as Quantity, a.mrp as mrp, strftime(\"%d-%m-%Y\", b.ExpDt) as Expiry, \r\nround(julianday(b.ExpDt)-julianday('now'),0) as DaysLeft, a.packing as Packing,a.HSN as HSN,a.company as company,\r\n\t\tifnull((select DistID from Purchases where pcode=a.pcode and BatchNo = b.batchno ORDER BY DistID LIMIT 1),'') as distid\r\n\tfrom Mst_ProdMaster a, Mst_BatchMaster b\r\n\twhere a.pcode=b.PCode \r\n\tand (julianday(b.ExpDt)-julianday('now')) > 0\r\n\tand (julianday(b.ExpDt)-julianday('now')) <= " + NumOfDays.ToString().Trim() + ";";
                retDT = getTable(tableQuery, "getExpiringMeds");
            }
            catch (Exception ex)
            {
                LogError(ex, this.GetType().Name, MethodBase.GetCurrentMethod().Name, "System CaMedica");
            }

            return retDT;
        }

        public DataTable getExpiredMeds()
        {
            DataTable retDT = new DataTable();
            try
            {
                // Every batch whose expiry is at or before now, with DaysLeft zero or negative.
                // Together with getExpiringMeds, which needs more than zero days, a batch appears
                // in at most one of the two lists.
                string tableQuery = "select a.pcode, a.pname as Product,b.BatchNo,b.qty as Quantity, a.mrp as mrp, strftime(\"%d-%m-%Y\", b.ExpDt) as Expiry, \r\nround(julianday(b.ExpDt)-julianday('now'),0) as DaysLeft, a.packing as Packing,a.HSN as HSN,a.company as company,\r\nifnull((select DistID from Purchases where pcode=a.pcode and BatchNo = b.batchno ORDER BY DistID LIMIT 1),'') as distid\r\nfrom Mst_ProdMaster a, Mst_BatchMaster b where a.pcode=b.PCode and (julianday(b.ExpDt)-julianday('now')) <= 0;";
                retDT = getTable(tableQuery, "getExpiredMeds");
            }
            catch (Exception ex)
            {
                LogError(ex, this.GetType().Name, MethodBase.GetCurrentMethod().Name, "System CaMedica");
            }

            return retDT;
        }

        public DataTable getAuditTrailByUser(string UserName, int NumberOfDays)
        {
            DataTable retDT = new DataTable();
            string tableQuery = "";
            try
            {
                // Only the exact "ALL" skips the user filter. Both lists are cut to the last
                // NumberOfDays days and run newest first.
                if (UserName == "ALL") {
                    tableQuery = "select strftime(\"%d-%m-%Y\", TransDt) as Transdate,LoggedUser,transtype, TransDesc from transhist WHERE (julianday('now')-julianday(TransDt)) <= " + NumberOfDays.ToString().Trim() + " order by TransDt desc;";
                }
                else
                {
                    tableQuery = "select strftime(\"%d-%m-%Y\", TransDt) as Transdate,LoggedUser,transtype, TransDesc from transhist WHERE upper(loggedUser) = @UserName AND (julianday('now')-julianday(TransDt)) <= " + NumberOfDays.ToString().Trim() + " order by TransDt desc;";
                    // The name is uppercased here and compared with the uppercased stored name, so
                    // the match ignores case.
                    this.mstCmd.Parameters.AddWithValue("@UserName", UserName.ToUpper());
                }
                retDT = getTable(tableQuery, "getAuditTrailByUser");
            }
            catch (Exception ex)
            {
                LogError(ex, this.GetType().Name, MethodBase.GetCurrentMethod().Name, "System CaMedica");
            }

            return retDT;
        }

        public DataTable getErrorLogByUser(string UserName, int NumberOfDays)
        {
            DataTable retDT = new DataTable();
            string tableQuery = "";
            try
            {
                // Only the exact "ALL" skips the user filter; ErrDt is shown with hours and
                // minutes.
                if (UserName == "ALL")
                {
                    tableQuery = "select strftime(\"%d-%m-%Y %H:%M\", ErrDt) as Errordate,Username as LoggedUser,ControlName, MethodName, Description, Message as ErrorMessage \r\nfrom Mst_AppErrors WHERE (julianday('now')-julianday(ErrDt)) <= "+NumberOfDays.ToString().Trim()+" order by ErrDt desc;";
                }
                else
                {
                    tableQuery = "select strftime(\"%d-%m-%Y %H:%M\", ErrDt) as Errordate,Username as LoggedUser,ControlName, MethodName, Description, Message as ErrorMessage \r\nfrom Mst_AppErrors WHERE upper(loggedUser) = @UserName AND (julianday('now')-julianday(ErrDt)) <= " + NumberOfDays.ToString().Trim() + " order by ErrDt desc;";
                    this.mstCmd.Parameters.AddWithValue("@UserName", UserName.ToUpper());
                }
                retDT = getTable(tableQuery, "getErrorLogByUser");
            }
            catch (Exception ex)
            {
                LogError(ex, this.GetType().Name, MethodBase.GetCurrentMethod().Name, "System CaMedica");
            }

            return retDT;
        }

        public DataTable getErrorLogFromXML()
        {
            DataTable retDT = new DataTable();
            // This is the file LogErrorInXML writes. The DSErrors data set supplies the ErrorLog
            // table's schema for reading.
            string filePath = this.pathFile + @"\CaExceptNC.xml";
            DSErrors ds1 = new DSErrors();
            try
            {
                if (File.Exists(filePath)) //if file exists
                {
                    ds1.ReadXml(filePath, XmlReadMode.ReadSchema);
                    // The table is returned only when it has rows. A missing file or an empty log
                    // leaves the initial table, which has no columns at all.
                    if (ds1.Tables["ErrorLog"].Rows.Count > 0)
                    {
                        retDT = ds1.Tables["ErrorLog"];
                    }
                }
            }
            catch (Exception ex)
            {
                LogError(ex, this.GetType().Name, MethodBase.GetCurrentMethod().Name, "System CaMedica");
            }

            return retDT;
        }

        public DataTable getInventoryMeds()
        {
            DataTable retDT = new DataTable();
            try
            {
                // QtyExists is 'N' for stock below 1, meaning zero or negative, and 'Y' otherwise.
                // DaysLeft is rounded days to expiry and is negative once a batch has expired.
                string tableQuery = "select a.pname as Product,b.BatchNo,b.qty as Quantity, \r\n\tcase \r\n\t\twhen b.Qty < 1 then 'N'\r\n\t\telse 'Y'\r\n\tend QtyExists,\r\n\ta.mrp as mrp, strftime(\"%d-%m-%Y\", b.ExpDt) as Expiry, round(julianday(b.ExpDt)-julianday('now'),0) as DaysLeft,a.packing as Packing,a.HSN as HSN,a.company as company from Mst_ProdMaster a, Mst_BatchMaster b\twhere a.pcode=b.PCode ;";
                retDT = getTable(tableQuery, "getInventoryMeds");
            }
            catch (Exception ex)
            {
                LogError(ex, this.GetType().Name, MethodBase.GetCurrentMethod().Name, "System CaMedica");
            }

            return retDT;
        }

        public DataTable getCustomerswithDues()
        {
            DataTable retDT = new DataTable();
            try
            {
                // PastDues > 0 leaves out both zero and NULL dues, because a comparison with NULL
                // is never true. The largest dues come first.
                string tableQuery = "select PKID, Phone, CustName, ifNull(PastDues,0) PastDues, ifNull(custAddr,'') CustAddr from Mst_CustMaster WHERE PastDues > 0 Order by PastDues DESC;";
                retDT = getTable(tableQuery, "getCustomerswithDues");
            }
            catch (Exception ex)
            {
                LogError(ex, this.GetType().Name, MethodBase.GetCurrentMethod().Name, "System CaMedica");
            }

            return retDT;
        }

        public DataTable getSalesTypes()
        {
            DataTable retDT = new DataTable();
            try
            {
                // Returns the lookup that the sales reports use through their SaleType subqueries.
                string tableQuery = "SELECT SaleTypeID, SaleTypeDesc from Mst_SaleTypes;";
                retDT = getTable(tableQuery, "getSalesTypes");
            }
            catch (Exception ex)
            {
                LogError(ex, this.GetType().Name, MethodBase.GetCurrentMethod().Name, "System CaMedica");
            }

            return retDT;
        }

        public DataTable getPaymentTypes()
        {
            DataTable retDT = new DataTable();
            try
            {
                // Returns the lookup that the sales reports use through their PayType subqueries.
                string tableQuery = "SELECT PayTypeID, PayTypeDesc from Mst_PaymentTypes;";
                retDT = getTable(tableQuery, "getPaymentTypes");
            }
            catch (Exception ex)
            {
                LogError(ex, this.GetType().Name, MethodBase.GetCurrentMethod().Name, "System CaMedica");
            }

            return retDT;
        }

        public DataTable getPaymentRecipients()
        {
            DataTable retDT = new DataTable();
            try
            {
                // Returns the person types in PKID order; addPayment stores the chosen type
                // uppercased.
                string tableQuery = "SELECT PKID, PersonType from Mst_PaymentRecipients ORDER by PKID ASC;";
                retDT = getTable(tableQuery, "getPaymentRecipients");
            }
            catch (Exception ex)
            {
                LogError(ex, this.GetType().Name, MethodBase.GetCurrentMethod().Name, "System CaMedica");
            }

            return retDT;
        }

        public DataTable SearchInvoices(string SearchBy, string SearchVal)
        {
            DataTable retDT = new DataTable();
            string tableQuery = "";
            try
            {
                // SearchBy is compared in upper case, so 'phone' and 'Phone' both work. PHONE
                // finds the customer by exact phone and then that customer's sales; if several
                // customers shared a phone, only the first one the subquery returns is used.
                if (SearchBy.ToUpper() == "PHONE")
                {
                    tableQuery = "select PKID, BillNo, CustID, DoctorID, TotalItems, TotalTax, TotalAmt, SaleType, PayType, SalesPerson, strftime(\"%d-%m-%Y\", transdt) as TransDt\tfrom sales where custid = (select PKID from Mst_CustMaster where phone=@SearchVal) AND TransType ='S';";
                    this.mstCmd.Parameters.AddWithValue("@SearchVal", SearchVal.ToUpper());
                }
                else if (SearchBy.ToUpper() == "INVOICE")
                {
                    // INVOICE compares the uppercased stored bill number with the uppercased
                    // input, without trimming, so an exact match is needed apart from case.
                    tableQuery = "select PKID, BillNo, CustID, DoctorID, TotalItems, TotalTax, TotalAmt, SaleType, PayType, SalesPerson, strftime(\"%d-%m-%Y\", transdt) as TransDt from sales where upper(BillNo) = @SearchVal AND TransType ='S';";
                    this.mstCmd.Parameters.AddWithValue("@SearchVal", SearchVal.ToUpper());
                }
                retDT = getTable(tableQuery, "SearchInvoices");
            }
            catch (Exception ex)
            {
                LogError(ex, this.GetType().Name, MethodBase.GetCurrentMethod().Name, "System CaMedica");
            }

            return retDT;
        }

        public DataTable getSRInvoicesItems(string InvoiceNo)
        {
            DataTable retDT = new DataTable();
            try
            {
                // QtyReturned is a constant 0 column for the caller to fill in.
                // CreateInvoiceReturn then reads these rows by column name and saves only those
                // with QtyReturned above 0.
                string tableQuery = "select PKID,Product,Batch,strftime(\"%d-%m-%Y\", Expiry) as Expiry,Qty as QtySold, 0 as QtyReturned, Rate, Disc, NetRate, StateGST, CenterGST,Amount from SalesDetail where upper(BillNo)=@InvoiceNo AND TransType ='S';";
                this.mstCmd.Parameters.AddWithValue("@InvoiceNo", InvoiceNo.ToUpper().Trim());
                retDT = getTable(tableQuery, "getSRInvoicesItems");
            }
            catch (Exception ex)
            {
                LogError(ex, this.GetType().Name, MethodBase.GetCurrentMethod().Name, "System CaMedica");
            }

            return retDT;
        }

        public string getNewInvoiceNo()
        {
            string InvNo = "";
            string NumPortion = "";
            try
            {
                // currVal of INVSERIES is read with one added in SQL: a currVal of 41 gives '42'.
                // Nothing changes currVal here. CreateInvoice, CreateDraft and CreateInvoiceReturn
                // each add one when they save, so calling this twice without saving returns the
                // same number.
                NumPortion = getValue("Select (CAST(currVal as INT)+1) as InvNo from Mst_AppSett where upper(settname)='INVSERIES';", "getNewInvoiceNo");
                // The prefix is the whole INVLETTER value, since substr starts at position 1, and
                // the number is left-padded with zeros to nine digits: prefix 'A' and 42 give
                // A000000042. A number longer than nine digits is kept whole, and a failed read
                // gives '', which pads to nine zeros.
                InvNo = getValue("select substr(currVal,1) as invLetter from Mst_AppSett where upper(settname)='INVLETTER';", "getNewInvoiceNo") + NumPortion.PadLeft(9,'0');

                //keep the current invoice series value as the previous value
                //open connection to File system db
                this.mstConn.ConnectionString = connSQL;
                //open connection if not open
                if (this.mstConn.State != ConnectionState.Open)
                {
                    this.mstConn.Open();
                }
                this.mstCmd.Connection = this.mstConn;
                this.mstCmd.CommandType = CommandType.Text;
                // PreVal takes currVal before any save moves it: with currVal 41, PreVal becomes
                // 41 while the number handed out ends in 42.
                this.mstCmd.CommandText = "Update Mst_AppSett SET PreVal = currVal where upper(settname)='INVSERIES';";
                this.mstCmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                this.mstCmd.Parameters.Clear();
                if (this.mstConn.State != ConnectionState.Closed)//close connection
                    this.mstConn.Close();
                LogError(ex, this.GetType().Name, MethodBase.GetCurrentMethod().Name, "System CaMedica");
            }
            finally
            {
                if (this.mstConn.State != ConnectionState.Closed)//close connection
                    this.mstConn.Close();
                this.mstCmd.Parameters.Clear();
            }

            // getValue handles its own errors, so InvNo is always assigned before anything here
            // can throw. A failure of the PreVal update is logged, but the number is still
            // returned.
            return InvNo;
        }

        public int getCustRewardPoints(int CustomerID)
        {
            int RewardPoints = 0;
            try
            {
                this.mstConn.ConnectionString = connSQL;
                //open connection if not open
                if (this.mstConn.State != ConnectionState.Open)
                {
                    this.mstConn.Open();
                }
                this.mstCmd.Connection = this.mstConn;
                this.mstCmd.CommandType = CommandType.Text;
                // ExecuteScalar returns null when no customer has that PKID, which leaves 0.
                // ifnull also turns a NULL balance into 0, so both cases read as zero points.
                this.mstCmd.CommandText = "Select ifnull(RewardPoints,0) as RewardPoints from Mst_CustMaster WHERE PKID=" + CustomerID.ToString().Trim() + ";";
                object retVal = this.mstCmd.ExecuteScalar();
                if (retVal != null)
                {
                    RewardPoints = Convert.ToInt32(retVal);
                }
            }
            catch (Exception ex)
            {
                this.mstCmd.Parameters.Clear();
                if (this.mstConn.State != ConnectionState.Closed)//close connection
                    this.mstConn.Close();
                LogError(ex, this.GetType().Name, MethodBase.GetCurrentMethod().Name, "System CaMedica");
            }
            finally
            {
                if (this.mstConn.State != ConnectionState.Closed)//close connection
                    this.mstConn.Close();
                this.mstCmd.Parameters.Clear();
            }

            return RewardPoints;
        }

        public string getTodayFromSQL()
        {
            string dtVal = "";
            try
            {
                this.mstConn.ConnectionString = connSQL;
                //open connection if not open
                if (this.mstConn.State != ConnectionState.Open)
                {
                    this.mstConn.Open();
                }
                this.mstCmd.Connection = this.mstConn;
                this.mstCmd.CommandType = CommandType.Text;
                // DATE('now') is the current UTC date in SQLite, with no 'localtime' modifier
                // here. Near midnight it can therefore differ from the local time AuthenticateUser
                // writes with datetime('now','localtime'). The text comes back as dd-mm-yyyy.
                this.mstCmd.CommandText = "Select strftime(\"%d-%m-%Y\", DATE('now')) as dtToday";
                object retVal = this.mstCmd.ExecuteScalar();
                if (retVal != null)
                {
                    dtVal = retVal.ToString().Trim();
                }
            }
            catch (Exception ex)
            {
                this.mstCmd.Parameters.Clear();
                if (this.mstConn.State != ConnectionState.Closed)//close connection
                    this.mstConn.Close();
                LogError(ex, this.GetType().Name, MethodBase.GetCurrentMethod().Name, "System CaMedica");
            }
            finally
            {
                if (this.mstConn.State != ConnectionState.Closed)//close connection
                    this.mstConn.Close();
                this.mstCmd.Parameters.Clear();
            }

            return dtVal;
        }

        public string getProductCodeIfExists(string ProductName, string CompName)
        {
            string retPcode = "";
            try
            {
                this.mstConn.ConnectionString = connSQL;
                //open connection if not open
                if (this.mstConn.State != ConnectionState.Open)
                {
                    this.mstConn.Open();
                }
                this.mstCmd.Connection = this.mstConn;
                this.mstCmd.CommandType = CommandType.Text;
                // Both inputs are trimmed and uppercased in C#, and only the stored columns are
                // uppercased in SQL, so the match ignores case but is otherwise exact. LIMIT 1
                // picks a single code when several products share the name and company. An empty
                // result means no such product.
                this.mstCmd.CommandText = "SELECT PCODE FROM Mst_ProdMaster WHERE UPPER(PNAME) = @ProductName AND upper(Company) = @CompName LIMIT 1;";
                this.mstCmd.Parameters.AddWithValue("@ProductName", ProductName.ToUpper().Trim());
                this.mstCmd.Parameters.AddWithValue("@CompName", CompName.ToUpper().Trim());
                object retVal = this.mstCmd.ExecuteScalar();
                if (retVal != null)
                {
                    retPcode = retVal.ToString().Trim();
                }
            }
            catch (Exception ex)
            {
                this.mstCmd.Parameters.Clear();
                if (this.mstConn.State != ConnectionState.Closed)//close connection
                    this.mstConn.Close();
                LogError(ex, this.GetType().Name, MethodBase.GetCurrentMethod().Name, "System CaMedica");
            }
            finally
            {
                if (this.mstConn.State != ConnectionState.Closed)//close connection
                    this.mstConn.Close();
                this.mstCmd.Parameters.Clear();
            }

            return retPcode;
        }

        public string getInvoicePaperType()
        {
            string paperType = "";
            try
            {
                this.mstConn.ConnectionString = connSQL;
                //open connection if not open
                if (this.mstConn.State != ConnectionState.Open)
                {
                    this.mstConn.Open();
                }
                this.mstCmd.Connection = this.mstConn;
                this.mstCmd.CommandType = CommandType.Text;
                // Reads the INVPAPERTYPE setting. A missing row gives null from ExecuteScalar, and
                // a NULL CurrVal gives DBNull, whose ToString is ''; both return ''.
                this.mstCmd.CommandText = "select CurrVal from Mst_AppSett where upper(settname)='INVPAPERTYPE';";
                object retVal = this.mstCmd.ExecuteScalar();
                if (retVal != null)
                {
                    paperType = retVal.ToString().Trim();
                }
            }
            catch (Exception ex)
            {
                this.mstCmd.Parameters.Clear();
                if (this.mstConn.State != ConnectionState.Closed)//close connection
                    this.mstConn.Close();
                LogError(ex, this.GetType().Name, MethodBase.GetCurrentMethod().Name, "System CaMedica");
            }
            finally
            {
                if (this.mstConn.State != ConnectionState.Closed)//close connection
                    this.mstConn.Close();
                this.mstCmd.Parameters.Clear();
            }

            return paperType;
        }

        public bool UpdateDoctor(string DocName, string Hospital, string DocID)
        {
            bool returnVal = false;
            try
            {
                this.mstConn.ConnectionString = connSQL;
                //open connection if not open
                if (this.mstConn.State != ConnectionState.Open)
                {
                    this.mstConn.Open();
                }
                this.mstCmd.Connection = this.mstConn;
                this.mstCmd.CommandType = CommandType.Text;
                // Keyed by PKID, and DCode is left as it was. The name is stored uppercased, as
                // addDoctor does, while the hospital is kept as typed. Returns true only when a
                // row with that ID changed.
                this.mstCmd.CommandText = "update Mst_DocMaster set DocName = @DocName, HospName = @HospName WHERE PKID = @DocID;";
                this.mstCmd.Parameters.AddWithValue("@DocName", DocName.ToUpper().Trim());
                this.mstCmd.Parameters.AddWithValue("@HospName", Hospital.Trim());
                this.mstCmd.Parameters.AddWithValue("@DocID", DocID.Trim());
                if (this.mstCmd.ExecuteNonQuery() > 0)
                {
                    returnVal = true;
                }
            }
            catch (Exception ex)
            {
                this.mstCmd.Parameters.Clear();
                if (this.mstConn.State != ConnectionState.Closed)//close connection
                    this.mstConn.Close();
                LogError(ex, this.GetType().Name, MethodBase.GetCurrentMethod().Name, "System CaMedica");
            }
            finally
            {
                if (this.mstConn.State != ConnectionState.Closed)//close connection
                    this.mstConn.Close();
                this.mstCmd.Parameters.Clear();
            }
            return returnVal;
        }

        public bool RedeemPoints(int CustomerID, int NumOfPoints, string ApplicationUser, string TransDescription)
        {
            bool returnVal = false;
            try
            {
                this.mstConn.ConnectionString = connSQL;
                //open connection if not open
                if (this.mstConn.State != ConnectionState.Open)
                {
                    this.mstConn.Open();
                }
                this.mstCmd.Connection = this.mstConn;
                this.mstCmd.CommandType = CommandType.Text;
                // NumOfPoints is written into the SQL as digits and negated in SQL for the ledger
                // row: 50 points become PointsEarned -50, with BillNo 'Redeem NA' and TotAmt 0.
                // The balance UPDATE has no OR ROLLBACK, and an UPDATE matching no row is not an
                // error in SQLite, so only the two INSERTs can abort the batch.
                this.mstCmd.CommandText = "Begin TRANSACTION;" +
                        "\r\n\tUpdate Mst_CustMaster SET RewardPoints = RewardPoints - " + NumOfPoints.ToString().Trim() + " WHERE PKID = " + CustomerID.ToString().Trim() + ";" +
                        "\r\n\tINSERT OR ROLLBACK INTO CustRewardPoints (CustID, BillNo, TotAmt, PointsEarned) Values (" + CustomerID.ToString().Trim() + ", 'Redeem NA', 0, " + NumOfPoints.ToString().Trim()+"*-1);"+
                        "\r\n\tINSERT OR ROLLBACK INTO TransHist (TransType, TransDesc, LoggedUser) VALUES ('Reward Points Redeemed', @TransDesc, @AppUser);" +
                        "\r\nCOMMIT;";
                this.mstCmd.Parameters.AddWithValue("@TransDesc", TransDescription ?? "");
                this.mstCmd.Parameters.AddWithValue("@AppUser", ApplicationUser ?? "");
                // True when ExecuteNonQuery reports changed rows for the batch; a failure anywhere
                // in it is caught and returns false.
                if (this.mstCmd.ExecuteNonQuery() > 0)
                {
                    returnVal = true;
                }
            }
            catch (Exception ex)
            {
                this.mstCmd.Parameters.Clear();
                if (this.mstConn.State != ConnectionState.Closed)//close connection
                    this.mstConn.Close();
                LogError(ex, this.GetType().Name, MethodBase.GetCurrentMethod().Name, "System CaMedica");
            }
            finally
            {
                if (this.mstConn.State != ConnectionState.Closed)//close connection
                    this.mstConn.Close();
                this.mstCmd.Parameters.Clear();
            }
            return returnVal;
        }

        public bool UpdateDraftStatus(string BillNo)
        {
            bool returnVal = false;
            try
            {
                this.mstConn.ConnectionString = connSQL;
                //open connection if not open
                if (this.mstConn.State != ConnectionState.Open)
                {
                    this.mstConn.Open();
                }
                this.mstCmd.Connection = this.mstConn;
                this.mstCmd.CommandType = CommandType.Text;
                // @BillNo is trimmed and uppercased, and InvoiceNo is uppercased in SQL, so the
                // match ignores case. getDraftsList stops showing the draft, while its
                // DraftsDetail rows stay in place.
                this.mstCmd.CommandText = "update DraftsHeader SET Status ='INVOICE' where upper(InvoiceNo) = @BillNo;";
                this.mstCmd.Parameters.AddWithValue("@BillNo", BillNo.Trim().ToUpper());
                if (this.mstCmd.ExecuteNonQuery() > 0)
                {
                    returnVal = true;
                }
            }
            catch (Exception ex)
            {
                this.mstCmd.Parameters.Clear();
                if (this.mstConn.State != ConnectionState.Closed)//close connection
                    this.mstConn.Close();
                LogError(ex, this.GetType().Name, MethodBase.GetCurrentMethod().Name, "System CaMedica");
            }
            finally
            {
                if (this.mstConn.State != ConnectionState.Closed)//close connection
                    this.mstConn.Close();
                this.mstCmd.Parameters.Clear();
            }
            return returnVal;
        }

        public bool AddOrUpdateBatch(string BatchQuery)
        {
            bool returnVal = false;
            try
            {
                this.mstConn.ConnectionString = connSQL;
                //open connection if not open
                if (this.mstConn.State != ConnectionState.Open)
                {
                    this.mstConn.Open();
                }
                this.mstCmd.Connection = this.mstConn;
                this.mstCmd.CommandType = CommandType.Text;
                // Runs caller-built SQL on the shared command with whatever parameters the caller
                // placed on it beforehand, as CreatePurchase does with @Pcode, @BatchNo and
                // @Expiry. They are cleared in the finally block, so each call needs them added
                // again.
                this.mstCmd.CommandText = BatchQuery;
                if (this.mstCmd.ExecuteNonQuery() > 0)
                {
                    returnVal = true;
                }
            }
            catch (Exception ex)
            {
                this.mstCmd.Parameters.Clear();
                if (this.mstConn.State != ConnectionState.Closed)//close connection
                    this.mstConn.Close();
                LogError(ex, this.GetType().Name, MethodBase.GetCurrentMethod().Name, "System CaMedica");
            }
            finally
            {
                if (this.mstConn.State != ConnectionState.Closed)//close connection
                    this.mstConn.Close();
                this.mstCmd.Parameters.Clear();
            }
            return returnVal;
        }

        public string AddNewProduct(string ProdName, string ProdPacking, string ProdHSN, string ProdCompany, decimal ProdStateGstP, decimal ProdCenterGstP, decimal ProdMRP, int ProdReorderQty, string AppUser)
        {
            string retVal = "";
            try
            {
                this.mstConn.ConnectionString = connSQL;
                //open connection if not open
                if (this.mstConn.State != ConnectionState.Open)
                {
                    this.mstConn.Open();
                }
                this.mstCmd.Connection = this.mstConn;
                this.mstCmd.CommandType = CommandType.Text;
                // The product row and its history row commit together or not at all. The SELECT
                // between them reads the largest PCode after the insert, which is taken as the new
                // product's code, so this relies on each new product getting the largest PCode.
                this.mstCmd.CommandText = "Begin TRANSACTION;" +
                    "\r\nINSERT OR ROLLBACK INTO Mst_ProdMaster (PName, Packing,HSN,Company,StateGstP,CenterGstP,MRP, ReorderQty) Values (@ProductName, upper(@Packing), upper(@HSN),@CompanyName,@stateGP,@centerGP,@MRP,@ReorderLevel);" +
                    "\r\nINSERT OR ROLLBACK INTO TransHist (TransType, TransDesc, LoggedUser) VALUES ('New Product', @ProductName || ' added to the system', @LoginUser);\t" +
                    "\r\nSELECT max(pcode) as Pcode from Mst_ProdMaster;" +
                    "\r\nCOMMIT;";
                // PName, HSN and the login user are uppercased in C#, Packing is uppercased in
                // SQL, and Company is kept as typed. getProductCodeIfExists compares an uppercased
                // company against upper(Company), so mixed-case companies still match there.
                this.mstCmd.Parameters.AddWithValue("@ProductName", ProdName.Trim().ToUpper());
                this.mstCmd.Parameters.AddWithValue("@Packing", ProdPacking.Trim());
                this.mstCmd.Parameters.AddWithValue("@HSN", ProdHSN.Trim().ToUpper());
                this.mstCmd.Parameters.AddWithValue("@CompanyName", ProdCompany.Trim());
                this.mstCmd.Parameters.AddWithValue("@stateGP", ProdStateGstP);
                this.mstCmd.Parameters.AddWithValue("@centerGP", ProdCenterGstP);
                this.mstCmd.Parameters.AddWithValue("@MRP", ProdMRP);
                this.mstCmd.Parameters.AddWithValue("@ReorderLevel", ProdReorderQty);
                this.mstCmd.Parameters.AddWithValue("@LoginUser", AppUser.ToUpper().Trim());
                // ExecuteScalar yields the first column of the first row of the first statement
                // that returns rows, which is the max(pcode) select.
                object Code = this.mstCmd.ExecuteScalar();
                if (Code != null)
                {
                    // The code comes back as text. '' means nothing came back or the batch failed,
                    // for example on an OR ROLLBACK conflict.
                    retVal = Code.ToString().Trim();
                }
            }
            catch (Exception ex)
            {
                this.mstCmd.Parameters.Clear();
                if (this.mstConn.State != ConnectionState.Closed)//close connection
                    this.mstConn.Close();
                LogError(ex, this.GetType().Name, MethodBase.GetCurrentMethod().Name, "System CaMedica");
            }
            finally
            {
                if (this.mstConn.State != ConnectionState.Closed)//close connection
                    this.mstConn.Close();
                this.mstCmd.Parameters.Clear();
            }
            return retVal;
        }

        public bool CreatePurchase(string Pcode, string BatchNo, int Quantity, decimal MRP, decimal Discount, decimal stateGP, decimal centerGP, decimal NetRate, decimal TotalAmount, string Expiry, decimal TaxAmt, int DistribID, string LoginUser, string NewProduct, string ProductName, string Packing, string HSN, string CompanyName, string TransType, string TransDesc, string ReorderQty, string PONum)
        {
            // Steps run in this order: add the product if it is new, find or create the batch and
            // raise its stock, then record the purchase and its history row in one transaction.
            bool retValue = false;
            try
            {
                if (NewProduct == "Y")
                {
                    // Convert.ToInt16 limits the reorder quantity to -32768..32767; anything
                    // outside that range or non-numeric throws, and the whole call returns false.
                    // The code from AddNewProduct replaces the Pcode argument, so whatever the
                    // caller passed for a new product is not used.
                    Pcode = AddNewProduct(ProductName, Packing, HSN, CompanyName, stateGP, centerGP, MRP, Convert.ToInt16(ReorderQty), LoginUser);
                }
                //create batch or update batch - quantity
                this.mstCmd.Parameters.AddWithValue("@Pcode", Pcode.Trim().ToUpper());
                this.mstCmd.Parameters.AddWithValue("@BatchNo", BatchNo.ToUpper().Trim());
                // getValue uses the two parameters just added and clears them in its finally
                // block, which is why they are added again before the insert. An empty result
                // means no batch with that code and number exists, compared ignoring case.
                string BatchPKID = getValue("select PKID from Mst_BatchMaster where upper(PCODE) = @Pcode AND upper(BatchNo) = @BatchNo", "CreatePurchase");
                if (BatchPKID == "") {
                    this.mstCmd.Parameters.AddWithValue("@Pcode", Pcode.Trim().ToUpper());
                    this.mstCmd.Parameters.AddWithValue("@BatchNo", BatchNo.ToUpper().Trim());
                    // Convert.ToDateTime reads Expiry with the current culture, so the text must
                    // follow that culture's date layout; it is parsed the same way again for the
                    // purchase row.
                    this.mstCmd.Parameters.AddWithValue("@Expiry", Convert.ToDateTime(Expiry));
                    // A new batch starts with exactly the purchased quantity, which is written
                    // into the SQL text as digits.
                    AddOrUpdateBatch("INSERT INTO Mst_BatchMaster (PCode, BatchNo, Qty, ExpDt) VALUES (@Pcode,@BatchNo," + Quantity.ToString().Trim() + ",@Expiry);");
                } else
                {
                    // An existing batch has its Qty raised by the purchase: 20 on hand plus 10
                    // bought gives 30.
                    AddOrUpdateBatch("UPDATE Mst_BatchMaster SET Qty = Qty + " + Quantity.ToString().Trim() +" WHERE PKID = "+BatchPKID+";");
                }
                //create purchase record
                this.mstConn.ConnectionString = connSQL;
                //open connection if not open
                if (this.mstConn.State != ConnectionState.Open)
                {
                    this.mstConn.Open();
                }
                this.mstCmd.Connection = this.mstConn;
                this.mstCmd.CommandType = CommandType.Text;
                // The purchase row and its history row commit together. Product code, batch, user
                // and PO number are uppercased in SQL, so the parameters below are only trimmed.
                this.mstCmd.CommandText = "Begin TRANSACTION;" +
                    "\r\nINSERT OR ROLLBACK INTO Purchases (PCode, BatchNo, Qty, MRP, DiscountAmt, StateGstP, CenterGstP, NetRate, TotalAmt, ExpDate, TaxAmt, DistID, Loginuser, PONum) values (upper(@Pcode), upper(@BatchNo), @Quantity, @MRP, @Discount, @stateGP, @centerGP, @NetRate, @TotalAmount,@Expiry, @TaxAmt, @DistribID, upper(@LoginUser), upper(@PONumber));"+
                    "\r\nINSERT OR ROLLBACK INTO TransHist (TransType, TransDesc, LoggedUser) VALUES (@TransType, @TransDesc, @LoginUser);\t" +
                    "\r\nCOMMIT;";
                this.mstCmd.Parameters.AddWithValue("@Pcode", Pcode.Trim());
                this.mstCmd.Parameters.AddWithValue("@BatchNo", BatchNo.Trim());
                this.mstCmd.Parameters.AddWithValue("@Quantity", Quantity);
                this.mstCmd.Parameters.AddWithValue("@MRP", MRP);
                this.mstCmd.Parameters.AddWithValue("@Discount", Discount);
                this.mstCmd.Parameters.AddWithValue("@stateGP", stateGP);
                this.mstCmd.Parameters.AddWithValue("@centerGP", centerGP);
                this.mstCmd.Parameters.AddWithValue("@NetRate", NetRate);
                this.mstCmd.Parameters.AddWithValue("@TotalAmount", TotalAmount);
                this.mstCmd.Parameters.AddWithValue("@Expiry", Convert.ToDateTime(Expiry));
                this.mstCmd.Parameters.AddWithValue("@TaxAmt", TaxAmt);
                this.mstCmd.Parameters.AddWithValue("@DistribID", DistribID);
                this.mstCmd.Parameters.AddWithValue("@LoginUser", LoginUser.Trim());
                this.mstCmd.Parameters.AddWithValue("@PONumber", PONum.Trim());
                this.mstCmd.Parameters.AddWithValue("@TransType", TransType.Trim());
                this.mstCmd.Parameters.AddWithValue("@TransDesc", TransDesc.Trim());
                // True when the batch reports changed rows. A failure in the product or batch
                // steps is logged by those helpers and does not by itself make this false.
                if (this.mstCmd.ExecuteNonQuery() > 0)
                {
                    retValue = true;
                }
            }
            catch (Exception ex)
            {
                this.mstCmd.Parameters.Clear();
                if (this.mstConn.State != ConnectionState.Closed)//close connection
                    this.mstConn.Close();
                LogError(ex, this.GetType().Name, MethodBase.GetCurrentMethod().Name, "System CaMedica");
            }
            finally
            {
                if (this.mstConn.State != ConnectionState.Closed)//close connection
                    this.mstConn.Close();
                this.mstCmd.Parameters.Clear();
            }
            return retValue;
        }

        public int addDoctor(string DocName, string Hospital)
        {
            int returnVal = 0;
            try
            {
                this.mstConn.ConnectionString = connSQL;
                //open connection if not open
                if (this.mstConn.State != ConnectionState.Open)
                {
                    this.mstConn.Open();
                }
                this.mstCmd.Connection = this.mstConn;
                this.mstCmd.CommandType = CommandType.Text;
                // Only the name and hospital are inserted, and DCode is not set here. The name is
                // stored uppercased, as UpdateDoctor does.
                this.mstCmd.CommandText = "INSERT into Mst_DocMaster (DocName, HospName) VALUES (@DocName,@HospName);";
                this.mstCmd.Parameters.AddWithValue("@DocName", DocName.ToUpper().Trim());
                this.mstCmd.Parameters.AddWithValue("@HospName", Hospital.Trim());
                if (this.mstCmd.ExecuteNonQuery() > 0)
                {
                    // last_insert_rowid() is per connection, so it is read on the same still-open
                    // connection right after the insert. The new PKID is returned, or 0 if the
                    // insert changed nothing or failed.
                    this.mstCmd.CommandText = "SELECT last_insert_rowid() as LastPKID";
                    object retVal = this.mstCmd.ExecuteScalar();
                    if (retVal != null)
                    {
                        returnVal = System.Convert.ToInt32(retVal);
                    }
                }
            }
            catch (Exception ex)
            {
                this.mstCmd.Parameters.Clear();
                if (this.mstConn.State != ConnectionState.Closed)//close connection
                    this.mstConn.Close();
                LogError(ex, this.GetType().Name, MethodBase.GetCurrentMethod().Name, "System CaMedica");
            }
            finally
            {
                if (this.mstConn.State != ConnectionState.Closed)//close connection
                    this.mstConn.Close();
                this.mstCmd.Parameters.Clear();
            }
            return returnVal;
        }

        public bool addinvSampleImage(string ReportName, byte[] ImageData)
        {
            bool returnVal = false;
            try
            {
                this.mstConn.ConnectionString = connSQL;
                //open connection if not open
                if (this.mstConn.State != ConnectionState.Open)
                {
                    this.mstConn.Open();
                }
                this.mstCmd.Connection = this.mstConn;
                this.mstCmd.CommandType = CommandType.Text;
                this.mstCmd.CommandText = "UPDATE Mst_SalesInvTypes SET ReportSample = @ImageData WHERE upper(reportName)  = @ReportName;";
                // A null byte array is stored as NULL through DBNull.Value, which clears the
                // sample. The update only touches an existing report row and never adds one, so an
                // unknown report name returns false.
                this.mstCmd.Parameters.AddWithValue("@ImageData", (object)ImageData ?? DBNull.Value);
                this.mstCmd.Parameters.AddWithValue("@ReportName", ReportName.ToUpper().Trim());
                if (this.mstCmd.ExecuteNonQuery() > 0)
                {
                    returnVal = true;
                }
            }
            catch (Exception ex)
            {
                this.mstCmd.Parameters.Clear();
                if (this.mstConn.State != ConnectionState.Closed)//close connection
                    this.mstConn.Close();
                LogError(ex, this.GetType().Name, MethodBase.GetCurrentMethod().Name, "System CaMedica");
            }
            finally
            {
                if (this.mstConn.State != ConnectionState.Closed)//close connection
                    this.mstConn.Close();
                this.mstCmd.Parameters.Clear();
            }
            return returnVal;
        }

        public bool addUserAppSetting(string SettingName, string settingValue)
        {
            bool returnVal = false;
            string SQLQ = "";
            try
            {
                this.mstCmd.Parameters.AddWithValue("@SettName", SettingName.ToUpper().Trim());
                // The existence check looks for any setting with this name, whatever its Settype.
                // With none, a new 'U' row is inserted. When one exists, the UPDATE is limited to
                // Settype 'U', so a name held only by another type updates nothing and the method
                // returns false.
                if (getValue("SELECT PKID FROM Mst_AppSett WHERE upper(SettName) = @SettName", "addUserAppSetting").Length == 0)
                {
                    SQLQ = "INSERT into Mst_AppSett (SettName, CurrVal, Settype) VALUES (@SettName,@SettVal,'U');";
                }
                else
                {
                    SQLQ = "UPDATE Mst_AppSett SET CurrVal = @SettVal WHERE upper(SettName) = @SettName AND Settype ='U';";
                }
                this.mstConn.ConnectionString = connSQL;
                //open connection if not open
                if (this.mstConn.State != ConnectionState.Open)
                {
                    this.mstConn.Open();
                }
                this.mstCmd.Connection = this.mstConn;
                this.mstCmd.CommandType = CommandType.Text;
                this.mstCmd.CommandText = SQLQ;
                // getValue cleared @SettName, so it is added again. The value is stored trimmed
                // and uppercased, which getAppUserSettings also returns in upper case.
                this.mstCmd.Parameters.AddWithValue("@SettName", SettingName.ToUpper().Trim());
                this.mstCmd.Parameters.AddWithValue("@SettVal", settingValue.ToUpper().Trim());
                if (this.mstCmd.ExecuteNonQuery() > 0)
                {
                    returnVal = true;
                }
            }
            catch (Exception ex)
            {
                this.mstCmd.Parameters.Clear();
                if (this.mstConn.State != ConnectionState.Closed)//close connection
                    this.mstConn.Close();
                LogError(ex, this.GetType().Name, MethodBase.GetCurrentMethod().Name, "System CaMedica");
            }
            finally
            {
                if (this.mstConn.State != ConnectionState.Closed)//close connection
                    this.mstConn.Close();
                this.mstCmd.Parameters.Clear();
            }
            return returnVal;
        }

        public bool addUserToApp(string UName, string UPwd, string URole)
        {
            bool returnVal = false;
            string SQLQ = "";
            try
            {
                this.mstCmd.Parameters.AddWithValue("@UName", UName.ToUpper().Trim());
                // The name check ignores case and includes disabled users, so a name marked 'D'
                // cannot be added again and the method returns false. On success the user is
                // stored uppercased with status 'A' and an uppercased role.
                if (getValue("SELECT UserName FROM Mst_AppUsers WHERE upper(UserName)  = @UName;", "addUserToApp").Length == 0) { 
                    // The hash is made from the name as received, like the calls in
                    // AuthenticateUser and UpdateAppUserPassword, while the stored name is
                    // uppercased.
                    var hashedTxt = AppSec.HashPassword(UName, UPwd.Trim());
                    SQLQ = "insert into Mst_AppUsers (userName, UserPwd, UserRole, UserStatus) Values (@UName,@UPwd, @URole, 'A');";
                    this.mstConn.ConnectionString = connSQL;
                    //open connection if not open
                    if (this.mstConn.State != ConnectionState.Open)
                    {
                        this.mstConn.Open();
                    }
                    this.mstCmd.Connection = this.mstConn;
                    this.mstCmd.CommandType = CommandType.Text;
                    this.mstCmd.CommandText = SQLQ;
                    // Added again because getValue cleared @UName after the existence check.
                    this.mstCmd.Parameters.AddWithValue("@UName", UName.ToUpper().Trim());
                    this.mstCmd.Parameters.AddWithValue("@UPwd", hashedTxt);
                    this.mstCmd.Parameters.AddWithValue("@URole", URole.ToUpper().Trim());
                    if (this.mstCmd.ExecuteNonQuery() > 0)
                    {
                        returnVal = true;
                    }
                }
            }
            catch (Exception ex)
            {
                this.mstCmd.Parameters.Clear();
                if (this.mstConn.State != ConnectionState.Closed)//close connection
                    this.mstConn.Close();
                LogError(ex, this.GetType().Name, MethodBase.GetCurrentMethod().Name, "System CaMedica");
            }
            finally
            {
                if (this.mstConn.State != ConnectionState.Closed)//close connection
                    this.mstConn.Close();
                this.mstCmd.Parameters.Clear();
            }
            return returnVal;
        }

        public bool DisabelAppUser(string UName)
        {
            bool returnVal = false;
            try
            {
                this.mstConn.ConnectionString = connSQL;
                //open connection if not open
                if (this.mstConn.State != ConnectionState.Open)
                {
                    this.mstConn.Open();
                }
                this.mstCmd.Connection = this.mstConn;
                this.mstCmd.CommandType = CommandType.Text;
                // The user is marked rather than deleted: AuthenticateUser then matches no row for
                // this user, getAppUsers hides it, and the row keeps the name reserved.
                this.mstCmd.CommandText = "UPDATE Mst_AppUsers SET UserStatus = 'D' WHERE upper(UserName)  = @UName;";
                this.mstCmd.Parameters.AddWithValue("@UName", UName.ToUpper().Trim());
                if (this.mstCmd.ExecuteNonQuery() > 0)
                {
                    returnVal = true;
                }
            }
            catch (Exception ex)
            {
                this.mstCmd.Parameters.Clear();
                if (this.mstConn.State != ConnectionState.Closed)//close connection
                    this.mstConn.Close();
                LogError(ex, this.GetType().Name, MethodBase.GetCurrentMethod().Name, "System CaMedica");
            }
            finally
            {
                if (this.mstConn.State != ConnectionState.Closed)//close connection
                    this.mstConn.Close();
                this.mstCmd.Parameters.Clear();
            }
            return returnVal;
        }

        public bool UpdateAppUserPassword(string UName, string Pwd)
        {
            bool returnVal = false;
            try
            {
                // Only the hash is stored, so an older encrypted password is replaced at once. The
                // row count is not checked, so this returns true even when no user matched.
                var hashedTxt = AppSec.HashPassword(UName, Pwd.Trim());
                this.mstConn.ConnectionString = connSQL;
                //open connection if not open
                if (this.mstConn.State != ConnectionState.Open)
                {
                    this.mstConn.Open();
                }
                this.mstCmd.Connection = this.mstConn;
                this.mstCmd.CommandType = CommandType.Text;
                this.mstCmd.CommandText = "UPDATE Mst_AppUsers SET UserPwd = @UPwd WHERE upper(UserName)  = @UName;";
                this.mstCmd.Parameters.AddWithValue("@UPwd", hashedTxt);
                this.mstCmd.Parameters.AddWithValue("@UName", UName.Trim().ToUpper());
                this.mstCmd.ExecuteNonQuery();
                returnVal = true;
            }
            catch (Exception ex)
            {
                this.mstCmd.Parameters.Clear();
                if (this.mstConn.State != ConnectionState.Closed)//close connection
                    this.mstConn.Close();
                LogError(ex, this.GetType().Name, MethodBase.GetCurrentMethod().Name, "System CaMedica");
            }
            finally
            {
                if (this.mstConn.State != ConnectionState.Closed)//close connection
                    this.mstConn.Close();
                this.mstCmd.Parameters.Clear();
            }
            return returnVal;
        }

        public bool UpdateAppUserRole(string UName, string uRole)
        {
            bool returnVal = false;
            try
            {
                this.mstConn.ConnectionString = connSQL;
                //open connection if not open
                if (this.mstConn.State != ConnectionState.Open)
                {
                    this.mstConn.Open();
                }
                this.mstCmd.Connection = this.mstConn;
                this.mstCmd.CommandType = CommandType.Text;
                // The role is stored uppercased. As with the password update, true means no
                // exception was raised, not that a user was found.
                this.mstCmd.CommandText = "UPDATE Mst_AppUsers SET UserRole = @URole WHERE upper(UserName)  = @UName;";
                this.mstCmd.Parameters.AddWithValue("@URole", uRole.Trim().ToUpper());
                this.mstCmd.Parameters.AddWithValue("@UName", UName.Trim().ToUpper());
                this.mstCmd.ExecuteNonQuery();
                returnVal = true;
            }
            catch (Exception ex)
            {
                this.mstCmd.Parameters.Clear();
                if (this.mstConn.State != ConnectionState.Closed)//close connection
                    this.mstConn.Close();
                LogError(ex, this.GetType().Name, MethodBase.GetCurrentMethod().Name, "System CaMedica");
            }
            finally
            {
                if (this.mstConn.State != ConnectionState.Closed)//close connection
                    this.mstConn.Close();
                this.mstCmd.Parameters.Clear();
            }
            return returnVal;
        }

        public bool UpdateCustRewardPoints(int CustID, int NumPoints, string InvNo, decimal InvAmt, string LoggedUser, string TransDescription)
        {
            bool returnVal = false;
            try
            {
                this.mstConn.ConnectionString = connSQL;
                //open connection if not open
                if (this.mstConn.State != ConnectionState.Open)
                {
                    this.mstConn.Open();
                }
                this.mstCmd.Connection = this.mstConn;
                this.mstCmd.CommandType = CommandType.Text;
                // Balance, ledger and history move together: the UPDATE adds NumPoints, the ledger
                // row records the invoice number, amount and the same points, and a conflict on
                // either INSERT rolls back the balance change as well. Returns true whenever no
                // exception was raised, whatever the row counts.
                this.mstCmd.CommandText = "Begin TRANSACTION;" +
                    "\r\n\tUpdate Mst_CustMaster SET RewardPoints = RewardPoints + @NumPoints WHERE PKID = @CustID;"+
                    "\r\n\tINSERT OR ROLLBACK INTO CustRewardPoints (CustID, BillNo, TotAmt, PointsEarned) Values (@CustID, @InvoiceNo, @TotalAmt, @NumPoints);" +
                    "\r\n\tINSERT OR ROLLBACK INTO TransHist (TransType, TransDesc, LoggedUser) VALUES ('Reward Points Earned', @TransDescp, @AppUser);" +
                    "\r\nCOMMIT;";
                this.mstCmd.Parameters.AddWithValue("@CustID", CustID);
                this.mstCmd.Parameters.AddWithValue("@NumPoints", NumPoints);
                this.mstCmd.Parameters.AddWithValue("@InvoiceNo", InvNo);
                this.mstCmd.Parameters.AddWithValue("@TotalAmt", InvAmt);
                this.mstCmd.Parameters.AddWithValue("@AppUser", LoggedUser);
                this.mstCmd.Parameters.AddWithValue("@TransDescp", TransDescription);
                this.mstCmd.ExecuteNonQuery();
                returnVal = true;
            }
            catch (Exception ex)
            {
                this.mstCmd.Parameters.Clear();
                if (this.mstConn.State != ConnectionState.Closed)//close connection
                    this.mstConn.Close();
                LogError(ex, this.GetType().Name, MethodBase.GetCurrentMethod().Name, "System CaMedica");
            }
            finally
            {
                if (this.mstConn.State != ConnectionState.Closed)//close connection
                    this.mstConn.Close();
                this.mstCmd.Parameters.Clear();
            }
            return returnVal;
        }

        public bool addBusInfo(string BusinessName, string BusinessAddr, string City, string State, string Country, string Email, string Phone1, string Phone2, string FirstName, string LastName, string CustKey1, string CustKey2, int daysRemaining, string HostName)
        {
            bool returnVal = false;
            try
            {
                this.mstCmd.Parameters.AddWithValue("@Phone1", Phone1.Trim());
                // Inserts only when no row has this primary phone yet, and returns false
                // otherwise. Names, address and place are uppercased and the email lowercased in
                // SQL.
                if (getValue("SELECT PKID FROM Mst_BusInfo WHERE BusP1 = @Phone1", "addBusInfo").Length == 0)
                {
                    this.mstConn.ConnectionString = connSQL;
                    //open connection if not open
                    if (this.mstConn.State != ConnectionState.Open)
                    {
                        this.mstConn.Open();
                    }
                    this.mstCmd.Connection = this.mstConn;
                    this.mstCmd.CommandType = CommandType.Text;
                    this.mstCmd.CommandText = "INSERT into Mst_BusInfo (BusName, BusAddr, BusCity, BusState, BusCntry, BusEmail, BusP1, BusP2, ContactFName, ContactLName, CustID, RegistID, BusAcctD, HstConfig) VALUES (upper(@BusName), upper(@BusAddress), upper(@City), upper(@BusState), upper(@Country), lower(@Email), @Phone1, @Phone2, upper(@FirstName), upper(@LastName), @CustID, @RegistID, @BusAcctDays, @MachineName);";
                    this.mstCmd.Parameters.AddWithValue("@BusName", BusinessName.Trim());
                    this.mstCmd.Parameters.AddWithValue("@BusAddress", BusinessAddr.Trim());
                    this.mstCmd.Parameters.AddWithValue("@City", City.Trim());
                    this.mstCmd.Parameters.AddWithValue("@BusState", State.Trim());
                    this.mstCmd.Parameters.AddWithValue("@Country", Country.Trim());
                    this.mstCmd.Parameters.AddWithValue("@Email", Email.Trim());
                    // Added again because getValue cleared @Phone after the check.
                    this.mstCmd.Parameters.AddWithValue("@Phone1", Phone1.Trim());
                    this.mstCmd.Parameters.AddWithValue("@Phone2", Phone2.Trim());
                    this.mstCmd.Parameters.AddWithValue("@FirstName", FirstName.Trim());
                    this.mstCmd.Parameters.AddWithValue("@LastName", LastName.Trim());
                    this.mstCmd.Parameters.AddWithValue("@CustID", CustKey1.Trim());
                    this.mstCmd.Parameters.AddWithValue("@RegistID", CustKey2.Trim());
                    this.mstCmd.Parameters.AddWithValue("@BusAcctDays", daysRemaining);
                    this.mstCmd.Parameters.AddWithValue("@MachineName", HostName.Trim());
                    // The row count is not checked; reaching this line counts as success.
                    this.mstCmd.ExecuteNonQuery();
                    returnVal = true;
                }
            }
            catch (Exception ex)
            {
                this.mstCmd.Parameters.Clear();
                if (this.mstConn.State != ConnectionState.Closed)//close connection
                    this.mstConn.Close();
                LogError(ex, this.GetType().Name, MethodBase.GetCurrentMethod().Name, "System CaMedica");
            }
            finally
            {
                if (this.mstConn.State != ConnectionState.Closed)//close connection
                    this.mstConn.Close();
                this.mstCmd.Parameters.Clear();
            }
            return returnVal;
        }

        public int addCustomer(string Phone, string custName, string custAddr, decimal PastDues)
        {
            int returnVal = 0;
            try
            {
                this.mstCmd.Parameters.AddWithValue("@Phone", Phone.Trim());
                // The phone is matched exactly after trimming; a duplicate returns 0 without
                // changing anything.
                if (getValue("SELECT PKID FROM Mst_CustMaster WHERE Phone = @Phone", "addCustomer").Length == 0)
                {
                    this.mstConn.ConnectionString = connSQL;
                    //open connection if not open
                    if (this.mstConn.State != ConnectionState.Open)
                    {
                        this.mstConn.Open();
                    }
                    this.mstCmd.Connection = this.mstConn;
                    this.mstCmd.CommandType = CommandType.Text;
                    // RewardPoints starts at 0, the balance that UpdateCustRewardPoints and
                    // RedeemPoints then adjust.
                    this.mstCmd.CommandText = "INSERT into Mst_CustMaster (Phone, CustName, CustAddr, PastDues, RewardPoints) VALUES (@Phone, upper(@CustName),@CustAddr, @PastDues, 0);";
                    this.mstCmd.Parameters.AddWithValue("@Phone", Phone.Trim());
                    this.mstCmd.Parameters.AddWithValue("@CustName", custName.Trim());
                    this.mstCmd.Parameters.AddWithValue("@CustAddr", custAddr.Trim());
                    this.mstCmd.Parameters.AddWithValue("@PastDues", PastDues);
                    if (this.mstCmd.ExecuteNonQuery() > 0)
                    {
                        // This is read on the same open connection that did the insert, because
                        // last_insert_rowid() is per connection.
                        this.mstCmd.CommandText = "SELECT last_insert_rowid() as LastPKID";
                        object retVal = this.mstCmd.ExecuteScalar();
                        if (retVal != null)
                        {
                            returnVal = System.Convert.ToInt32(retVal);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                this.mstCmd.Parameters.Clear();
                if (this.mstConn.State != ConnectionState.Closed)//close connection
                    this.mstConn.Close();
                LogError(ex, this.GetType().Name, MethodBase.GetCurrentMethod().Name, "System CaMedica");
            }
            finally
            {
                if (this.mstConn.State != ConnectionState.Closed)//close connection
                    this.mstConn.Close();
                this.mstCmd.Parameters.Clear();
            }
            return returnVal;
        }

        public int addSalesman(string Sname, string Phone, string Semail, string Scompany, decimal PastDues)
        {
            int returnVal = 0;
            try
            {
                this.mstCmd.Parameters.AddWithValue("@Phone", Phone.Trim());
                // The phone is matched exactly; a duplicate returns 0. The name is uppercased and
                // the email lowercased in SQL.
                if (getValue("SELECT PKID FROM Mst_Salesmen WHERE Phone = @Phone", "addSalesman").Length == 0) { 
                    this.mstConn.ConnectionString = connSQL;
                    //open connection if not open
                    if (this.mstConn.State != ConnectionState.Open)
                    {
                        this.mstConn.Open();
                    }
                    this.mstCmd.Connection = this.mstConn;
                    this.mstCmd.CommandType = CommandType.Text;
                    this.mstCmd.CommandText = "INSERT into Mst_Salesmen (Name,Phone, Email, Company, PastDues) VALUES (upper(@SalesName), @Phone, lower(@SalesEmail),@SalesCompany, @PastDues);";
                    this.mstCmd.Parameters.AddWithValue("@SalesName", Sname.Trim());
                    this.mstCmd.Parameters.AddWithValue("@Phone", Phone.Trim());
                    this.mstCmd.Parameters.AddWithValue("@SalesEmail", Semail.Trim());
                    this.mstCmd.Parameters.AddWithValue("@SalesCompany", Scompany.Trim());
                    this.mstCmd.Parameters.AddWithValue("@PastDues", PastDues);
                    if (this.mstCmd.ExecuteNonQuery() > 0)
                    {
                        this.mstCmd.CommandText = "SELECT last_insert_rowid() as LastPKID";
                        object retVal = this.mstCmd.ExecuteScalar();
                        if (retVal != null)
                        {
                            returnVal = System.Convert.ToInt32(retVal);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                this.mstCmd.Parameters.Clear();
                if (this.mstConn.State != ConnectionState.Closed)//close connection
                    this.mstConn.Close();
                // The method name is passed to LogError as a fixed string here rather than read
                // through reflection.
                LogError(ex, this.GetType().Name, "AddSalesman", "System CaMedica");
            }
            finally
            {
                this.mstCmd.Parameters.Clear();
                if (this.mstConn.State != ConnectionState.Closed)//close connection
                    this.mstConn.Close();
            }
            return returnVal;
        }

        public int addEmployee(string Fname, string Lname, string Phone, string email, string Address, string PolVerif, string startDate, string endDate, decimal salary)
        {
            int returnVal = 0;
            try
            {
                this.mstCmd.Parameters.AddWithValue("@Phone", Phone.Trim());
                // The phone is matched exactly; a duplicate returns 0.
                if (getValue("SELECT PKID FROM Mst_Employees WHERE Phone = @Phone", "addEmployee").Length == 0) { 
                    this.mstConn.ConnectionString = connSQL;
                    //open connection if not open
                    if (this.mstConn.State != ConnectionState.Open)
                    {
                        this.mstConn.Open();
                    }
                    this.mstCmd.Connection = this.mstConn;
                    this.mstCmd.CommandType = CommandType.Text;
                    this.mstCmd.CommandText = "INSERT into Mst_Employees (Fname, LName, Phone, Email, Address,PoliceVerify, EmpStart, EmpEnd, Salary) VALUES (upper(@FirstName), upper(@LastName), @Phone, lower(@Email), @EmpAddr,@PolicVerify, @startDate, @endDate, @Salary);";
                    this.mstCmd.Parameters.AddWithValue("@FirstName", Fname.Trim());
                    this.mstCmd.Parameters.AddWithValue("@LastName", Lname.Trim());
                    this.mstCmd.Parameters.AddWithValue("@Phone", Phone.Trim());
                    this.mstCmd.Parameters.AddWithValue("@Email", email.Trim());
                    this.mstCmd.Parameters.AddWithValue("@EmpAddr", Address.Trim());
                    this.mstCmd.Parameters.AddWithValue("@PolicVerify", PolVerif.Trim());
                    // DateTime.Parse reads the start date with the current culture; text it cannot
                    // parse throws, and the call returns 0.
                    this.mstCmd.Parameters.AddWithValue("@startDate", DateTime.Parse(startDate.Trim()));
                    // An empty end date stores NULL, which getEmployeesALL shows as a single
                    // space.
                    if (endDate.Trim().Length == 0)
                    {
                        this.mstCmd.Parameters.AddWithValue("@endDate", DBNull.Value);
                    }
                    else
                    {
                        this.mstCmd.Parameters.AddWithValue("@endDate", DateTime.Parse(endDate.Trim()));
                    }
                    
                    this.mstCmd.Parameters.AddWithValue("@Salary", salary);
                    if (this.mstCmd.ExecuteNonQuery() > 0)
                    {
                        this.mstCmd.CommandText = "SELECT last_insert_rowid() as LastPKID";
                        object retVal = this.mstCmd.ExecuteScalar();
                        if (retVal != null)
                        {
                            returnVal = System.Convert.ToInt32(retVal);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                this.mstCmd.Parameters.Clear();
                if (this.mstConn.State != ConnectionState.Closed)//close connection
                    this.mstConn.Close();
                LogError(ex, this.GetType().Name, "AddEmployee", "System CaMedica");
            }
            finally
            {
                this.mstCmd.Parameters.Clear();
                if (this.mstConn.State != ConnectionState.Closed)//close connection
                    this.mstConn.Close();
            }
            return returnVal;
        }

        public int UpdateEmployee(string empID, string Fname, string Lname, string Phone, string email, string Address, string PolVerif, string startDate, string endDate, decimal salary)
        {
            int returnVal = 0;
            try
            {
                this.mstConn.ConnectionString = connSQL;
                //open connection if not open
                if (this.mstConn.State != ConnectionState.Open)
                {
                    this.mstConn.Open();
                }
                this.mstCmd.Connection = this.mstConn;
                this.mstCmd.CommandType = CommandType.Text;
                // Every column is overwritten, so an empty end date clears EmpEnd to NULL.
                // PoliceVerify is uppercased here, which addEmployee does not do.
                this.mstCmd.CommandText = "update Mst_Employees set Fname = UPPER(@FirstName), Lname = upper(@LastName), Phone = @Phone, Email = lower(@Email), Address = @EmpAddr, PoliceVerify = upper(@PolicVerify), EmpStart = @startDate, EmpEnd = @endDate, Salary = @Salary WHERE PKID = @empID;";
                // empID must parse as an int; otherwise the call returns 0.
                this.mstCmd.Parameters.AddWithValue("@empID", System.Convert.ToInt32(empID.Trim()));
                this.mstCmd.Parameters.AddWithValue("@FirstName", Fname.Trim());
                this.mstCmd.Parameters.AddWithValue("@LastName", Lname.Trim());
                this.mstCmd.Parameters.AddWithValue("@Phone", Phone.Trim());
                this.mstCmd.Parameters.AddWithValue("@Email", email.Trim());
                this.mstCmd.Parameters.AddWithValue("@EmpAddr", Address.Trim());
                this.mstCmd.Parameters.AddWithValue("@PolicVerify", PolVerif.Trim());
                this.mstCmd.Parameters.AddWithValue("@startDate", DateTime.Parse(startDate.Trim()));
                if (endDate.Trim().Length == 0)
                {
                    this.mstCmd.Parameters.AddWithValue("@endDate", DBNull.Value);
                }
                else
                {
                    this.mstCmd.Parameters.AddWithValue("@endDate", DateTime.Parse(endDate.Trim()));
                }
                this.mstCmd.Parameters.AddWithValue("@Salary", salary);
                int retVal = this.mstCmd.ExecuteNonQuery();
                if (retVal > 0)
                {
                    // Returns the count of changed rows, which is 1 for a found ID, rather than a
                    // flag; 0 means not found or failed.
                    returnVal = retVal;
                }
            }
            catch (Exception ex)
            {
                this.mstCmd.Parameters.Clear();
                if (this.mstConn.State != ConnectionState.Closed)//close connection
                    this.mstConn.Close();
                LogError(ex, this.GetType().Name, MethodBase.GetCurrentMethod().Name, "System CaMedica");
            }
            finally
            {
                this.mstCmd.Parameters.Clear();
                if (this.mstConn.State != ConnectionState.Closed)//close connection
                    this.mstConn.Close();
            }
            return returnVal;
        }

        public int addDistributor(string DName, string Phone, string DEmail, string DCompany, string WhatsAppNo)
        {
            int returnVal = 0;
            try
            {
                this.mstCmd.Parameters.AddWithValue("@dPhone", Phone.Trim());
                // The phone is matched exactly; a duplicate returns 0.
                if (getValue("SELECT PKID FROM mst_distributers WHERE dPhone = @dPhone", "addDistributor").Length == 0) { 
                    this.mstConn.ConnectionString = connSQL;
                    //open connection if not open
                    if (this.mstConn.State != ConnectionState.Open)
                    {
                        this.mstConn.Open();
                    }
                    this.mstCmd.Connection = this.mstConn;
                    this.mstCmd.CommandType = CommandType.Text;
                    this.mstCmd.CommandText = "INSERT into mst_distributers (dName,dPhone, dEmail, dCompany, WhatsApp) VALUES (upper(@dName), @dPhone, lower(@dEmail),@dCompany, @whApp);";
                    this.mstCmd.Parameters.AddWithValue("@dName", DName.Trim());
                    this.mstCmd.Parameters.AddWithValue("@dPhone", Phone.Trim());
                    this.mstCmd.Parameters.AddWithValue("@dEmail", DEmail.Trim());
                    this.mstCmd.Parameters.AddWithValue("@dCompany", DCompany.Trim());
                    this.mstCmd.Parameters.AddWithValue("@whApp", WhatsAppNo.Trim());
                    if (this.mstCmd.ExecuteNonQuery() > 0)
                    {
                        this.mstCmd.CommandText = "SELECT last_insert_rowid() as LastPKID";
                        object retVal = this.mstCmd.ExecuteScalar();
                        if (retVal != null)
                        {
                            returnVal = System.Convert.ToInt32(retVal);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                this.mstCmd.Parameters.Clear();
                if (this.mstConn.State != ConnectionState.Closed)//close connection
                    this.mstConn.Close();
                LogError(ex, this.GetType().Name, "AddDistributor", "System CaMedica");
            }
            finally
            {
                this.mstCmd.Parameters.Clear();
                if (this.mstConn.State != ConnectionState.Closed)//close connection
                    this.mstConn.Close();
            }
            return returnVal;
        }

        public int addCharity(string chName, string Phone, string chEmail, string RegistNo, string chAddress, string ContactPerson)
        {
            int returnVal = 0;
            try
            {
                this.mstCmd.Parameters.AddWithValue("@Name", chName.Trim().ToUpper());
                // Charities are checked for duplicates by name, ignoring case, rather than by
                // phone as the other add methods do.
                if (getValue("SELECT PKID FROM Mst_Charity WHERE upper(Name) = @Name", "addCharity").Length == 0)
                {
                    this.mstConn.ConnectionString = connSQL;
                    //open connection if not open
                    if (this.mstConn.State != ConnectionState.Open)
                    {
                        this.mstConn.Open();
                    }
                    this.mstCmd.Connection = this.mstConn;
                    this.mstCmd.CommandType = CommandType.Text;
                    this.mstCmd.CommandText = "INSERT into Mst_Charity (Name,Phone, Email,RegistNo,Address, ContactPerson) VALUES (upper(@Name), @Phone, lower(@Email), upper(@RegistNo), @Address, upper(@ContactP));";
                    // Added again after getValue cleared it. The name is trimmed here and
                    // uppercased by the SQL.
                    this.mstCmd.Parameters.AddWithValue("@Name", chName.Trim());
                    this.mstCmd.Parameters.AddWithValue("@Phone", Phone.Trim());
                    this.mstCmd.Parameters.AddWithValue("@Email", chEmail.Trim());
                    this.mstCmd.Parameters.AddWithValue("@RegistNo", RegistNo.Trim());
                    this.mstCmd.Parameters.AddWithValue("@Address", chAddress.Trim());
                    this.mstCmd.Parameters.AddWithValue("@ContactP", ContactPerson.Trim());
                    if (this.mstCmd.ExecuteNonQuery() > 0)
                    {
                        this.mstCmd.CommandText = "SELECT last_insert_rowid() as LastPKID";
                        object retVal = this.mstCmd.ExecuteScalar();
                        if (retVal != null)
                        {
                            returnVal = System.Convert.ToInt32(retVal);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                this.mstCmd.Parameters.Clear();
                if (this.mstConn.State != ConnectionState.Closed)//close connection
                    this.mstConn.Close();
                LogError(ex, this.GetType().Name, "AddCharity", "System CaMedica");
            }
            finally
            {
                this.mstCmd.Parameters.Clear();
                if (this.mstConn.State != ConnectionState.Closed)//close connection
                    this.mstConn.Close();
            }
            return returnVal;
        }

        public bool updateCharity(string chID, string chName, string Phone, string chEmail, string RegistNo, string chAddress, string ContactPerson)
        { 
            bool returnVal = false;
            try
            {
                this.mstConn.ConnectionString = connSQL;
                //open connection if not open
                if (this.mstConn.State != ConnectionState.Open)
                {
                    this.mstConn.Open();
                }
                this.mstCmd.Connection = this.mstConn;
                this.mstCmd.CommandType = CommandType.Text;
                // Keyed by the integer ID, and every column is overwritten. Name, registration
                // number and contact person are uppercased and the email lowercased in SQL.
                this.mstCmd.CommandText = "update Mst_Charity SET Name = upper(@Name), Phone = @Phone, Email = lower(@Email), RegistNo = upper(@RegistNo), Address = @Address, ContactPerson = upper(@ContactP) WHERE PKID = @dID;";
                this.mstCmd.Parameters.AddWithValue("@dID", System.Convert.ToInt32(chID.Trim()));
                this.mstCmd.Parameters.AddWithValue("@Name", chName.Trim());
                this.mstCmd.Parameters.AddWithValue("@Phone", Phone.Trim());
                this.mstCmd.Parameters.AddWithValue("@Email", chEmail.Trim());
                this.mstCmd.Parameters.AddWithValue("@RegistNo", RegistNo.Trim());
                this.mstCmd.Parameters.AddWithValue("@Address", chAddress.Trim());
                this.mstCmd.Parameters.AddWithValue("@ContactP", ContactPerson.Trim());
                if (this.mstCmd.ExecuteNonQuery() > 0)
                {
                    returnVal = true;
                }
            }
            catch (Exception ex)
            {
                this.mstCmd.Parameters.Clear();
                if (this.mstConn.State != ConnectionState.Closed)//close connection
                    this.mstConn.Close();
                LogError(ex, this.GetType().Name, "UpdateCharity", "System CaMedica");
            }
            finally
            {
                this.mstCmd.Parameters.Clear();
                if (this.mstConn.State != ConnectionState.Closed)//close connection
                    this.mstConn.Close();
            }
            return returnVal;
        }

        public bool addPayment(string PersonID, string PersonType, decimal TotalAmt, string Reason, string LogonUser, string TransType, string TransDesc, string PaidORTobePay)
        {
            bool returnVal = false;
            try
            {

                this.mstConn.ConnectionString = connSQL;
                //open connection if not open
                if (this.mstConn.State != ConnectionState.Open)
                {
                    this.mstConn.Open();
                }
                this.mstCmd.Connection = this.mstConn;
                this.mstCmd.CommandType = CommandType.Text;
                // The payment row and its history row commit together. PersonType and the paid or
                // to-be-paid flag are uppercased, which lets getPaymentsGiven ('PAID') and
                // getPaymentsTOBEPAID ('TOBEPAID') and their CASE on person type find the row.
                this.mstCmd.CommandText = "Begin TRANSACTION;" +
                    "\r\n\tINSERT OR ROLLBACK INTO Mst_Payments(PersonID,PersonType,Amount, Reason, TransType) values (@PersonID, upper(@PersonType), @Amt, @Reason, upper(@PayORToPay));" +
                    "\r\n\tINSERT OR ROLLBACK INTO TransHist (TransType, TransDesc, LoggedUser) VALUES (@TransType, @TransDesc, upper(@LoginUser));" +
                    "\r\nCOMMIT;";
                // PersonID must parse as an int; otherwise nothing is written and the call returns
                // false.
                this.mstCmd.Parameters.AddWithValue("@PersonID", System.Convert.ToInt32(PersonID.Trim()));
                this.mstCmd.Parameters.AddWithValue("@PersonType", PersonType.Trim());
                this.mstCmd.Parameters.AddWithValue("@Amt", TotalAmt);
                this.mstCmd.Parameters.AddWithValue("@Reason", Reason.Trim());
                this.mstCmd.Parameters.AddWithValue("@TransType", TransType.Trim());
                this.mstCmd.Parameters.AddWithValue("@TransDesc", TransDesc.Trim());
                this.mstCmd.Parameters.AddWithValue("@LoginUser", LogonUser.Trim());
                this.mstCmd.Parameters.AddWithValue("@PayORToPay", PaidORTobePay.Trim());
                if (this.mstCmd.ExecuteNonQuery() > 0)
                {
                    returnVal = true;
                }
            }
            catch (Exception ex)
            {
                this.mstCmd.Parameters.Clear();
                if (this.mstConn.State != ConnectionState.Closed)//close connection
                    this.mstConn.Close();
                LogError(ex, this.GetType().Name, "AddPayment", "System CaMedica");
            }
            finally
            {
                this.mstCmd.Parameters.Clear();
                if (this.mstConn.State != ConnectionState.Closed)//close connection
                    this.mstConn.Close();
            }
            return returnVal;
        }

        public bool CreateInvoice(string BillNo, string CustID, string DocID, string TotalItems, decimal TaxAmt, decimal TotalAmt, string SaleType, string PayType, string SalesGuy, string TransType, string TransDesc, DataTable invDetails)
        {
            // Saves a sale header and its lines in one transaction that is opened by the first
            // command, kept open across one command per line, and closed by an explicit COMMIT or
            // ROLLBACK.
            bool returnVal = false;
            try
            {
                this.mstConn.ConnectionString = connSQL;
                //open connection if not open
                if (this.mstConn.State != ConnectionState.Open)
                {
                    this.mstConn.Open();
                }
                this.mstCmd.Connection = this.mstConn;
                this.mstCmd.CommandType = CommandType.Text;
                // BEGIN opens the transaction without a matching COMMIT in this batch. The header
                // row with TransType 'S', its history row and the one-step rise of INVSERIES stay
                // pending while the line commands run on the same open connection. For example,
                // currVal moves from 41 to 42, and the next getNewInvoiceNo then yields 43.
                this.mstCmd.CommandText = "Begin TRANSACTION;"+
                    "\r\n\tINSERT OR ROLLBACK INTO Sales (BillNo,CustID,DoctorID,TotalItems,TotalTax,TotalAmt,SaleType,PayType,SalesPerson,TransType) values (@BillNo, @CustID, @DocID, @TotItems, @TaxAmt, @TotalAmt,@SaleT,@PayT,@SalesGuy,'S');" +
                    "\r\n\tINSERT OR ROLLBACK INTO TransHist (TransType, TransDesc, LoggedUser) VALUES (@TransType, @TransDesc, @LoginUser);" +
                    "\r\n\tUpdate OR ROLLBACK Mst_AppSett SET currVal = currVal + 1 where upper(settname)='INVSERIES';";
                this.mstCmd.Parameters.AddWithValue("@BillNo", BillNo.Trim());
                this.mstCmd.Parameters.AddWithValue("@CustID", System.Convert.ToInt32(CustID.Trim()));
                this.mstCmd.Parameters.AddWithValue("@DocID", System.Convert.ToInt32(DocID.Trim()));
                this.mstCmd.Parameters.AddWithValue("@TotItems", System.Convert.ToInt32(TotalItems));
                this.mstCmd.Parameters.AddWithValue("@TaxAmt", TaxAmt);
                this.mstCmd.Parameters.AddWithValue("@TotalAmt", TotalAmt);
                this.mstCmd.Parameters.AddWithValue("@SaleT", SaleType.Trim().ToUpper());
                this.mstCmd.Parameters.AddWithValue("@PayT", PayType.Trim().ToUpper());
                this.mstCmd.Parameters.AddWithValue("@SalesGuy", SalesGuy.Trim());
                this.mstCmd.Parameters.AddWithValue("@TransType", TransType.Trim());
                this.mstCmd.Parameters.AddWithValue("@TransDesc", TransDesc.Trim());
                this.mstCmd.Parameters.AddWithValue("@LoginUser", SalesGuy.Trim());
                this.mstCmd.ExecuteNonQuery();
                // Cleared because every line binds its own parameter set, several with the same
                // names as the header's, such as @BillNo, @TaxAmt and @TransType.
                this.mstCmd.Parameters.Clear();

                if (invDetails.Rows.Count > 0)
                {
                    foreach (DataRow dr in invDetails.Rows)
                    {
                        // The row state is tested first because reading dr[0] of a Deleted row
                        // throws, and && stops before that read. Rows with an empty product are
                        // skipped.
                        if (dr.RowState != DataRowState.Deleted && dr[0].ToString().Trim().Length > 0)
                        {
                            // Columns are read by position: 0 product, 1 batch, 2 expiry as
                            // dd-MM-yyyy, 3 bill, 4 quantity, 5 rate, 6 discount, 7 net rate, 8
                            // amount, 10 StateGST, 11 CenterGST, 12 batch PKID, 14 tax, 15 total
                            // tax. This is the order getDraftDetails returns.
                            string detailTransDesc = "Invoice "+ BillNo.Trim()+" added with details: \nProduct: "+dr[0].ToString().Trim()+", Batch: " + dr[1].ToString().Trim() + ", Expiry date: " + dr[2].ToString().Trim() + ", Quantity: " + dr[4].ToString().Trim() + ", Amount: " + dr[8].ToString().Trim();
                            int qty = Convert.ToInt32(dr[4].ToString().Trim());
                            decimal taxAmt = Convert.ToDecimal(dr[14].ToString().Trim());
                            decimal totalTax = Convert.ToDecimal(dr[15].ToString().Trim());

                            this.mstCmd.CommandType = CommandType.Text;
                            // Each line lowers stock on the exact batch named by the PKID in
                            // column 12: a batch holding 20 and a line of 3 leaves 17. Any failure
                            // in a line, such as a parse error below, leaves the transaction open
                            // for the catch block to roll back.
                            this.mstCmd.CommandText = "INSERT OR ROLLBACK INTO SalesDetail (BillNo, Product,Batch,Expiry,Bill,Qty,Rate,Disc,NetRate,Amount, StateGST, CenterGST,TransType, TaxAmt,TotalTax) values (@BillNo,@Product,@Batch,@ExpiryDt, @Bill, @Qty, @Rate,@Disc,@NetRate,@Amount, @StateGST, @CenterGST,'S',@TaxAmt,@TotalTax);" +
                                "\r\n\tUpdate OR ROLLBACK Mst_BatchMaster set qty = qty - @Qty WHERE PKID = @BatchPKID;" +
                                "\r\n\tINSERT OR ROLLBACK INTO TransHist (TransType, TransDesc, LoggedUser) VALUES (@TransType, @TransDesc, @LoginUser);";
                            this.mstCmd.Parameters.AddWithValue("@BillNo", BillNo.Trim());
                            this.mstCmd.Parameters.AddWithValue("@Product", dr[0].ToString().Trim());
                            this.mstCmd.Parameters.AddWithValue("@Batch", dr[1].ToString().Trim());
                            // ParseExact accepts only dd-MM-yyyy in the invariant culture, so a
                            // day or month written without its leading zero throws and the whole
                            // invoice is rolled back.
                            this.mstCmd.Parameters.AddWithValue("@ExpiryDt", DateTime.ParseExact(dr[2].ToString().Trim(), "dd-MM-yyyy", CultureInfo.InvariantCulture));
                            this.mstCmd.Parameters.AddWithValue("@Bill", System.Convert.ToInt32(dr[3].ToString().Trim()));
                            this.mstCmd.Parameters.AddWithValue("@Qty", qty);
                            this.mstCmd.Parameters.AddWithValue("@Rate", Convert.ToDecimal(dr[5].ToString().Trim()));
                            this.mstCmd.Parameters.AddWithValue("@Disc", Convert.ToDecimal(dr[6].ToString().Trim()));
                            this.mstCmd.Parameters.AddWithValue("@NetRate", Convert.ToDecimal(dr[7].ToString().Trim()));
                            this.mstCmd.Parameters.AddWithValue("@Amount", Convert.ToDecimal(dr[8].ToString().Trim()));
                            this.mstCmd.Parameters.AddWithValue("@StateGST", Convert.ToDecimal(dr[10].ToString().Trim()));
                            this.mstCmd.Parameters.AddWithValue("@CenterGST", Convert.ToDecimal(dr[11].ToString().Trim()));
                            this.mstCmd.Parameters.AddWithValue("@TransType", "Invoice Detail");
                            this.mstCmd.Parameters.AddWithValue("@TransDesc", detailTransDesc.Trim());
                            this.mstCmd.Parameters.AddWithValue("@LoginUser", SalesGuy.Trim());
                            this.mstCmd.Parameters.AddWithValue("@BatchPKID", System.Convert.ToInt32(dr[12].ToString().Trim()));
                            this.mstCmd.Parameters.AddWithValue("@TaxAmt", taxAmt);
                            this.mstCmd.Parameters.AddWithValue("@TotalTax", totalTax);
                            this.mstCmd.ExecuteNonQuery();
                            // Cleared so the next line starts with an empty parameter set.
                            this.mstCmd.Parameters.Clear();
                        }
                    }
                }
                //the header and its lines are saved together, or none of them
                this.mstCmd.CommandText = "COMMIT;";
                this.mstCmd.ExecuteNonQuery();
                // Only reached after COMMIT succeeds, so true means the header and every kept line
                // were saved.
                returnVal = true;
            }
            catch (Exception ex)
            {
                // The flag is reset in case the exception came after it was set.
                returnVal = false; //just in case
                this.mstCmd.Parameters.Clear();
                // sqlite3_get_autocommit returns 0 while a transaction is open on the handle. An
                // OR ROLLBACK conflict has already rolled back and switched autocommit back on,
                // and ROLLBACK with no open transaction is itself an error, so it is sent only
                // when something is still pending. It runs before the close and before LogError
                // reuses the command.
                if (this.mstConn.State == ConnectionState.Open && SQLitePCL.raw.sqlite3_get_autocommit(this.mstConn.Handle) == 0)//roll back the header and the lines saved so far
                {
                    this.mstCmd.CommandText = "ROLLBACK;";
                    this.mstCmd.ExecuteNonQuery();
                }
                if (this.mstConn.State != ConnectionState.Closed)//close connection
                    this.mstConn.Close();
                LogError(ex, this.GetType().Name, MethodBase.GetCurrentMethod().Name, "System CaMedica");
            }
            finally
            {
                this.mstCmd.Parameters.Clear();
                if (this.mstConn.State != ConnectionState.Closed)//close connection
                    this.mstConn.Close();
            }
            return returnVal;
        }

        public bool CreateDraft(string BillNo, string PhoneNo, string CustID, string DocID, int TotalItems, string BillStatus, string SalesGuy, string TransType, string TransDesc, DataTable draftDetails)
        {
            // Saves a draft header and its lines the same way CreateInvoice saves a sale, but
            // writes DraftsHeader and DraftsDetail and leaves batch stock untouched.
            bool returnVal = false;
            try
            {
                this.mstConn.ConnectionString = connSQL;
                //open connection if not open
                if (this.mstConn.State != ConnectionState.Open)
                {
                    this.mstConn.Open();
                }
                this.mstCmd.Connection = this.mstConn;
                this.mstCmd.CommandType = CommandType.Text;
                // This opens the transaction as CreateInvoice does, and it also advances
                // INVSERIES, so a draft consumes an invoice number. UpdateDraftStatus later marks
                // the draft 'INVOICE'.
                this.mstCmd.CommandText = "Begin TRANSACTION;"+
                    "\r\nINSERT OR ROLLBACK INTO DraftsHeader(InvoiceNo, CustPhone, CustID, DoctorID, TotalItems, Status) values (@BillNo, @Phone, @CustID, @DocID, @TotItems, @BillStatus);" +
                    "\r\nINSERT OR ROLLBACK INTO TransHist (TransType, TransDesc, LoggedUser) VALUES (@TransType, @TransDesc, @LoginUser);\t" +
                    "\r\nUpdate OR ROLLBACK Mst_AppSett SET currVal = currVal + 1 where upper(settname)='INVSERIES';";
                this.mstCmd.Parameters.AddWithValue("@BillNo", BillNo.Trim());
                this.mstCmd.Parameters.AddWithValue("@Phone", PhoneNo.Trim());
                this.mstCmd.Parameters.AddWithValue("@CustID", System.Convert.ToInt32(CustID.Trim()));
                this.mstCmd.Parameters.AddWithValue("@DocID", System.Convert.ToInt32(DocID.Trim()));
                this.mstCmd.Parameters.AddWithValue("@TotItems", TotalItems);
                // The status is stored uppercased; getDraftsList lists only 'DRAFT'.
                this.mstCmd.Parameters.AddWithValue("@BillStatus", BillStatus.Trim().ToUpper());
                this.mstCmd.Parameters.AddWithValue("@TransType", TransType.Trim());
                this.mstCmd.Parameters.AddWithValue("@TransDesc", TransDesc.Trim());
                this.mstCmd.Parameters.AddWithValue("@LoginUser", SalesGuy.Trim());
                this.mstCmd.ExecuteNonQuery();
                this.mstCmd.Parameters.Clear();
                if (draftDetails.Rows.Count > 0)
                {
                    foreach (DataRow dr in draftDetails.Rows)
                    {
                        // The row state is checked first because a Deleted row cannot be read.
                        // Rows without a product are skipped, as in CreateInvoice.
                        if (dr.RowState != DataRowState.Deleted && dr[0].ToString().Trim().Length > 0)
                        {
                            string detailTransDesc = "Draft " + BillNo.Trim() + " added with details: \nProduct: " + dr[0].ToString().Trim() + ", Batch: " + dr[1].ToString().Trim() + ", Expiry date: " + dr[2].ToString().Trim() + ", Quantity: " + dr[4].ToString().Trim() + ", Amount: " + dr[8].ToString().Trim();
                            this.mstCmd.CommandType = CommandType.Text;
                            // Line rows and their history rows only; no stock change is made for a
                            // draft.
                            this.mstCmd.CommandText = "INSERT OR ROLLBACK INTO DraftsDetail (BillNo, Product,BatchNo,ExpiryD,Bill,Qty,Rate,Disc,NetRate,Amt, Status, StateGST, CenterGST,BatchID, H1drug, TaxAmt, TotalTax) values (@BillNo,@Product,@Batch,@ExpiryDt, @Bill, @Qty, @Rate,@Disc,@NetRate,@Amount, @Status, @StateGST, @CenterGST, @BatchPKID, @H1Drug, @TaxAmt, @TotalTax);\t" +
                                "\r\n\tINSERT OR ROLLBACK INTO TransHist (TransType, TransDesc, LoggedUser) VALUES (@TransType, @TransDesc, @LoginUser);";
                            this.mstCmd.Parameters.AddWithValue("@BillNo", BillNo.Trim());
                            this.mstCmd.Parameters.AddWithValue("@Product", dr[0].ToString().Trim());
                            this.mstCmd.Parameters.AddWithValue("@Batch", dr[1].ToString().Trim());
                            // The same strict dd-MM-yyyy invariant parse as CreateInvoice; one bad
                            // row rolls back the whole draft.
                            this.mstCmd.Parameters.AddWithValue("@ExpiryDt", DateTime.ParseExact(dr[2].ToString().Trim(), "dd-MM-yyyy", CultureInfo.InvariantCulture));
                            this.mstCmd.Parameters.AddWithValue("@Bill", System.Convert.ToInt32(dr[3].ToString().Trim()));
                            this.mstCmd.Parameters.AddWithValue("@Qty", System.Convert.ToInt32(dr[4].ToString().Trim()));
                            this.mstCmd.Parameters.AddWithValue("@Rate", Convert.ToDecimal(dr[5].ToString().Trim()));
                            this.mstCmd.Parameters.AddWithValue("@Disc", Convert.ToDecimal(dr[6].ToString().Trim()));
                            this.mstCmd.Parameters.AddWithValue("@NetRate", Convert.ToDecimal(dr[7].ToString().Trim()));
                            this.mstCmd.Parameters.AddWithValue("@Amount", Convert.ToDecimal(dr[8].ToString().Trim()));
                            // Column 9 holds the line status and column 13 the flag stored in
                            // H1Drug; both come back from getDraftDetails in those positions.
                            this.mstCmd.Parameters.AddWithValue("@Status", dr[9].ToString().Trim().ToUpper());
                            this.mstCmd.Parameters.AddWithValue("@StateGST", Convert.ToDecimal(dr[10].ToString().Trim()));
                            this.mstCmd.Parameters.AddWithValue("@CenterGST", Convert.ToDecimal(dr[11].ToString().Trim()));
                            this.mstCmd.Parameters.AddWithValue("@TransType", "Draft Detail");
                            this.mstCmd.Parameters.AddWithValue("@TransDesc", detailTransDesc.Trim());
                            this.mstCmd.Parameters.AddWithValue("@LoginUser", SalesGuy.Trim());
                            this.mstCmd.Parameters.AddWithValue("@BatchPKID", System.Convert.ToInt32(dr[12].ToString().Trim()));
                            this.mstCmd.Parameters.AddWithValue("@H1Drug", dr[13].ToString().Trim());
                            this.mstCmd.Parameters.AddWithValue("@TaxAmt", Convert.ToDecimal(dr[14].ToString().Trim()));
                            this.mstCmd.Parameters.AddWithValue("@TotalTax", Convert.ToDecimal(dr[15].ToString().Trim()));
                            this.mstCmd.ExecuteNonQuery();
                            this.mstCmd.Parameters.Clear();
                        }
                    }
                }
                //the header and its lines are saved together, or none of them
                this.mstCmd.CommandText = "COMMIT;";
                this.mstCmd.ExecuteNonQuery();
                returnVal = true;
            }
            catch (Exception ex)
            {
                returnVal = false; //just in case
                this.mstCmd.Parameters.Clear();
                // The transaction is rolled back only while one is still open, for the same reason
                // as in CreateInvoice.
                if (this.mstConn.State == ConnectionState.Open && SQLitePCL.raw.sqlite3_get_autocommit(this.mstConn.Handle) == 0)//roll back the header and the lines saved so far
                {
                    this.mstCmd.CommandText = "ROLLBACK;";
                    this.mstCmd.ExecuteNonQuery();
                }
                if (this.mstConn.State != ConnectionState.Closed)//close connection
                    this.mstConn.Close();
                LogError(ex, this.GetType().Name, MethodBase.GetCurrentMethod().Name, "System CaMedica");
            }
            finally
            {
                this.mstCmd.Parameters.Clear();
                if (this.mstConn.State != ConnectionState.Closed)//close connection
                    this.mstConn.Close();
            }
            return returnVal;
        }

        public bool CreateInvoiceReturn(string BillNo, string CustID, string TotalItems, decimal TaxAmt, decimal TotalAmt, string SalesGuy, string TransType, string TransDesc, DataTable invDetails)
        {
            // Records a return against a sale as negative money and adds the returned quantities
            // back to stock, all in one transaction that is opened here and committed or rolled
            // back at the end.
            bool returnVal = false;
            try
            {
                this.mstConn.ConnectionString = connSQL;
                //open connection if not open
                if (this.mstConn.State != ConnectionState.Open)
                {
                    this.mstConn.Open();
                }
                this.mstCmd.Connection = this.mstConn;
                this.mstCmd.CommandType = CommandType.Text;
                // The header is written with DoctorID 0, SaleType and PayType 'SR' and TransType
                // 'R', and it also advances INVSERIES. DoctorID 0 is why the doctor reports never
                // include returns.
                this.mstCmd.CommandText = "Begin TRANSACTION;" +
                    "\r\nINSERT OR ROLLBACK INTO Sales (BillNo,CustID,DoctorID,TotalItems,TotalTax,TotalAmt,SaleType,PayType,SalesPerson,TransType) values (@BillNo, @CustID, 0, @TotItems, @TaxAmt, @TotalAmt,'SR','SR',@SalesGuy,'R');" +
                    "\r\nINSERT OR ROLLBACK INTO TransHist (TransType, TransDesc, LoggedUser) VALUES (@TransType, @TransDesc, @SalesGuy);\t" +
                    "\r\nUpdate OR ROLLBACK Mst_AppSett SET currVal = currVal + 1 where upper(settname)='INVSERIES';";
                this.mstCmd.Parameters.AddWithValue("@BillNo", BillNo.Trim());
                this.mstCmd.Parameters.AddWithValue("@CustID", System.Convert.ToInt32(CustID.Trim()));
                this.mstCmd.Parameters.AddWithValue("@TotItems", System.Convert.ToInt32(TotalItems));
                // Header money is stored negative: a total of 250.50 becomes -250.50, so sums over
                // Sales net returns against sales.
                this.mstCmd.Parameters.AddWithValue("@TaxAmt", Decimal.Negate(TaxAmt));
                this.mstCmd.Parameters.AddWithValue("@TotalAmt", Decimal.Negate(TotalAmt));
                this.mstCmd.Parameters.AddWithValue("@SalesGuy", SalesGuy.Trim());
                this.mstCmd.Parameters.AddWithValue("@TransType", TransType.Trim());
                this.mstCmd.Parameters.AddWithValue("@TransDesc", TransDesc.Trim());
                this.mstCmd.ExecuteNonQuery();
                this.mstCmd.Parameters.Clear();

                if (invDetails.Rows.Count > 0)
                {
                    foreach (DataRow dr in invDetails.Rows)
                    {
                        // Rows are read by column name, the names getSRInvoicesItems returns. Only
                        // rows with QtyReturned above 0 are saved, so untouched lines that still
                        // hold 0 are skipped.
                        int returnQty = System.Convert.ToInt32(dr["QtyReturned"].ToString());
                        decimal amount = Convert.ToDecimal(dr["Amount"].ToString().Trim());
                        if (returnQty > 0)
                        {
                            string detailTransDesc = "Invoice Return " + BillNo.Trim() + " added with details: \nProduct: " + dr["Product"].ToString().Trim() + ", Batch: " + dr["Batch"].ToString().Trim() + ", Expiry date: " + dr["Expiry"].ToString().Trim() + ", Quantity: " + returnQty.ToString() + ", Amount: " + amount.ToString().Trim();
                            this.mstCmd.CommandType = CommandType.Text;
                            // Stock goes back by batch number and product name rather than batch
                            // PKID: returning 2 to a batch holding 17 leaves 19. Every product
                            // code whose name equals the line's product is matched.
                            this.mstCmd.CommandText = "INSERT OR ROLLBACK INTO SalesDetail (BillNo, Product,Batch,Expiry,Bill,Qty,Rate,Disc,NetRate,Amount, StateGST, CenterGST,TransType) values (@BillNo, @Product, @Batch, @ExpiryDt, 0, @Qty, @Rate,@Disc,@NetRate,@Amount, @StateGST, @CenterGST,'R');" +
                                "\r\nUpdate OR ROLLBACK Mst_BatchMaster set qty = qty + @Qty WHERE BatchNo = @Batch AND PCode IN (select PCode from Mst_ProdMaster where PName = @Product);" +
                                "\r\nINSERT OR ROLLBACK INTO TransHist (TransType, TransDesc, LoggedUser) VALUES (@TransType, @TransDesc, @LoginUser);";
                            this.mstCmd.Parameters.AddWithValue("@BillNo", BillNo.Trim());
                            this.mstCmd.Parameters.AddWithValue("@Product", dr["Product"].ToString().Trim());
                            this.mstCmd.Parameters.AddWithValue("@Batch", dr["Batch"].ToString().Trim());
                            this.mstCmd.Parameters.AddWithValue("@ExpiryDt", DateTime.ParseExact(dr["Expiry"].ToString().Trim(), "dd-MM-yyyy", CultureInfo.InvariantCulture));
                            this.mstCmd.Parameters.AddWithValue("@Qty", returnQty);
                            this.mstCmd.Parameters.AddWithValue("@Rate", Convert.ToDecimal(dr["Rate"].ToString().Trim()));
                            this.mstCmd.Parameters.AddWithValue("@Disc", Convert.ToDecimal(dr["Disc"].ToString().Trim()));
                            this.mstCmd.Parameters.AddWithValue("@NetRate", Convert.ToDecimal(dr["NetRate"].ToString().Trim()));
                            // Amount is written negated exactly as it stands in the row; it is not
                            // worked out from QtyReturned here.
                            this.mstCmd.Parameters.AddWithValue("@Amount", Decimal.Negate(amount));
                            this.mstCmd.Parameters.AddWithValue("@StateGST", Convert.ToDecimal(dr["StateGST"].ToString().Trim()));
                            this.mstCmd.Parameters.AddWithValue("@CenterGST", Convert.ToDecimal(dr["CenterGST"].ToString().Trim()));
                            this.mstCmd.Parameters.AddWithValue("@TransType", "Invoice Return Detail");
                            this.mstCmd.Parameters.AddWithValue("@TransDesc", detailTransDesc.Trim());
                            this.mstCmd.Parameters.AddWithValue("@LoginUser", SalesGuy.Trim());
                            this.mstCmd.ExecuteNonQuery();
                            this.mstCmd.Parameters.Clear();
                        }
                    }
                }
                //the header and its lines are saved together, or none of them
                this.mstCmd.CommandText = "COMMIT;";
                this.mstCmd.ExecuteNonQuery();
                returnVal = true;
            }
            catch (Exception ex)
            {
                returnVal = false; //just in case
                this.mstCmd.Parameters.Clear();
                // The transaction is rolled back only while one is still open, for the same reason
                // as in CreateInvoice.
                if (this.mstConn.State == ConnectionState.Open && SQLitePCL.raw.sqlite3_get_autocommit(this.mstConn.Handle) == 0)//roll back the header and the lines saved so far
                {
                    this.mstCmd.CommandText = "ROLLBACK;";
                    this.mstCmd.ExecuteNonQuery();
                }
                if (this.mstConn.State != ConnectionState.Closed)//close connection
                    this.mstConn.Close();
                LogError(ex, this.GetType().Name, MethodBase.GetCurrentMethod().Name, "System CaMedica");
            }
            finally
            {
                this.mstCmd.Parameters.Clear();
                if (this.mstConn.State != ConnectionState.Closed)//close connection
                    this.mstConn.Close();
            }
            return returnVal;
        }

        public bool UpdateCustomer(string Phone, string custName, string custAddr, decimal PastDues)
        {
            bool returnVal = false;
            try
            {
                this.mstConn.ConnectionString = connSQL;
                //open connection if not open
                if (this.mstConn.State != ConnectionState.Open)
                {
                    this.mstConn.Open();
                }
                this.mstCmd.Connection = this.mstConn;
                this.mstCmd.CommandType = CommandType.Text;
                // The phone is the key, so this changes name, address and dues but never the
                // phone. No match returns false.
                this.mstCmd.CommandText = "update Mst_CustMaster set CustName = upper(@CustName), CustAddr = @CustAddr, PastDues = @PastDues WHERE Phone = @Phone;";
                this.mstCmd.Parameters.AddWithValue("@Phone", Phone.Trim());
                this.mstCmd.Parameters.AddWithValue("@CustName", custName.Trim());
                this.mstCmd.Parameters.AddWithValue("@CustAddr", custAddr.Trim());
                this.mstCmd.Parameters.AddWithValue("@PastDues", PastDues);
                if(this.mstCmd.ExecuteNonQuery() > 0)
                {
                    returnVal = true;
                }
            }
            catch (Exception ex)
            {
                this.mstCmd.Parameters.Clear();
                if (this.mstConn.State != ConnectionState.Closed)//close connection
                    this.mstConn.Close();
                LogError(ex, this.GetType().Name, MethodBase.GetCurrentMethod().Name, "System CaMedica");
            }
            finally
            {
                this.mstCmd.Parameters.Clear();
                if (this.mstConn.State != ConnectionState.Closed)//close connection
                    this.mstConn.Close();
            }
            return returnVal;
        }

        public bool UpdateSalesman(string SmID, string sName, string Phone, string sEmail, string Company, decimal PastDues)
        { 
            bool returnVal = false;
            try
            {
                this.mstConn.ConnectionString = connSQL;
                //open connection if not open
                if (this.mstConn.State != ConnectionState.Open)
                {
                    this.mstConn.Open();
                }
                this.mstCmd.Connection = this.mstConn;
                this.mstCmd.CommandType = CommandType.Text;
                // Keyed by the integer ID; every column is overwritten, with the name uppercased
                // and the email lowercased in SQL.
                this.mstCmd.CommandText = "update Mst_Salesmen set Name = upper(@SalesName), Phone = @Phone, Email = lower(@SalesEmail), Company = @SalesCompany, PastDues = @PastDues WHERE PKID = @SMID;";
                this.mstCmd.Parameters.AddWithValue("@SMID", System.Convert.ToInt32(SmID.Trim()));
                this.mstCmd.Parameters.AddWithValue("@SalesName", sName.Trim());
                this.mstCmd.Parameters.AddWithValue("@Phone", Phone.Trim());
                this.mstCmd.Parameters.AddWithValue("@SalesEmail", sEmail.Trim());
                this.mstCmd.Parameters.AddWithValue("@SalesCompany", Company.Trim());
                this.mstCmd.Parameters.AddWithValue("@PastDues", PastDues);
                if (this.mstCmd.ExecuteNonQuery() > 0)
                {
                    returnVal = true;
                }
            }
            catch (Exception ex)
            {
                this.mstCmd.Parameters.Clear();
                if (this.mstConn.State != ConnectionState.Closed)//close connection
                    this.mstConn.Close();
                LogError(ex, this.GetType().Name, MethodBase.GetCurrentMethod().Name, "System CaMedica");
            }
            finally
            {
                this.mstCmd.Parameters.Clear();
                if (this.mstConn.State != ConnectionState.Closed)//close connection
                    this.mstConn.Close();
            }
            return returnVal;
        }

        public bool UpdateDistributor(string DistID, string DName, string Phone, string DEmail, string Company, string WhatsAppNo)
        {
            bool returnVal = false;
            try
            {
                this.mstConn.ConnectionString = connSQL;
                //open connection if not open
                if (this.mstConn.State != ConnectionState.Open)
                {
                    this.mstConn.Open();
                }
                this.mstCmd.Connection = this.mstConn;
                this.mstCmd.CommandType = CommandType.Text;
                // Keyed by the integer ID; every column is overwritten, with the name uppercased
                // and the email lowercased in SQL.
                this.mstCmd.CommandText = "update Mst_Distributers SET dName = upper(@dName), dPhone = @dPhone, dEmail = lower(@dEmail), dCompany = @dCompany, WhatsApp = @whApp WHERE PKID = @dID;";
                this.mstCmd.Parameters.AddWithValue("@dID", System.Convert.ToInt32(DistID.Trim()));
                this.mstCmd.Parameters.AddWithValue("@dName", DName.Trim());
                this.mstCmd.Parameters.AddWithValue("@dPhone", Phone.Trim());
                this.mstCmd.Parameters.AddWithValue("@dEmail", DEmail.Trim());
                this.mstCmd.Parameters.AddWithValue("@dCompany", Company.Trim());
                this.mstCmd.Parameters.AddWithValue("@whApp", WhatsAppNo.Trim());
                if (this.mstCmd.ExecuteNonQuery() > 0)
                {
                    returnVal = true;
                }
            }
            catch (Exception ex)
            {
                this.mstCmd.Parameters.Clear();
                if (this.mstConn.State != ConnectionState.Closed)//close connection
                    this.mstConn.Close();
                LogError(ex, this.GetType().Name, MethodBase.GetCurrentMethod().Name, "System CaMedica");
            }
            finally
            {
                this.mstCmd.Parameters.Clear();
                if (this.mstConn.State != ConnectionState.Closed)//close connection
                    this.mstConn.Close();
            }
            return returnVal;
        }

        public bool DeleteCustomer(string CustID, string SalesGuy, string TransType, string TransDesc)
        {
            bool returnVal = false;
            try
            {
                this.mstConn.ConnectionString = connSQL;
                //open connection if not open
                if (this.mstConn.State != ConnectionState.Open)
                {
                    this.mstConn.Open();
                }
                this.mstCmd.Connection = this.mstConn;
                this.mstCmd.CommandType = CommandType.Text;
                // The DELETE is plain, so an ID with no row is not an error and the history row is
                // still committed. Sales and reward rows that point to the customer stay in place,
                // and the sales reports then show '' for the name through their ifNull.
                this.mstCmd.CommandText = "Begin TRANSACTION;"+
                    "\r\nDELETE FROM Mst_CustMaster WHERE PKID = @CustID;" +
                    "\r\nINSERT OR ROLLBACK INTO TransHist (TransType, TransDesc, LoggedUser) VALUES (@TransType, @TransDesc, @SalesGuy);"+
                    "\r\nCOMMIT;";
                // The ID is bound as trimmed text here, while the salesman, distributor, charity
                // and employee deletes convert it to int first.
                this.mstCmd.Parameters.AddWithValue("@CustID", CustID.Trim());
                this.mstCmd.Parameters.AddWithValue("@SalesGuy", SalesGuy.Trim());
                this.mstCmd.Parameters.AddWithValue("@TransType", TransType.Trim());
                this.mstCmd.Parameters.AddWithValue("@TransDesc", TransDesc.Trim());
                if (this.mstCmd.ExecuteNonQuery() > 0)
                {
                    returnVal = true;
                }
            }
            catch (Exception ex)
            {
                this.mstCmd.Parameters.Clear();
                if (this.mstConn.State != ConnectionState.Closed)//close connection
                    this.mstConn.Close();
                LogError(ex, this.GetType().Name, MethodBase.GetCurrentMethod().Name, "System CaMedica");
            }
            finally
            {
                this.mstCmd.Parameters.Clear();
                if (this.mstConn.State != ConnectionState.Closed)//close connection
                    this.mstConn.Close();
            }
            return returnVal;
        }

        public bool DeleteDoctor(string DocID, string SalesGuy, string TransType, string TransDesc)
        {
            bool returnVal = false;
            try
            {
                this.mstConn.ConnectionString = connSQL;
                //open connection if not open
                if (this.mstConn.State != ConnectionState.Open)
                {
                    this.mstConn.Open();
                }
                this.mstCmd.Connection = this.mstConn;
                this.mstCmd.CommandType = CommandType.Text;
                // This follows the same pattern as DeleteCustomer. Sales that name the doctor keep
                // the ID, so the reports show '' for the doctor's name after this.
                this.mstCmd.CommandText = "Begin TRANSACTION;"+
                    "\r\nDELETE FROM Mst_DocMaster WHERE PKID = @DocID;" +
                    "\r\nINSERT OR ROLLBACK INTO TransHist (TransType, TransDesc, LoggedUser) VALUES (@TransType, @TransDesc, @SalesGuy);"+
                    "\r\nCOMMIT;";
                this.mstCmd.Parameters.AddWithValue("@DocID", DocID.Trim());
                this.mstCmd.Parameters.AddWithValue("@SalesGuy", SalesGuy.Trim());
                this.mstCmd.Parameters.AddWithValue("@TransType", TransType.Trim());
                this.mstCmd.Parameters.AddWithValue("@TransDesc", TransDesc.Trim());
                if (this.mstCmd.ExecuteNonQuery() > 0)
                {
                    returnVal = true;
                }
            }
            catch (Exception ex)
            {
                this.mstCmd.Parameters.Clear();
                if (this.mstConn.State != ConnectionState.Closed)//close connection
                    this.mstConn.Close();
                LogError(ex, this.GetType().Name, MethodBase.GetCurrentMethod().Name, "System CaMedica");
            }
            finally
            {
                this.mstCmd.Parameters.Clear();
                if (this.mstConn.State != ConnectionState.Closed)//close connection
                    this.mstConn.Close();
            }
            return returnVal;
        }

        public bool DeleteSalesman(string smID, string SalesGuy, string TransType, string TransDesc)
        { 
            bool returnVal = false;
            try
            {
                this.mstConn.ConnectionString = connSQL;
                //open connection if not open
                if (this.mstConn.State != ConnectionState.Open)
                {
                    this.mstConn.Open();
                }
                this.mstCmd.Connection = this.mstConn;
                this.mstCmd.CommandType = CommandType.Text;
                this.mstCmd.CommandText = "Begin TRANSACTION;"+
                    "\r\nDELETE FROM Mst_Salesmen WHERE PKID = @SMID;" +
                    "\r\nINSERT OR ROLLBACK INTO TransHist (TransType, TransDesc, LoggedUser) VALUES (@TransType, @TransDesc, @SalesGuy);"+
                    "\r\nCOMMIT;";
                // A non-numeric ID throws here, before anything is sent, and the call returns
                // false.
                this.mstCmd.Parameters.AddWithValue("@SMID", System.Convert.ToInt32(smID.Trim()));
                this.mstCmd.Parameters.AddWithValue("@SalesGuy", SalesGuy.Trim());
                this.mstCmd.Parameters.AddWithValue("@TransType", TransType.Trim());
                this.mstCmd.Parameters.AddWithValue("@TransDesc", TransDesc.Trim());
                if (this.mstCmd.ExecuteNonQuery() > 0)
                {
                    returnVal = true;
                }
            }
            catch (Exception ex)
            {
                this.mstCmd.Parameters.Clear();
                if (this.mstConn.State != ConnectionState.Closed)//close connection
                    this.mstConn.Close();
                LogError(ex, this.GetType().Name, MethodBase.GetCurrentMethod().Name, "System CaMedica");
            }
            finally
            {
                this.mstCmd.Parameters.Clear();
                if (this.mstConn.State != ConnectionState.Closed)//close connection
                    this.mstConn.Close();
            }
            return returnVal;
        }

        public bool DeleteDistributor(string DistID, string SalesGuy, string TransType, string TransDesc)
        { 
            bool returnVal = false;
            try
            {
                this.mstConn.ConnectionString = connSQL;
                //open connection if not open
                if (this.mstConn.State != ConnectionState.Open)
                {
                    this.mstConn.Open();
                }
                this.mstCmd.Connection = this.mstConn;
                this.mstCmd.CommandType = CommandType.Text;
                this.mstCmd.CommandText = "Begin TRANSACTION;"+
                    "\r\nDELETE FROM Mst_Distributers WHERE PKID = @dID;" +
                    "\r\nINSERT OR ROLLBACK INTO TransHist (TransType, TransDesc, LoggedUser) VALUES (@TransType, @TransDesc, @SalesGuy);"+
                    "\r\nCOMMIT;";
                // A non-numeric ID throws before anything is sent. Purchases that name this
                // distributor keep the ID, and the purchase reports then show '' for the
                // distributor.
                this.mstCmd.Parameters.AddWithValue("@dID", System.Convert.ToInt32(DistID.Trim()));
                this.mstCmd.Parameters.AddWithValue("@SalesGuy", SalesGuy.Trim());
                this.mstCmd.Parameters.AddWithValue("@TransType", TransType.Trim());
                this.mstCmd.Parameters.AddWithValue("@TransDesc", TransDesc.Trim());
                if (this.mstCmd.ExecuteNonQuery() > 0)
                {
                    returnVal = true;
                }
            }
            catch (Exception ex)
            {
                this.mstCmd.Parameters.Clear();
                if (this.mstConn.State != ConnectionState.Closed)//close connection
                    this.mstConn.Close();
                LogError(ex, this.GetType().Name, MethodBase.GetCurrentMethod().Name, "System CaMedica");
            }
            finally
            {
                this.mstCmd.Parameters.Clear();
                if (this.mstConn.State != ConnectionState.Closed)//close connection
                    this.mstConn.Close();
            }
            return returnVal;
        }

        public bool DeleteCharity(string chID, string SalesGuy, string TransType, string TransDesc)
        {
            bool returnVal = false;
            try
            {
                this.mstConn.ConnectionString = connSQL;
                //open connection if not open
                if (this.mstConn.State != ConnectionState.Open)
                {
                    this.mstConn.Open();
                }
                this.mstCmd.Connection = this.mstConn;
                this.mstCmd.CommandType = CommandType.Text;
                this.mstCmd.CommandText = "Begin TRANSACTION;" +
                    "\r\nDELETE FROM Mst_Charity WHERE PKID = @dID;" +
                    "\r\nINSERT OR ROLLBACK INTO TransHist (TransType, TransDesc, LoggedUser) VALUES (@TransType, @TransDesc, @SalesGuy);" +
                    "\r\nCOMMIT;";
                // A non-numeric ID throws before anything is sent, and the call returns false.
                this.mstCmd.Parameters.AddWithValue("@dID", System.Convert.ToInt32(chID.Trim()));
                this.mstCmd.Parameters.AddWithValue("@SalesGuy", SalesGuy.Trim());
                this.mstCmd.Parameters.AddWithValue("@TransType", TransType.Trim());
                this.mstCmd.Parameters.AddWithValue("@TransDesc", TransDesc.Trim());
                if (this.mstCmd.ExecuteNonQuery() > 0)
                {
                    returnVal = true;
                }
            }
            catch (Exception ex)
            {
                this.mstCmd.Parameters.Clear();
                if (this.mstConn.State != ConnectionState.Closed)//close connection
                    this.mstConn.Close();
                LogError(ex, this.GetType().Name, MethodBase.GetCurrentMethod().Name, "System CaMedica");
            }
            finally
            {
                this.mstCmd.Parameters.Clear();
                if (this.mstConn.State != ConnectionState.Closed)//close connection
                    this.mstConn.Close();
            }
            return returnVal;
        }

        public bool DeleteEmployee(string empID, string LogonUser, string TransType, string TransDesc)
        {
            bool returnVal = false;
            try
            {
                this.mstConn.ConnectionString = connSQL;
                //open connection if not open
                if (this.mstConn.State != ConnectionState.Open)
                {
                    this.mstConn.Open();
                }
                this.mstCmd.Connection = this.mstConn;
                this.mstCmd.CommandType = CommandType.Text;
                this.mstCmd.CommandText = "Begin TRANSACTION;"+
                    "\r\nDELETE FROM Mst_Employees WHERE PKID = @empID;" +
                    "\r\nINSERT OR ROLLBACK INTO TransHist (TransType, TransDesc, LoggedUser) VALUES (@TransType, @TransDesc, @SalesGuy);"+
                    "\r\nCOMMIT;";
                // The history row's user comes from LogonUser, bound under the same @SalesGuy name
                // the other deletes use.
                this.mstCmd.Parameters.AddWithValue("@empID", System.Convert.ToInt32(empID.Trim()));
                this.mstCmd.Parameters.AddWithValue("@SalesGuy", LogonUser.Trim());
                this.mstCmd.Parameters.AddWithValue("@TransType", TransType.Trim());
                this.mstCmd.Parameters.AddWithValue("@TransDesc", TransDesc.Trim());
                if (this.mstCmd.ExecuteNonQuery() > 0)
                {
                    returnVal = true;
                }
            }
            catch (Exception ex)
            {
                this.mstCmd.Parameters.Clear();
                if (this.mstConn.State != ConnectionState.Closed)//close connection
                    this.mstConn.Close();
                LogError(ex, this.GetType().Name, MethodBase.GetCurrentMethod().Name, "System CaMedica");
            }
            finally
            {
                this.mstCmd.Parameters.Clear();
                if (this.mstConn.State != ConnectionState.Closed)//close connection
                    this.mstConn.Close();
            }
            return returnVal;
        }

        public bool existsMedicine(string MedicineName, string BatchName)
        {
            bool retVal = false;
            try
            {
                this.mstConn.ConnectionString = connSQL;
                //open connection if not open
                if (this.mstConn.State != ConnectionState.Open)
                {
                    this.mstConn.Open();
                }
                this.mstCmd.Connection = this.mstConn;
                this.mstCmd.CommandType = CommandType.Text;
                // Both the stored columns and the inputs are uppercased, so the lookup ignores
                // case. Any row means true; ExecuteScalar gives null when there is none.
                this.mstCmd.CommandText = "SELECT Medname from Mst_MedList_Lukp where upper(medname) = @MedName AND upper(batchname) = @BatchName;";
                this.mstCmd.Parameters.AddWithValue("@MedName", MedicineName.Trim().ToUpper());
                this.mstCmd.Parameters.AddWithValue("@BatchName", BatchName.Trim().ToUpper());
                object found = this.mstCmd.ExecuteScalar();
                this.mstCmd.Parameters.Clear();
                if(found != null)
                {
                    retVal = true;
                }
            }
            catch (Exception ex)
            {
                this.mstCmd.Parameters.Clear();
                if (this.mstConn.State != ConnectionState.Closed)//close connection
                    this.mstConn.Close();
                LogError(ex, this.GetType().Name, MethodBase.GetCurrentMethod().Name, "System CaMedica");
            }
            finally
            {
                if (this.mstConn.State != ConnectionState.Closed)//close connection
                    this.mstConn.Close();
            }
            return retVal;
        }

        public bool existsInvoice(string InvoiceNo)
        {
            bool retVal = false;
            try
            {
                this.mstConn.ConnectionString = connSQL;
                //open connection if not open
                if (this.mstConn.State != ConnectionState.Open)
                {
                    this.mstConn.Open();
                }
                this.mstCmd.Connection = this.mstConn;
                this.mstCmd.CommandType = CommandType.Text;
                // Counts bills in Sales ignoring case, with no TransType filter, so a bill number
                // used by a sale or by a return both count as existing.
                this.mstCmd.CommandText = "SELECT count(BillNo) as Total from Sales where upper(BillNo) = UPPER(@InvoiceNo);";
                this.mstCmd.Parameters.AddWithValue("@InvoiceNo", InvoiceNo.Trim());
                object count = this.mstCmd.ExecuteScalar();
                this.mstCmd.Parameters.Clear();
                if (System.Convert.ToInt32(count) > 0)
                {
                    retVal = true;
                }
            }
            catch (Exception ex)
            {
                this.mstCmd.Parameters.Clear();
                if (this.mstConn.State != ConnectionState.Closed)//close connection
                    this.mstConn.Close();
                LogError(ex, this.GetType().Name, MethodBase.GetCurrentMethod().Name, "System CaMedica");
            }
            finally
            {
                if (this.mstConn.State != ConnectionState.Closed)//close connection
                    this.mstConn.Close();
            }
            return retVal;
        }

        public bool CreateDBbackup(string backupFilePath, string backupFull)
        {
            bool retVal = false;
            try
            {
                this.mstConn.ConnectionString = connSQL;
                // srcCon is the shared connection itself, given the stored connection string.
                using (SqliteConnection srcCon = this.mstConn)
                using (SqliteConnection destination = new SqliteConnection("Data Source=" + backupFilePath + ";"))
                {
                    srcCon.Open();
                    destination.Open();
                    // BackupDatabase copies the whole source database into the destination,
                    // replacing whatever that file held.
                    srcCon.BackupDatabase(destination);
                }
                retVal = true;
            }
            catch (Exception ex)
            {
                if (this.mstConn.State != ConnectionState.Closed)//close connection
                    this.mstConn.Close();
                LogError(ex, this.GetType().Name, MethodBase.GetCurrentMethod().Name, "System CaMedica");
            }
            finally
            {
                if (this.mstConn.State != ConnectionState.Closed)//close connection
                    this.mstConn.Close();
            }
            return retVal;
        }

        //generic method to return value
        public string getValue(string tableQuery, string methodName)
        {
            // Runs any query on the shared command, including the parameters the caller placed on
            // it, and returns the first column of the first row as text.
            string returnString = "";
            try
            {
                this.mstConn.ConnectionString = connSQL;
                //open connection if not open
                if (this.mstConn.State != ConnectionState.Open)
                {
                    this.mstConn.Open();
                }
                this.mstCmd.Connection = this.mstConn;
                this.mstCmd.CommandType = CommandType.Text;
                this.mstCmd.CommandText = tableQuery;
                using (SqliteDataReader dataReader = this.mstCmd.ExecuteReader())
                {
                    // ... process data from one result at a time here...
                    if (dataReader.HasRows)
                    {
                        // Only the first row is read. No rows gives '', and a NULL value also
                        // gives '' because DBNull's ToString is empty, so callers' Length == 0
                        // checks treat "no row" and "NULL" alike.
                        dataReader.Read();
                        returnString = dataReader.GetValue(0).ToString();
                    }
                }
            }
            catch (Exception ex)
            {
                this.mstCmd.Parameters.Clear();
                if (this.mstConn.State != ConnectionState.Closed)//close connection
                    this.mstConn.Close();
                // The caller's name is folded into the logged method name, so the log shows which
                // public method's query failed.
                LogError(ex, this.GetType().Name, "getValue() called from " + methodName, "System CaMedica");
            }
            finally
            {
                // Clearing here is what forces callers to add their parameters again after a
                // getValue lookup.
                if (this.mstConn.State != ConnectionState.Closed)//close connection
                    this.mstConn.Close();
                this.mstCmd.Parameters.Clear();
            }

            return returnString;
        }

        //method to update app setings
        public bool UpdateAppSetting(string UpdateQuery)
        {
            // Runs caller-built SQL on the shared command and returns true when it changed any
            // row.
            bool retVal = false;
            try
            {
                this.mstConn.ConnectionString = connSQL;
                //open connection if not open
                if (this.mstConn.State != ConnectionState.Open)
                {
                    this.mstConn.Open();
                }
                this.mstCmd.Connection = this.mstConn;
                this.mstCmd.CommandType = CommandType.Text;
                this.mstCmd.CommandText = UpdateQuery;
                if (this.mstCmd.ExecuteNonQuery() > 0)
                {
                    retVal = true;
                }
            }
            catch (Exception ex)
            {
                this.mstCmd.Parameters.Clear();
                if (this.mstConn.State != ConnectionState.Closed)//close connection
                    this.mstConn.Close();
                LogError(ex, this.GetType().Name, MethodBase.GetCurrentMethod().Name, "System CaMedica");
            }
            finally
            {
                if (this.mstConn.State != ConnectionState.Closed)//close connection
                    this.mstConn.Close();
                this.mstCmd.Parameters.Clear();
            }

            return retVal;
        }

        //generic method to return value table
        public DataTable getTable(string tableQuery, string methodName)
        {
            // Runs any query on the shared command with the caller's parameters and returns every
            // row it yields in one table.
            DataTable retTable = new DataTable();
            try
            {
                this.mstConn.ConnectionString = connSQL;
                //open connection if not open
                if (this.mstConn.State != ConnectionState.Open)
                {
                    this.mstConn.Open();
                }
                this.mstCmd.Connection = this.mstConn;
                this.mstCmd.CommandType = CommandType.Text;
                this.mstCmd.CommandText = tableQuery;

                using (SqliteDataReader dataReader = this.mstCmd.ExecuteReader())
                {
                    // ... process data from one result at a time here...
                    do
                    {
                        // DataTable.Load consumes the current result set and moves the reader to
                        // the next one, so rows from several SELECTs in one text all land in
                        // retTable, matched by column name. Statements without results run as the
                        // reader passes them.
                        retTable.BeginLoadData();
                        retTable.Load(dataReader);
                        retTable.EndLoadData();
                    } while (!dataReader.IsClosed && dataReader.NextResult());
                }
            }
            catch (Exception ex)
            {
                this.mstCmd.Parameters.Clear();
                if (this.mstConn.State != ConnectionState.Closed)//close connection
                    this.mstConn.Close();
                // The caller's name is folded into the logged method name; the caller also logs if
                // anything escapes, but getTable itself returns an empty or partly filled table.
                LogError(ex, this.GetType().Name, "getTable() called from " + methodName, "System CaMedica");
            }
            finally
            {
                if (this.mstConn.State != ConnectionState.Closed)//close connection
                    this.mstConn.Close();
                this.mstCmd.Parameters.Clear();
            }
            return retTable;
        }

        public void LogAuditTrail(string TransType, string TransDesc, string Username)
        {
            try { 
                // The user name is uppercased in SQL. The parameters are added before CommandText
                // is set, which works because they are bound only when ExecuteNonQuery runs.
                string SQLQ = "Insert into TransHist (TransType, TransDesc, LoggedUser) values (@TransType, @Description, upper(@Username))";
                this.mstConn.ConnectionString = connSQL;
                //open connection if not open
                if (this.mstConn.State != ConnectionState.Open)
                {
                    this.mstConn.Open();
                }
                this.mstCmd.Connection = this.mstConn;
                this.mstCmd.CommandType = CommandType.Text;
                this.mstCmd.Parameters.AddWithValue("@TransType", TransType.Trim());
                this.mstCmd.Parameters.AddWithValue("@Description", TransDesc.Trim());
                this.mstCmd.Parameters.AddWithValue("@Username", Username.Trim());
                this.mstCmd.CommandText = SQLQ;
                this.mstCmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                this.mstCmd.Parameters.Clear();
                if (this.mstConn.State != ConnectionState.Closed)//close connection
                    this.mstConn.Close();
                LogError(ex, this.GetType().Name, MethodBase.GetCurrentMethod().Name, "System CaMedica");
            }
            finally
            {                
                if (this.mstConn.State != ConnectionState.Closed)//close connection
                    this.mstConn.Close();
                this.mstCmd.Parameters.Clear();
            }
        }

        public void LogError(Exception exp, string PageName, string MethodName, string Username)
        {
            try { 
                string SQLQ = "INSERT INTO Mst_AppErrors (ControlName, MethodName, Description, Message, UserName, ErrDt) Values (@PageName, @MethodName, @ExpSource, @ExpMessage, @Username, @ErrDt)";
                string expSource = "NA";
                string expMessage = "NA";
                    // Source and Message are replaced only when Source is set, so an exception
                    // without a Source is stored as 'NA' for both, even when it has a message.
                    // Single quotes are stripped from the message: can't open becomes cant open.
                    if (exp.Source != null)
                    {
                        expSource = exp.Source.Trim();
                        expMessage = exp.Message.Trim().Replace("'", "");
                    }
                    this.mstConn.ConnectionString = connSQL;
                //open connection if not open
                if (this.mstConn.State != ConnectionState.Open)
                {
                    this.mstConn.Open();
                }
                this.mstCmd.Connection = this.mstConn;
                    this.mstCmd.CommandType = CommandType.Text;
                this.mstCmd.CommandText = SQLQ;
                // The failing caller's parameters may still be on the shared command, so they are
                // removed before this insert adds its own.
                this.mstCmd.Parameters.Clear();
                this.mstCmd.Parameters.AddWithValue("@PageName", PageName.Trim());
                this.mstCmd.Parameters.AddWithValue("@MethodName", MethodName.Trim());
                this.mstCmd.Parameters.AddWithValue("@ExpSource", expSource);
                this.mstCmd.Parameters.AddWithValue("@ExpMessage", expMessage);
                this.mstCmd.Parameters.AddWithValue("@Username", Username.Trim().ToUpper());
                // The timestamp is local time taken from the machine clock, not from SQLite.
                this.mstCmd.Parameters.AddWithValue("@ErrDt", DateTime.Now);
                this.mstCmd.ExecuteNonQuery();
            }
            catch (Exception)
            {
                // This path does not call LogError again, so a database that cannot take the error
                // leads to the XML log instead of a loop.
                this.mstCmd.Parameters.Clear();
                if (this.mstConn.State != ConnectionState.Closed)//close connection
                    this.mstConn.Close();
                //no DB to write to: keep the error in the XML log
                LogErrorInXML(exp, PageName, MethodName, Username, this.pathFile);
            }
            finally
            {                
                // Closing and clearing here leave the shared command empty for the caller, whose
                // own catch block then finishes its cleanup.
                if (this.mstConn.State != ConnectionState.Closed)//close connection
                    this.mstConn.Close();
                this.mstCmd.Parameters.Clear();
            }
        }

        //a log file that could be used when no DB...
        public void LogErrorInXML(Exception exp, string PageName, string MethodName, string Username, string filePath)
        {
            try
            {
                // The file name is joined with a backslash to the folder given by the caller,
                // which is pathFile when called from LogError.
                string filename = filePath + @"\CaExceptNC.xml";
                DataSet ds = new DSErrors();
                int totErrors = 0;
                if (File.Exists(filename)) //if file exists
                {
                    ds.ReadXml(filename, XmlReadMode.ReadSchema);
                    // The existing log is read back with its schema so new rows are added to the
                    // same ErrorLog table.
                    totErrors = ds.Tables["ErrorLog"].Rows.Count;
                }

                DataRow myRow = ds.Tables["ErrorLog"].NewRow();
                // RecID is one more than the rows already stored: with 5 errors in the file, the
                // new row gets "6". The whole file is read and rewritten on every error.
                myRow["RecID"] = (totErrors + 1).ToString();
                myRow["PageName"] = PageName.Trim().ToUpper();
                myRow["MethodName"] = MethodName.Trim().ToUpper();
                myRow["ExpSrc"] = exp.Source.Trim();
                myRow["ExpMsg"] = exp.Message.Trim();
                myRow["UserName"] = Username.Trim().ToUpper();
                myRow["ErrDt"] = DateTime.Now.ToString();
                ds.Tables["ErrorLog"].Rows.Add(myRow);
                ds.AcceptChanges();
                // WriteXml replaces the file with all rows, the old ones and the new one.
                ds.WriteXml(filename);
                ds.Clear();
            }
            catch (Exception ex3)
            {
                //write this to a text file if you electronically wish to log them
                if (File.Exists(filePath + @"\AppLog.txt"))
                {
                    // Any failure to write the XML ends up here, including a missing folder. The
                    // text line carries the time, the date, and the source and message of this XML
                    // failure, not of the exception being logged.
                    using (StreamWriter w = File.AppendText(filePath + @"\AppLog.txt"))
                    {
                        w.WriteLine(System.DateTime.Now.ToLongTimeString() + " : " + System.DateTime.Now.ToLongDateString() + " - " + ex3.Source + " - " + ex3.Message);
                    }
                }
                else
                using (StreamWriter w = File.CreateText(filePath + @"\AppLog.txt"))
                {
                    w.WriteLine(System.DateTime.Now.ToLongTimeString() + " : " + System.DateTime.Now.ToLongDateString() + " - " + ex3.Source + " - " + ex3.Message);
                }
            }
        }
    }
}
