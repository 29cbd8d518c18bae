-- ValneFen database: the readable source of PelmenexMp.sya (schema and seed rows).
-- Rebuild the .sya from it as the README says. Every PKID is an INTEGER PRIMARY KEY AUTOINCREMENT:
-- the add* methods of DBSQL read last_insert_rowid(). Money, rates and GST are REAL, ids and quantities INTEGER.

-- users, roles, settings, logs
CREATE TABLE Mst_AppRoles (PKID INTEGER PRIMARY KEY AUTOINCREMENT, RoleName TEXT NOT NULL, RoleDesc TEXT);
CREATE TABLE Mst_AppUsers (PKID INTEGER PRIMARY KEY AUTOINCREMENT, UserName TEXT NOT NULL, UserPwd TEXT NOT NULL, UserRole TEXT NOT NULL, UserStatus TEXT NOT NULL DEFAULT 'A',
    CreateDt TEXT DEFAULT (datetime('now','localtime')), LastLogin TEXT);
CREATE TABLE Mst_AppSett (PKID INTEGER PRIMARY KEY AUTOINCREMENT, SettName TEXT NOT NULL, CurrVal TEXT, PreVal TEXT, Settype TEXT NOT NULL DEFAULT 'U');
CREATE TABLE Mst_AppErrors (PKID INTEGER PRIMARY KEY AUTOINCREMENT, ControlName TEXT, MethodName TEXT, Description TEXT, Message TEXT, UserName TEXT, ErrDt TEXT);
CREATE TABLE TransHist (PKID INTEGER PRIMARY KEY AUTOINCREMENT, TransDt TEXT DEFAULT (datetime('now','localtime')), TransType TEXT, TransDesc TEXT, LoggedUser TEXT);
CREATE TABLE Mst_BusInfo (PKID INTEGER PRIMARY KEY AUTOINCREMENT, BusName TEXT, BusAddr TEXT, BusCity TEXT, BusState TEXT, BusCntry TEXT, BusEmail TEXT, BusP1 TEXT, BusP2 TEXT,
    ContactFName TEXT, ContactLName TEXT, CustID TEXT, RegistID TEXT, BusCertf TEXT, RegistDt TEXT DEFAULT (datetime('now','localtime')), BusPubK TEXT, BusAcctD INTEGER, HstConfig TEXT);
CREATE TABLE Mst_Countries (PKID INTEGER PRIMARY KEY AUTOINCREMENT, Country TEXT NOT NULL);

-- people
CREATE TABLE Mst_CustMaster (PKID INTEGER PRIMARY KEY AUTOINCREMENT, Phone TEXT NOT NULL, CustName TEXT, CustAddr TEXT, PastDues REAL DEFAULT 0, RewardPoints INTEGER NOT NULL DEFAULT 0);
CREATE TABLE CustRewardPoints (PKID INTEGER PRIMARY KEY AUTOINCREMENT, CustID INTEGER, BillNo TEXT, TotAmt REAL, PointsEarned INTEGER, TransDt TEXT DEFAULT (datetime('now','localtime')));
CREATE TABLE Mst_DocMaster (PKID INTEGER PRIMARY KEY AUTOINCREMENT, DCode TEXT, DocName TEXT NOT NULL, HospName TEXT);
CREATE TABLE Mst_Salesmen (PKID INTEGER PRIMARY KEY AUTOINCREMENT, Name TEXT NOT NULL, Phone TEXT, Email TEXT, Company TEXT, PastDues REAL DEFAULT 0);
CREATE TABLE Mst_Distributers (PKID INTEGER PRIMARY KEY AUTOINCREMENT, dName TEXT NOT NULL, dPhone TEXT, WhatsApp TEXT, dEmail TEXT, dCompany TEXT);
CREATE TABLE Mst_Employees (PKID INTEGER PRIMARY KEY AUTOINCREMENT, FName TEXT, LName TEXT, Phone TEXT, Email TEXT, Address TEXT, PoliceVerify TEXT, EmpStart TEXT, EmpEnd TEXT, Salary REAL);
CREATE TABLE Mst_Charity (PKID INTEGER PRIMARY KEY AUTOINCREMENT, Name TEXT NOT NULL, RegistNo TEXT, ContactPerson TEXT, Phone TEXT, Email TEXT, Address TEXT);
CREATE TABLE Mst_PaymentRecipients (PKID INTEGER PRIMARY KEY AUTOINCREMENT, PersonType TEXT NOT NULL);
CREATE TABLE Mst_Payments (PKID INTEGER PRIMARY KEY AUTOINCREMENT, PersonID INTEGER, PersonType TEXT, Amount REAL, Reason TEXT, TransType TEXT, AddedDt TEXT DEFAULT (datetime('now','localtime')));

