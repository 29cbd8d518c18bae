/*
 * Builds a claim letter to one supplier for expired stock and saves it as a PDF. When the window
 * loads, it reads into fields the distributor's name and company, the expired medicines for that
 * distributor and the firm's settings. The report button then renders those fields into a MigraDoc
 * document. Window_Loaded must run before btnReport_Click, because CreatePage reads only the
 * fields it filled and filters tblMedsList again itself. The caller must set DistributorID before
 * the window loads, since both the grid and the PDF rows are filtered on it. Errors are logged
 * through objDB with the logged-on user and shown as a generic message.
 */
using ValneFen.DAL.Data;
using MigraDoc.DocumentObjectModel;
using MigraDoc.DocumentObjectModel.Shapes;
using MigraDoc.DocumentObjectModel.Tables;
using MigraDoc.Rendering;
using Microsoft.Win32;
using System;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace ValriTia
{
    /// <summary>
    /// Interaction logic for rptLeakage.xaml
    /// </summary>
    public partial class rptLeakage : Window
    {
        /// <summary>
        /// The data-access object is built in the constructor from application properties, and
        /// every later query and error log goes through it.
        /// </summary>
        ValneFen.DAL.Data.DBSQL objDB;
        /// <summary>
        /// The user name passed with every logged error.
        /// </summary>
        string LogonUser="";

        /// <summary>
        /// The distributor key is set by the caller and joined into the row filter as "DistID=" +
        /// value, so "5" gives "DistID=5". It must be a value the filter can compare with the
        /// DistID column.
        /// </summary>
        public string DistributorID { get; set; } 

        /// <summary>
        /// Holds the expired medicines for all distributors, kept unfiltered so CreatePage can
        /// apply the same distributor filter a second time.
        /// </summary>
        DataTable tblMedsList = new DataTable();
        DataTable tblDistb = new DataTable();
        DataTable tblAppSettings = new();
        /// <summary>
        /// The firm and distributor fields stay empty strings unless Window_Loaded finds matching
        /// rows. If it finds none, the letter prints blank text in those places.
        /// </summary>
        string firmName = "";
        string firmAddress = "";
        string firmDL = "";
        string firmPhone = "";
        string distName = "";
        string distComp = "";
        string GSTNo = "";
        
        public rptLeakage()
        {
            InitializeComponent();
            try
            {
                // Each property is read with ToString, so a missing key throws here. The empty
                // catch then leaves objDB unset.
                string sqlitepath = Application.Current.Properties["SqlitePath"].ToString();
                string connstr = Application.Current.Properties["DbConnStr"].ToString();
                LogonUser = Application.Current.Properties["LoggedUser"].ToString();

                objDB = new ValneFen.DAL.Data.DBSQL(connstr, sqlitepath);
            }
            catch (Exception)
            { }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                string distb = "";
                // Only the first returned row is used, and it is shown as "Name (Company)" while
                // the two parts are also kept apart for the letter's To block.
                tblDistb = objDB.getDistributorDetails(DistributorID);
                if (tblDistb.Rows.Count > 0)
                {
                    distb = tblDistb.Rows[0]["dName"].ToString() + " (" + tblDistb.Rows[0]["dCompany"].ToString() + ")";
                    tbDist.Text = distb;
                    distName = tblDistb.Rows[0]["dName"].ToString();
                    distComp = tblDistb.Rows[0]["dCompany"].ToString();
                }
                else
                {
                    // Loading goes on after this message, so the grid and settings still fill but
                    // the letter's To block prints empty names.
                    MessageBox.Show("Distributor details not found.","Error",MessageBoxButton.OK,MessageBoxImage.Error);
                }

                // getExpiredMeds returns rows for every distributor. The view below narrows them
                // without changing the table, which CreatePage needs whole.
                tblMedsList = objDB.getExpiredMeds();
                if (tblMedsList.Rows.Count > 0)
                {
                    DataView dv = new DataView(tblMedsList);
                    // For example, DistributorID "5" keeps only the rows whose DistID equals 5.
                    dv.RowFilter = "DistID=" + DistributorID;

                    if (dv.Count > 0)
                    {
                        grdList.ItemsSource = dv;
                        lblMsg.Content = dv.Count.ToString() + " Medicine(s) found";
                    }
                    else
                    {
                        // The grid gets no source in this case, so it stays empty.
                        lblMsg.Content = "No medicine(s) found for this distributor";
                    }
                    
                }
                else
                {
                    lblMsg.Content = "No medicine(s) found";
                }
                
                // Settings come as key/value rows. Each needed key is looked up by SettName and
                // its CurrVal trimmed. The first match wins, and a missing key leaves that field
                // empty.
                tblAppSettings = objDB.getAppUserSettings();

                if (tblAppSettings.Rows.Count > 0)
                {
                    DataRow[] drs = tblAppSettings.Select("SettName='BUSNAME'");

                    if (drs.Length > 0)
                    {
                        firmName = drs[0]["CurrVal"].ToString().Trim();
                    }

                    DataRow[] drs1 = tblAppSettings.Select("SettName='BUSADDR'");

                    if (drs1.Length > 0)
                    {
                        firmAddress = drs1[0]["CurrVal"].ToString().Trim();
                    }

                    DataRow[] drs2 = tblAppSettings.Select("SettName='DLNO'");

                    if (drs2.Length > 0)
                    {
                        firmDL = drs2[0]["CurrVal"].ToString().Trim();
                    }

                    DataRow[] drs3 = tblAppSettings.Select("SettName='BUSPHONE'");

                    if (drs3.Length > 0)
                    {
                        firmPhone = drs3[0]["CurrVal"].ToString().Trim();
                    }

                    DataRow[] drs4 = tblAppSettings.Select("SettName='GSTN'");

                    if (drs4.Length > 0)
                    {
                        GSTNo = drs4[0]["CurrVal"].ToString().Trim();
                    }
                }
            }
            catch (Exception ex)
            {
                // The log entry records the window and method names with the user before the
                // generic message is shown.
                objDB.LogError(ex, "rptLeakage", "Window_Loaded", LogonUser);
                MessageBox.Show("There was an error in performing this task.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void btnReport_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The document is built in memory. Styles are defined before CreatePage because
                // the table refers to the "Table" style by name.
                MigraDoc.DocumentObjectModel.Document document = new MigraDoc.DocumentObjectModel.Document();
                document.Info.Title = "Distributor Expiry/Leakage/Breakage report";
                document.Info.Author = "ValneFen (medical billing software)";

                DefineStyles(document);
                CreatePage(document);

                //Render the PDF document
                PdfDocumentRenderer pdfRenderer = new PdfDocumentRenderer(true);
                // The whole document is rendered to PDF before the save dialog opens, so
                // cancelling the dialog simply discards the rendered output.
                pdfRenderer.Document = document;
                pdfRenderer.RenderDocument();

                // DefaultExt adds ".pdf" when the user types a name with no extension.
                SaveFileDialog dlg = new SaveFileDialog();
                dlg.DefaultExt = ".pdf";

                if (dlg.ShowDialog() == true)
                {
                    // The file is written only for a non-empty name. Cancelling the dialog skips
                    // both messages.
                    if (dlg.FileName != null && dlg.FileName.Length > 0)
                    {
                        pdfRenderer.PdfDocument.Save(dlg.FileName);
                        MessageBox.Show("Leakage report has been saved at " + dlg.FileName, "Report Saved", MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                    else
                    {
                        MessageBox.Show("Please provide a file name to proceed.", "Select File", MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                }
            }
            catch (Exception ex)
            {
                objDB.LogError(ex, "rptLeakage", "btnReport_Click", LogonUser);
                MessageBox.Show("There was an error in performing this task.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Sets Verdana as the base font and adds right and centre tab stops at 2cm to the header
        /// and footer styles. It also adds the named styles that CreatePage refers to.
        /// </summary>
        void DefineStyles(MigraDoc.DocumentObjectModel.Document document)
        {
            document.Styles["Normal"].Font.Name = "Verdana";
            document.Styles["Header"].ParagraphFormat.AddTabStop("2cm", TabAlignment.Right);
            document.Styles["Footer"].ParagraphFormat.AddTabStop("2cm", TabAlignment.Center);

            // The "Table" style inherits from Normal and is applied to the claim table by name.
            // Its font ends up as Times New Roman at 9pt.
            MigraDoc.DocumentObjectModel.Style style = document.Styles.AddStyle("Table", "Normal");
            style.Font.Name = "Times New Roman";
            style.Font.Size = 9;
            
            // Create a new style called Reference based on style Normal
            style = document.Styles.AddStyle("Reference", "Normal");
            style.ParagraphFormat.SpaceBefore = "5mm";
            style.ParagraphFormat.SpaceAfter = "5mm";
            style.ParagraphFormat.TabStops.AddTabStop("2cm", TabAlignment.Right);
        }

        /// <summary>
        /// Lays out the whole letter in one section: the title, two side-by-side header frames, the
        /// To block, a nine-column item table, a closing frame and the footer. It catches its own
        /// errors, so btnReport_Click still renders whatever had been added before a failure.
        /// </summary>
        void CreatePage(MigraDoc.DocumentObjectModel.Document document)
        {
            try
            {
                string regType = "";

                // The three radio buttons share one group, so at most one is checked. If none is
                // checked, regType stays empty and "GST Category:" prints with nothing after it.
                if (rdoUnreg.IsChecked == true) //1 - URD - Unregistered
                {
                    regType = "Unregistered";
                }

                if (rdoCompose.IsChecked == true) //2 - CMP - Composition
                {
                    regType = "Composition";
                }

                if (rdoReg.IsChecked == true) //3 - RGD - Registered
                {
                    regType = "Registered";
                }

                // All content goes into this single section, so these margins apply to every page.
                Section section = document.AddSection();

                section.PageSetup.LeftMargin = "1cm";
                section.PageSetup.TopMargin = "1cm";
                
                // Create the title paragraph
                Paragraph paragraph1 = section.AddParagraph();
                paragraph1.AddText("PERFORMA\n\rDETAIL OF EXPIRY/LEAKAGE/BREAKAGE\n\r(GOODS NOT FOR SALE)");
                paragraph1.Format.Font.Size = 10;
                paragraph1.Format.Alignment = ParagraphAlignment.Center;

                // Create the text frame for the address
                TextFrame addressFrame = section.AddTextFrame();
                addressFrame.Height = "4cm";
                addressFrame.Width = "15cm";
                // The firm frame is placed against the left margin and measured from the top of
                // the page, starting 3cm down.
                addressFrame.Left = ShapePosition.Left;
                addressFrame.RelativeHorizontal = RelativeHorizontal.Margin;
                addressFrame.RelativeVertical = RelativeVertical.Page;
                addressFrame.MarginTop = "3cm";

                // Create the text frame for the addressFrame3 (Date)
                TextFrame addressFrame3 = section.AddTextFrame();
                addressFrame3.Height = "4cm";
                addressFrame3.Width = "10cm";
                // The date frame uses the same page-relative 3cm offset but is pinned to the
                // right, so it sits level with the firm frame.
                addressFrame3.Left = ShapePosition.Right;
                addressFrame3.RelativeHorizontal = RelativeHorizontal.Margin;
                addressFrame3.RelativeVertical = RelativeVertical.Page;
                addressFrame3.MarginTop = "3cm";
                // The 5cm inner left margin pushes the text toward the right edge of this 10cm
                // frame.
                addressFrame3.MarginLeft = "5cm";

                // Prints four lines: firm name, address, D.L. No and GST No, each label followed
                // by the setting read in Window_Loaded.
                string cFirmAdd = firmName + "\n\r" + firmAddress + "\n\rD.L. No: " + firmDL + "\n\rGST No: " + GSTNo;
                Paragraph paragraph3 = addressFrame.AddParagraph(cFirmAdd);
                paragraph3.Format.Font.Name = "Verdana";
                paragraph3.Format.Font.Size = 8;

                // The date is today's date in the current culture's short format, so its layout
                // follows the machine's regional settings.
                string cFirmAdd1 = "Date: " + DateTime.Today.ToShortDateString() + "\n\rPhone: " + firmPhone + "\n\rGST Category: " + regType;
                Paragraph paragraph33 = addressFrame3.AddParagraph(cFirmAdd1);
                paragraph33.Format.Font.Name = "Verdana";
                paragraph33.Format.Font.Size = 8;

                TextFrame addressFrame2 = section.AddTextFrame();
                addressFrame2.Height = "5.25cm";
                addressFrame2.Width = "15cm";
                addressFrame2.Left = ShapePosition.Left;
                addressFrame2.RelativeHorizontal = RelativeHorizontal.Margin;
                // This frame is placed relative to the paragraph flow rather than the page, 2.5cm
                // down, to sit below the header frames.
                addressFrame2.RelativeVertical = RelativeVertical.Paragraph;
                addressFrame2.MarginTop = "2.5cm";

                // The To block uses the distributor name and company read in Window_Loaded and
                // ends with the line that introduces the table.
                string sentTo = "To,\n\rM/s " + distName + "\n\r" + distComp + "\n\r\n\rDear Sir,\n\rKindly receive the following goods:\n\r";
                Paragraph paragraph2 = addressFrame2.AddParagraph(sentTo);
                paragraph2.Format.Font.Name = "Verdana";
                paragraph2.Format.Font.Size = 8;

                // Create the table
                Table table = section.AddTable();
                // Assign a style to the table

                table.Style = "Table";

                // Define table borders
                table.Borders.Width = 0.25;
                // The outer left and right borders are 0.5 thick, against 0.25 for the inner
                // lines.
                table.Borders.Left.Width = 0.5;
                table.Borders.Right.Width = 0.5;
                table.Rows.LeftIndent = 0;

                // Create columns within the table
                Column column = table.AddColumn("1cm");
                // Define Alignment for those columns
                column.Format.Alignment = ParagraphAlignment.Center;

                column = table.AddColumn("4cm");
                column.Format.Alignment = ParagraphAlignment.Center;

                column = table.AddColumn("2cm");
                column.Format.Alignment = ParagraphAlignment.Center;

                column = table.AddColumn("1cm");
                column.Format.Alignment = ParagraphAlignment.Center;

                column = table.AddColumn("3cm");
                column.Format.Alignment = ParagraphAlignment.Center;

                column = table.AddColumn("2cm");
                column.Format.Alignment = ParagraphAlignment.Center;

                column = table.AddColumn("2cm");
                column.Format.Alignment = ParagraphAlignment.Center;

                column = table.AddColumn("2cm");
                column.Format.Alignment = ParagraphAlignment.Center;

                column = table.AddColumn("2cm");
                column.Format.Alignment = ParagraphAlignment.Center;

                // Create Header of the table
                Row row = table.AddRow();
                // HeadingFormat makes MigraDoc repeat this row at the top of each page when the
                // table breaks across pages.
                row.HeadingFormat = true;
                row.Format.Alignment = ParagraphAlignment.Center;
                row.Format.Font.Bold = true;

                row.Cells[0].AddParagraph("S.No.");
                row.Cells[0].Format.Alignment = ParagraphAlignment.Center;

                row.Cells[1].AddParagraph("Product Name");
                row.Cells[1].Format.Alignment = ParagraphAlignment.Center;

                row.Cells[2].AddParagraph("Packing");
                row.Cells[2].Format.Alignment = ParagraphAlignment.Center;

                row.Cells[3].AddParagraph("Qty.");
                row.Cells[3].Format.Alignment = ParagraphAlignment.Center;

                row.Cells[4].AddParagraph("Batch No.");
                row.Cells[4].Format.Alignment = ParagraphAlignment.Center;

                row.Cells[5].AddParagraph("Expiry");
                row.Cells[5].Format.Alignment = ParagraphAlignment.Center;

                row.Cells[6].AddParagraph("MRP");
                row.Cells[6].Format.Alignment = ParagraphAlignment.Center;

                row.Cells[7].AddParagraph("Amount");
                row.Cells[7].Format.Alignment = ParagraphAlignment.Center;

                row.Cells[8].AddParagraph("Remark");
                row.Cells[8].Format.Alignment = ParagraphAlignment.Center;
                
                // Applies the same DistID filter as Window_Loaded, so the PDF lists exactly the
                // rows shown in the grid. S.No. counts from 1 in view order.
                if (tblMedsList.Rows.Count > 0) 
                {
                    DataView dv = new DataView(tblMedsList);
                    dv.RowFilter = "DistID=" + DistributorID;

                    for (int i = 0; i < dv.Count; i++)
                    {
                        Row row1 = table.AddRow();
                        row1.Cells[0].AddParagraph((i + 1).ToString());
                        row1.Cells[0].Format.Alignment = ParagraphAlignment.Center;

                        row1.Cells[1].AddParagraph(dv[i]["Product"].ToString());
                        row1.Cells[1].Format.Alignment = ParagraphAlignment.Left;

                        row1.Cells[2].AddParagraph(dv[i]["Packing"].ToString());
                        row1.Cells[2].Format.Alignment = ParagraphAlignment.Center;

                        row1.Cells[3].AddParagraph(dv[i]["Quantity"].ToString());
                        row1.Cells[3].Format.Alignment = ParagraphAlignment.Center;

                        row1.Cells[4].AddParagraph(dv[i]["BatchNo"].ToString());
                        row1.Cells[4].Format.Alignment = ParagraphAlignment.Left;

                        row1.Cells[5].AddParagraph(dv[i]["Expiry"].ToString());
                        row1.Cells[5].Format.Alignment = ParagraphAlignment.Center;

                        // MRP is printed as stored. Only the Amount is computed, and the Remark
                        // cell is always left blank.
                        row1.Cells[6].AddParagraph(dv[i]["mrp"].ToString());
                        row1.Cells[6].Format.Alignment = ParagraphAlignment.Right;

                        // Amount is MRP times Quantity, both converted from their string form. For
                        // example, MRP 12.50 and quantity 4 give 50.00. A value that won't convert
                        // throws, which ends the table at that row and jumps to the catch.
                        decimal mrp = Convert.ToDecimal(dv[i]["mrp"].ToString());
                        int qty = Convert.ToInt32(dv[i]["Quantity"].ToString());
                        decimal amt = mrp * qty;
                        row1.Cells[7].AddParagraph(amt.ToString());
                        row1.Cells[7].Format.Alignment = ParagraphAlignment.Right;
                    }
                }

                // Create the text frame for the address3
                TextFrame addressFrame4 = section.AddTextFrame();
                addressFrame4.Height = "3cm";
                addressFrame4.Width = "20cm";
                addressFrame4.Left = ShapePosition.Left;
                addressFrame4.RelativeHorizontal = RelativeHorizontal.Margin;
                // The closing frame is also placed relative to the paragraph flow, 2cm down, so it
                // follows the table.
                addressFrame4.RelativeVertical = RelativeVertical.Paragraph;
                addressFrame4.MarginTop = "2cm";
                addressFrame4.Top = ShapePosition.Top;

                // The tabs push "(Seal & Signature)" to the right on the same line as the request
                // for the claim letter.
                string cFirmAdd4 = "Thanking you.\n\r\n\rPlease send in your claim letter in two copies to get the receipt.\t\t(Seal & Signature)";
                Paragraph paragraph4 = addressFrame4.AddParagraph(cFirmAdd4);
                
                paragraph4.Format.Font.Name = "Verdana";
                paragraph4.Format.Font.Size = 8;

                // Add the footer text
                Paragraph paragraph5 = section.Footers.Primary.AddParagraph();
                paragraph5.AddText("Document generated by ValneFen from Lanvanix Systems LLP (https://lanvanixsystems.com)");
                paragraph5.Format.Font.Size = 6;
                paragraph5.Format.Alignment = ParagraphAlignment.Center;
            }
            catch (Exception ex)
            {
                // After logging, control returns to btnReport_Click. It renders and offers to save
                // whatever was built before the failure.
                objDB.LogError(ex, "rptLeakage", "CreatePage", LogonUser);
                MessageBox.Show("Error occurred while creating the document.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}