-- products and stock
CREATE TABLE Mst_ProdMaster (PKID INTEGER PRIMARY KEY AUTOINCREMENT, PCode TEXT, PName TEXT NOT NULL, Packing TEXT, HSN TEXT, Company TEXT, StateGstP REAL, CenterGstP REAL, MRP REAL, ReorderQty INTEGER);
CREATE TABLE Mst_BatchMaster (PKID INTEGER PRIMARY KEY AUTOINCREMENT, PCode TEXT NOT NULL, BatchNo TEXT NOT NULL, Qty INTEGER NOT NULL DEFAULT 0, ExpDt TEXT);
CREATE TABLE Mst_MedList_Lukp (PKID INTEGER PRIMARY KEY AUTOINCREMENT, MedName TEXT, BatchName TEXT);
-- PurchaseDt holds the date alone: getSRPurchasebyBatchandDates compares it with yyyy-MM-dd bounds
CREATE TABLE Purchases (PKID INTEGER PRIMARY KEY AUTOINCREMENT, PCode TEXT, BatchNo TEXT, Qty INTEGER, MRP REAL, DiscountAmt REAL, StateGstP REAL, CenterGstP REAL, NetRate REAL, TotalAmt REAL,
    ExpDate TEXT, TaxAmt REAL, DistID INTEGER, LoginUser TEXT, PONum TEXT, PurchaseDt TEXT DEFAULT (date('now','localtime')));

-- PCode and DCode are read (AddNewProduct returns max(pcode), getDoctors shows DCode) but never written: made from PKID
CREATE TRIGGER trgProdCode AFTER INSERT ON Mst_ProdMaster WHEN NEW.PCode IS NULL
BEGIN UPDATE Mst_ProdMaster SET PCode = 'P' || printf('%06d', NEW.PKID) WHERE PKID = NEW.PKID; END;
CREATE TRIGGER trgDocCode AFTER INSERT ON Mst_DocMaster WHEN NEW.DCode IS NULL
BEGIN UPDATE Mst_DocMaster SET DCode = 'D' || printf('%04d', NEW.PKID) WHERE PKID = NEW.PKID; END;

-- sales and held bills
CREATE TABLE Mst_SaleTypes (PKID INTEGER PRIMARY KEY AUTOINCREMENT, SaleTypeID TEXT NOT NULL, SaleTypeDesc TEXT);
CREATE TABLE Mst_PaymentTypes (PKID INTEGER PRIMARY KEY AUTOINCREMENT, PayTypeID TEXT NOT NULL, PayTypeDesc TEXT);
CREATE TABLE Mst_SalesInvTypes (PKID INTEGER PRIMARY KEY AUTOINCREMENT, ReportName TEXT NOT NULL, ReportDesc TEXT, ReportSample BLOB);
CREATE TABLE Mst_DSR_Params (PKID INTEGER PRIMARY KEY AUTOINCREMENT, DayID INTEGER NOT NULL, DayDisp TEXT);
-- TransDt holds the date alone: getDSRbyBillandDates and getMonthwiseSales compare it with yyyy-MM-dd bounds
CREATE TABLE Sales (PKID INTEGER PRIMARY KEY AUTOINCREMENT, BillNo TEXT NOT NULL, CustID INTEGER, DoctorID INTEGER, TotalItems INTEGER, TotalTax REAL, TotalAmt REAL, SaleType TEXT, PayType TEXT,
    SalesPerson TEXT, TransType TEXT, TransDt TEXT DEFAULT (date('now','localtime')));
CREATE TABLE SalesDetail (PKID INTEGER PRIMARY KEY AUTOINCREMENT, BillNo TEXT NOT NULL, Product TEXT, Batch TEXT, Expiry TEXT, Bill INTEGER, Qty INTEGER, Rate REAL, Disc REAL, NetRate REAL, Amount REAL,
    StateGST REAL, CenterGST REAL, TransType TEXT, TaxAmt REAL, TotalTax REAL, TransDt TEXT DEFAULT (datetime('now','localtime')));
CREATE TABLE DraftsHeader (PKID INTEGER PRIMARY KEY AUTOINCREMENT, InvoiceNo TEXT NOT NULL, CustPhone TEXT, CustID INTEGER, DoctorID INTEGER, TotalItems INTEGER, Status TEXT,
    TransDate TEXT DEFAULT (datetime('now','localtime')));
CREATE TABLE DraftsDetail (PKID INTEGER PRIMARY KEY AUTOINCREMENT, BillNo TEXT NOT NULL, Product TEXT, BatchNo TEXT, ExpiryD TEXT, Bill INTEGER, Qty INTEGER, Rate REAL, Disc REAL, NetRate REAL, Amt REAL,
    Status TEXT, StateGST REAL, CenterGST REAL, BatchID INTEGER, H1Drug TEXT, TaxAmt REAL, TotalTax REAL);

-- MainWindow.Window_Loaded switches its menus on these role names
INSERT INTO Mst_AppRoles (RoleName, RoleDesc) VALUES ('SUPERADMIN','Super Administrator'), ('ADMIN','Administrator'), ('POWERUSER','Power User'), ('APPUSER','Application User');
-- DBSQL.getAppUsers hides ADMIN and CAMEDICA, so no window can create them; passwords are AppSec cipher text under DBSQL's key,
-- as older databases hold them: the first sign-in stores each one's hash in its place
INSERT INTO Mst_AppUsers (UserName, UserPwd, UserRole, UserStatus) VALUES ('ADMIN','LraoBix3pIaG9kgCXfbTrA==','ADMIN','A'), ('CAMEDICA','9I6D9VYK40eYM33eemEdNg==','SUPERADMIN','A');
-- DBSQL.getNewInvoiceNo builds the bill number from INVLETTER and INVSERIES (SalesReturn searches letter + 9 digits);
-- getInvoicePaperType reads INVPAPERTYPE
INSERT INTO Mst_AppSett (SettName, CurrVal, Settype) VALUES ('INVLETTER','V','U'), ('INVSERIES','0','U'), ('INVPAPERTYPE','A4PLAINPAPER','U');
-- admSettings lists the bill formats from getAppInvFormatSettings
INSERT INTO Mst_SalesInvTypes (ReportName, ReportDesc) VALUES ('A4PLAINPAPER','A4 plain paper');
-- SalesReg takes the first sale type as the default and tests SaleTypeID for PS
INSERT INTO Mst_SaleTypes (SaleTypeID, SaleTypeDesc) VALUES ('OTC','Over the counter'), ('PS','Prescription');
-- SalesReg selects the first payment type by default
INSERT INTO Mst_PaymentTypes (PayTypeID, PayTypeDesc) VALUES ('CASH','Cash'), ('CARD','Card'), ('UPI','UPI'), ('CREDIT','Credit');
-- admPayments, admTobePaid and the payment reports switch on these person types
INSERT INTO Mst_PaymentRecipients (PersonType) VALUES ('SALESMAN'), ('DISTRIBUTOR'), ('EMPLOYEE'), ('DOCTOR'), ('CHARITY'), ('OTHERS');
-- DailySales selects index 6 (7 days) and rptTop10 index 29 (30 days) of getDailySalesParams
WITH RECURSIVE n(d) AS (SELECT 1 UNION ALL SELECT d + 1 FROM n WHERE d < 30)
INSERT INTO Mst_DSR_Params (DayID, DayDisp) SELECT d, d || CASE WHEN d = 1 THEN ' day' ELSE ' days' END FROM n;
-- Registration fills its country list from getCountries
INSERT INTO Mst_Countries (Country) VALUES ('India'), ('Nepal'), ('Bangladesh'), ('Sri Lanka'), ('United Arab Emirates');
