/*
 * Exports accounting data to files the user picks: SpreadsheetML XML workbooks or CSV tables built
 * from counter DataRows, an ID/description list in a fixed text layout, and per-device
 * account-property files in XML (with a SHA-1 comment appended) or CSV. The dialog-driven entry
 * points and the progress-window thread methods collect column ids, localized headers and rows,
 * then hand them to ExportToFile, WriteToXml, WriteToCsv or the ID-list writer. GetListByIds
 * returns two parallel lists: DataRows, and per-row dictionaries of override values kept aligned
 * by index. The cell writers read each column from the dictionary first and fall back to the row.
 * Write failures are wrapped in ExportException carrying a localized message, which the callers
 * show in a message box or send to the progress window.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml;

using ICSharpCode.Core;
using log4net;

using Fenvevo.Account.Applications.AccountInfo;
using Fenvevo.Account.Applications.AccountInfoExport.Exceptions;
using Fenvevo.Controls;
using Fenvevo.Core.Services.Configuration;
using Fenvevo.Core.Workbench.Views.ViewManager;
using Fenvevo.Data;
using Fenvevo.Device.Applications.CommonDeviceProperties;
using Fenvevo.Versioning;

using AccountInfoDataSet = Fenvevo.Account.Data.AccountInfoData.AccountInfoDataSet;
using AccountInfoMemoryDB = Fenvevo.Account.Data.AccountInfoData.AccountInfoMemoryDB;
using WorkbenchForm = Fenvevo.Core.Workbench.WorkbenchForm;

namespace Fenvevo.Account.Applications.AccountInfoExport {
  using Account = Fenvevo.Account.Data.AccountInfoData.Account;

  /// <summary>
  /// класс для формирования xml - файла на основании полученных данных
  /// </summary>
  public class Export {
    /// <summary>
    /// Shared by every static and instance member of the class; every message here is written at
    /// Debug level, including the logs of exceptions that are rethrown.
    /// </summary>
    internal static ILog logger = LogManager.GetLogger( "fenvevo.log" );
    /// <summary>
    /// The numeric values do not match the save dialog's FilterIndex, which is 1-based. Callers map
    /// index 1 to XML and 2 to CSV themselves, or pick the type from the file extension.
    /// </summary>
    public enum ExportType {

      XML = 0,
      CSV = 1
    };
    /// <summary>
    /// Chooses how GetListByIds orders its rows. Default sorts by a key computed from each row's
    /// ACCOUNT_ID. CurrentOrder sorts by the position of each row's primary ID in the caller's ids
    /// list.
    /// </summary>
    public enum AccountingSortOrder {

      Default = 0,
      CurrentOrder = 1,
    };

    /// <summary>
    /// Добавляет к пути контрольную сумму будущего файла в виде комментария
    /// </summary>
    /// <param name="filePath"></param>
    public static void AddChecksum(string filePath)
    {
      // The hash is taken from the file as it stands before the comment is added, so the comment
      // is not part of the hashed bytes.
      string checkSum = CalculateChecksum(filePath);

      XmlDocument doc = new XmlDocument();
      // The using block closes the read stream before doc.Save reopens the same path for writing.
      using (var fs = new FileStream(filePath, FileMode.Open, FileAccess.Read))
        doc.Load(fs);
      var root = doc.DocumentElement;
      XmlComment comment = doc.CreateComment(checkSum);
      // The comment is appended to the document node, not to the root element, so it lands after
      // the root's closing tag at the very end of the file.
      doc.AppendChild(comment);
      doc.Save(filePath);
    }

    /// <summary>
    /// Вычисляет контрольную сумму
    /// </summary>
    /// <param name="filePath"></param>
    /// <returns>контрольная сумма</returns>
    private static string CalculateChecksum(string filePath)
    {
      // The whole file is read into memory, so memory use grows with the size of the export.
      return CalculateChecksum(File.ReadAllBytes(filePath));
    }

    /// <summary>
    /// Вычисляет контрольную сумму
    /// </summary>
    /// <param name="data"></param>
    /// <returns>контрольная сумма</returns>
    private static string CalculateChecksum(byte[] data)
    {
      // A SHA-1 digest is 20 bytes. BitConverter renders it as 20 hyphen-separated uppercase hex
      // pairs, such as "0A-1B-…", and removing the hyphens leaves a 40-character hex string.
      SHA1CryptoServiceProvider sha1 = new SHA1CryptoServiceProvider();
      return BitConverter.ToString(sha1.ComputeHash(data)).Replace("-", String.Empty);
    }
    /// <summary>
    /// Column ids for the AccountingInformation export. Each id is both the key looked up in the
    /// override dictionary or the DataRow and the key passed to LocalizeManager for the header
    /// text. GetListByIds supplies MODEL_NAME, IP_ADDRESS and HOST_NAME as overrides; the other
    /// columns must exist in the counter table.
    /// </summary>
    public static string[] ExportAccountInformation =
    {
      "MODEL_NAME",
      "IP_ADDRESS",
      "HOST_NAME",

      "ACCOUNT_ID",
      "ACCOUNT_NAME",

      // simple mode coulmns
      "PRINT_TOTAL",
      "COPY_TOTAL",
      "SCAN_TOTAL",

      // flat mode coulmns
      "PRINT_FULLCOLOR",
      "PRINT_SINGLECOLOR",
      "PRINT_MONOCOLOR",

      "COPY_FULLCOLOR",
      "COPY_SINGLECOLOR",
      "COPY_MONOCOLOR",

      "FAX_RECEIVE",

      "SCAN_COPY",
      "SCAN_FAX",
      "SCAN_OTHER",

      "FAX_TRANSMISSION_PAGES",
      "FAX_TRANSMISSION_TIME",

      "UPDATED"
    };
    /// <summary>
    /// Column ids accepted for the AccountProperties export. The lowercase counter keys are the
    /// same keys GetListByIds copies from Account objects into the override dictionaries.
    /// </summary>
    public static string[] ExportAccountProperties =
    {
      "ACCOUNT_ID",
      "ACCOUNT_NAME",

      "printTotalR",
      "printFullColorR",
      "printSingleColorR",

      "copyTotalR",
      "copyFullColorR",
      "copySinglecolorR",

      "scanTotalR",
      "scanOtherR",

      "fAXTransmissionR",
      "fAXTransmissionPortR",
      };

    /// <summary>
    /// Column ids for the CounterInformation export: the account-information set plus the
    /// full-color level, paper-size, duplex and combine counters. Each id must be a column of the
    /// counter table or a key of the override dictionary.
    /// </summary>
    public static string[] ExportCounterInformation =
    {
      "MODEL_NAME",
      "IP_ADDRESS",
      "HOST_NAME",

      "ACCOUNT_ID",
      "ACCOUNT_NAME",

      // simple mode coulmns
      "PRINT_TOTAL",
      "COPY_TOTAL",
      "SCAN_TOTAL",

      // flat mode coulmns
      "PRINT_FULLCOLOR",
      "PRINT_FULLCOLOR_LEVEL1",
      "PRINT_FULLCOLOR_LEVEL2",
      "PRINT_FULLCOLOR_LEVEL3",
      "PRINT_SINGLECOLOR",
      "PRINT_MONOCOLOR",

      "COPY_FULLCOLOR",
      "COPY_FULLCOLOR_LEVEL1",
      "COPY_FULLCOLOR_LEVEL2",
      "COPY_FULLCOLOR_LEVEL3",
      "COPY_SINGLECOLOR",
      "COPY_MONOCOLOR",

      "FAX_RECEIVE",

      "SCAN_COPY",
      "SCAN_FAX",
      "SCAN_OTHER",

      "FAX_TRANSMISSION_PAGES",
      "FAX_TRANSMISSION_TIME",

      "PS_1",
      "PS_2",
      "PS_3",
      "PS_4",
      "PS_5",
      "PS_OTHER",

      "DUPLEX_1_SIDED",
      "DUPLEX_2_SIDED",

      "COMBINE_2_IN_1",
      "COMBINE_4_IN_1",
      "COMBINE_NONE",

      "UPDATED"
    };
    
    /// <summary>
    /// Only the two identifying columns, ID and name.
    /// </summary>
    public static string[] ExportAccountIDlist =
    {
      "ACCOUNT_ID",
      "ACCOUNT_NAME"
    };

    /// <summary>
    /// The static ExportAccountingInformation accepts only AccountingInformation and
    /// CounterInformation, and ExportAccountingProperties accepts only AccountProperties. Any other
    /// value makes them return without writing, and the dialog version returns before showing the
    /// dialog.
    /// </summary>
    public enum AccountingDataExportType {

      AccountID = 0,
      AccountingInformation = 1,
      CounterInformation = 2,
      AccountProperties = 3,
    }


    /// <summary>
    /// типы файлов с последним расширением
    /// </summary>
    public static string GetXmlFilter () {
      // Callers join this filter and the CSV filter with "|". Each resource string must therefore
      // be a complete description|pattern pair, so that filter index 1 is XML and index 2 is CSV.
      return ResourceService.GetString( "xml_file_filter" );
    }

    /// <summary>
    /// типы файлов с последним расширением
    /// </summary>
    public static string GetCsvFilter () {
      return ResourceService.GetString( "csv_file_filter" );
    }
    /// <summary>
    /// название таблицы для сохранения в xml
    /// </summary>
    private const string name = "AccountList";
    /// <summary>
    /// фильтр пользовательского выбора целевого файла
    /// </summary>
    private const string sourceFileFilter = "MsXmlCsvAllFileFilter";


    /// <summary>
    /// Root element of the account-properties XML. Each exported account becomes an AccountValue
    /// child, and each counter becomes a child element that holds its value in a "value" attribute.
    /// </summary>
    private const string XML_MAIN_SECTION = "DeviceAccountsList_v5_2";
    private const string XML_ACCOUNT_VALUE = "AccountValue";
    private const string XML_VALUE = "value";
    private const string XML_ACCOUNT_ID = "AccountID";
    private const string XML_ACCOUNT_NAME = "AccountName";

    /// <summary>
    /// Written only when LocaleChecker reports a Japanese, Chinese or Korean locale, both as an XML
    /// element and as a CSV column.
    /// </summary>
    private const string XML_ACCOUNT_SUB_NAME = "AccountSubName";
    private const string XML_PRINT_TOTAL = "PrintTotalR";
    private const string XML_PRINT_FULL_COLOR = "PrintFullColorR";
    private const string XML_PRINT_SINGLE_COLOR = "PrintSingleColorR";
    private const string XML_COPY_TOTAL = "CopyTotalR";
    private const string XML_COPY_FULL_COLOR = "CopyFullColorR";
    private const string XML_COPY_SINGLE_COLOR = "CopySinglecolorR";
    private const string XML_SCAN_TOTAL = "ScanTotalR";
    private const string XML_SCAN_OTHER = "ScanOtherR";
    private const string XML_FAX_TRANSMISSION = "FAXTransmissionR";
    private const string XML_FAX_TRANSMISSION_PORT = "FAXTransmissionPortR";
    private const string XML_TOTAL_COUNTER = "TotalCounter";
    /// <summary>
    /// конструктор для последующего обращения к методам
    /// </summary>
    private Export () {
    }

    /// <summary>
    /// предоставляет доступ к объекту данного класса
    /// </summary>
    public static Export Instance {
      // The instance is created on first read and then reused, so acclstColumnIds keeps any change
      // made to it across exports.
      get {
        if ( instance == null ) {
          instance = new Export();
        }
        return instance;
      }
    }
    private static Export instance;

    #region export current view

    /// <summary>
    /// Header row of WriteToCsv, in the same order as the values it writes for each account.
    /// Because it lives on the singleton, the AccountSubName column that WriteToCsv inserts at
    /// index 2 stays there for later exports.
    /// </summary>
    private List<string> acclstColumnIds = new List<string>( new string[] { "AccountID", "AccountName","PrintTotalR", "PrintFullColorR", "PrintSingleColorR", "CopyTotalR", "CopyFullColorR", "CopySinglecolorR", "ScanTotalR", "ScanOtherR", "FAXTransmissionR", "FAXTransmissionPortR" } );
    /// <summary>
    /// With allColumns true, exports every available column of a freshly generated table; with
    /// false, only the visible columns and the rows currently viewed. Errors are shown to the user
    /// and never propagate.
    /// </summary>
    internal void ExportCurrentView (bool allColumns)
    {
      using(var saveDialog = new System.Windows.Forms.SaveFileDialog())
      {
      if ( allColumns ) {
        saveDialog.Title = ResourceService.GetString( "export_list_csv_xml_title" );
      }
      else {
        saveDialog.Title = ResourceService.GetString( "export_view_csv_xml_title" );
      }

      // FilterIndex is 1-based, and setting it to 0 leaves the first filter (XML) selected. The
      // switch below depends on this filter order.
      saveDialog.Filter = GetXmlFilter() + "|" + GetCsvFilter();
      saveDialog.FilterIndex = 0;
      saveDialog.RestoreDirectory = true;

      if ( saveDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK ) {
        ExportType selectedType = ExportType.XML;
        // Index 1 gives XML and 2 gives CSV. Any other index returns silently without writing a
        // file or showing a message.
        switch ( saveDialog.FilterIndex ) {
          case 1: // xml
            selectedType = ExportType.XML;
            break;
          case 2: // csv
            selectedType = ExportType.CSV;
            break;
          default:
            return;
        }
        try {
          List<String> columnIds = null;
          #region get list of the columns
          if ( allColumns ) {
            columnIds = new List<string>( AccountInfo.AccountInfo.Instance.AvailableColumnIds );
          }
          else {
            columnIds = new List<string>( AccountInfo.AccountInfo.Instance.Columns );
          }
          // Drops icon, device ID and management columns, which have no exportable text.
          // List.Remove does nothing when the id is absent, so the same code serves both column
          // sets.
          columnIds.Remove( "ACCOUNT_STATUS_ICON" );
          columnIds.Remove( "DEVICE_STATUS_ICON" );
          columnIds.Remove( "DEVICE_ID" );
          columnIds.Remove( "MANAGE" );
          #endregion

          #region get column headers
          // Both writers enumerate this dictionary for the header and again for every row, so
          // headers and cells follow the same order. A duplicate column id would make Add throw,
          // and that would surface as the unknown-error message.
          Dictionary<string, string> columns = new Dictionary<string, string>();
          foreach ( var column in columnIds ) {
            columns.Add( column, LocalizeManager.GetLocalized( column ) );
          }
          #endregion

          #region get data set
          // Every element of either list must be a DataRowView, because GetDataRowList casts each
          // element before taking its Row.
          IList list = null;
          if ( allColumns ) {
            list = AccountInfo.AccountInfo.Instance.GenerateCurrentTableWithAllColumns();
          }
          else {
            // current view
            list = AccountInfo.AccountInfo.Instance.ViewingAccountsList;
          }
          var dataRows = GetDataRowList( list );
          #endregion

          // No override list is passed here, so every cell comes straight from its DataRow. The
          // current view name becomes the worksheet name, which only the XML writer uses.
          ExportToFile( selectedType, saveDialog.FileName, dataRows, columns, GetCurrentViewName() );

          // Right-to-left UI cultures get a right-aligned, RTL-reading message box; other cultures
          // get the plain form.
          if ( CultureInfo.CurrentUICulture.TextInfo.IsRightToLeft )
            MessageBox.Show( ResourceService.GetString( "export_to_file_success" ), Configuration.ProductLabel,
               MessageBoxButtons.OK,
               MessageBoxIcon.Asterisk,
               MessageBoxDefaultButton.Button1,
               MessageBoxOptions.RightAlign | MessageBoxOptions.RtlReading );
          else
            MessageBox.Show( ResourceService.GetString( "export_to_file_success" ), Configuration.ProductLabel,
               MessageBoxButtons.OK,
               MessageBoxIcon.Asterisk );
        }
        catch ( Exception x ) {
          // ExportException messages are already localized for the user, and any other exception
          // is replaced by the generic unknown-error text. For an XML failure, ExportToXML has
          // already shown its own export_to_file_error box before rethrowing, so the user sees two
          // boxes.
          string message = x is ExportException ?
            x.Message : ResourceService.GetString( "exp_mes_unknown_error" );
          Export.logger.Debug( "Export(Accounting)->ExportCurrentView() Exception catch: ", x );

          if ( CultureInfo.CurrentUICulture.TextInfo.IsRightToLeft )
            MessageBox.Show( message, Configuration.ProductLabel,
               MessageBoxButtons.OK,
               MessageBoxIcon.Hand,
               MessageBoxDefaultButton.Button1,
               MessageBoxOptions.RightAlign | MessageBoxOptions.RtlReading );
          else
            MessageBox.Show( message, Configuration.ProductLabel,
               MessageBoxButtons.OK,
               MessageBoxIcon.Hand );
        }
      }
      }
    }
    #endregion

    #region Export Account, counter and account properties
    /// <summary>
    /// Picks the column set and dialog title from the export type and returns before showing a
    /// dialog for any other type. It then exports every id in the current view scope, with device
    /// data and the Default sort order.
    /// </summary>
    internal void ExportAccountingInformation (AccountingDataExportType dataExportType)
    {
        using(var saveDialog = new System.Windows.Forms.SaveFileDialog())
        {
            List<string> columns = null;
            if ( dataExportType == AccountingDataExportType.AccountingInformation ) {
                columns = new List<string>( ExportAccountInformation );
                saveDialog.Title = ResourceService.GetString( "export_account_information_to_csv_xml_title" );
            }
            else if ( dataExportType == AccountingDataExportType.CounterInformation ) {
                columns = new List<string>( ExportCounterInformation );
                saveDialog.Title = ResourceService.GetString( "export_counter_information_to_csv_xml_title" );
            }
            else {
                return;
            }


            // Same filter layout as ExportCurrentView, so FilterIndex 1 means XML and 2 means CSV.
            saveDialog.Filter = GetXmlFilter() + "|" + GetCsvFilter();
            saveDialog.FilterIndex = 0;
            saveDialog.RestoreDirectory = true;

            if ( saveDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK ) {
                ExportType selectedType = ExportType.XML;
                switch ( saveDialog.FilterIndex ) {
                    case 1: // xml
                        selectedType = ExportType.XML;
                        break;
                    case 2: // csv
                        selectedType = ExportType.CSV;
                        break;
                    default:
                        return;
                }
                try {
                    #region get column headers
                    // An empty localized header is later replaced by the column id inside the
                    // writers.
                    Dictionary<string, string> columnHeaders = new Dictionary<string, string>();
                    foreach ( var column in columns ) {
                        columnHeaders.Add( column, LocalizeManager.GetLocalized( column ) );
                    }
                    #endregion

                    #region get data set
                    // get all ids 
                    bool deviceInformation = true;
                    // In the accounts manager view the ids are account IDs, and elsewhere they are
                    // device IDs. The flag tells GetListByIds whether to match the ids against
                    // ACCOUNT_ID or DEVICE_ID.
                    if (Fenvevo.Core.Workbench.WorkbenchForm.Instance.ActiveManagerView.ViewId.StartsWith("Account|AccountInfo_MV_Accounts"))
                    {
                        deviceInformation = false;
                    }
                    List<string> ids = Fenvevo.Account.Applications.AccountInfo.AccountInfo.Instance.AllIds;

                    List< System.Collections.Generic.Dictionary<string,object>> alternativeList = null;
                    // This overload passes a null idOf, so every row whose primary ID is in ids is
                    // kept and sorted in Default order.
                    System.Collections.ArrayList dataRows = GetListByIds( ids,deviceInformation, out alternativeList);
                    #endregion

                    // alternativeList is index-aligned with dataRows. Its MODEL_NAME, IP_ADDRESS
                    // and HOST_NAME entries override row columns of the same name.
                    ExportToFile( selectedType, saveDialog.FileName, dataRows, columnHeaders, alternativeList, GetCurrentViewName() );

                    if ( CultureInfo.CurrentUICulture.TextInfo.IsRightToLeft )
                        MessageBox.Show( ResourceService.GetString( "export_to_file_success" ), Configuration.ProductLabel,
                           MessageBoxButtons.OK,
                           MessageBoxIcon.Asterisk,
                           MessageBoxDefaultButton.Button1,
                           MessageBoxOptions.RightAlign | MessageBoxOptions.RtlReading );
                    else
                        MessageBox.Show( ResourceService.GetString( "export_to_file_success" ), Configuration.ProductLabel,
                           MessageBoxButtons.OK,
                           MessageBoxIcon.Asterisk );
                }
                catch ( Exception x ) {
                    string message = x is ExportException ?
                      x.Message : ResourceService.GetString( "exp_mes_unknown_error" );
                    Export.logger.Debug( "Export(Accounting)->ExportAccountingInformation() Exception catch: ", x );

                    if ( CultureInfo.CurrentUICulture.TextInfo.IsRightToLeft )
                        MessageBox.Show( message, Configuration.ProductLabel,
                           MessageBoxButtons.OK,
                           MessageBoxIcon.Hand,
                           MessageBoxDefaultButton.Button1,
                           MessageBoxOptions.RightAlign | MessageBoxOptions.RtlReading );
                    else
                        MessageBox.Show( message, Configuration.ProductLabel,
                           MessageBoxButtons.OK,
                           MessageBoxIcon.Hand );
                }
            }
        }
    }

    /// <summary>
    /// The XML declaration has to be the first child because XmlDocument accepts it only before the
    /// root element. The declaration carries no encoding, and Save writes the encoding of the
    /// writer it uses.
    /// </summary>
    private void CreateDocument(string targetFilePath, XmlDocument document,
                                      List<Account> accounts, List<string> ids) {
      XmlDeclaration root = document.CreateXmlDeclaration("1.0", null, null);
      document.AppendChild(root);
      XmlElement mainBaseElement = CreateBaseElement(document, accounts, ids);
      document.AppendChild(mainBaseElement);    }

    /// <summary>
    /// Walks accounts in their stored order, not in ids order, and emits one AccountValue for each
    /// account whose ID is in ids. Accounts not in ids are skipped, and an id with no matching
    /// account produces nothing.
    /// </summary>
    private XmlElement CreateBaseElement(XmlDocument document,List<Account> accounts, List<string> ids)
    {
      XmlElement xmlMainSection = document.CreateElement(XML_MAIN_SECTION);
      XmlElement accountValue = null;
      foreach(Account account in accounts)
      {
        if(ids.Contains(account.AccountID))
        {
            accountValue = document.CreateElement(XML_ACCOUNT_VALUE);
            AddElement(XML_ACCOUNT_ID, account.AccountID, accountValue, document);
            AddElement(XML_ACCOUNT_NAME, account.AccountName, accountValue, document);
            // The sub-name is inserted right after the name, matching the column position
            // WriteToCsv uses for the same locale.
            if ( LocaleChecker.IsJapanChineseKorean )
                AddElement(XML_ACCOUNT_SUB_NAME, account.AccountSubName, accountValue, document);
            AddElement(XML_PRINT_TOTAL, account.PrintTotalR, accountValue, document);
            AddElement(XML_PRINT_FULL_COLOR, account.PrintFullColorR, accountValue, document);
            AddElement(XML_PRINT_SINGLE_COLOR, account.PrintSingleColorR, accountValue, document);
            AddElement(XML_COPY_TOTAL, account.CopyTotalR, accountValue, document);
            AddElement(XML_COPY_FULL_COLOR, account.CopyFullColorR, accountValue, document);
            AddElement(XML_COPY_SINGLE_COLOR, account.CopySinglecolorR, accountValue, document);
            AddElement(XML_SCAN_TOTAL, account.ScanTotalR, accountValue, document);
            AddElement(XML_SCAN_OTHER, account.ScanOtherR, accountValue, document);
            AddElement(XML_FAX_TRANSMISSION, account.FAXTransmissionR, accountValue, document);
            AddElement(XML_FAX_TRANSMISSION_PORT, account.FAXTransmissionPortR, accountValue, document);
            // An account ID that appears twice in accounts produces two AccountValue elements.
            xmlMainSection.AppendChild(accountValue);
      }
    }
      return xmlMainSection;
    }
    
    /// <summary>
    /// Stores the value as a "value" attribute instead of element text. XmlDocument escapes quotes,
    /// ampersands and angle brackets in attribute values when it saves.
    /// </summary>
    private void AddElement(string name, string value, XmlElement child, XmlDocument document)
    {
      XmlElement element = document.CreateElement(name);
      XmlAttribute attribute = document.CreateAttribute(XML_VALUE);
      attribute.Value = value;
      element.Attributes.Append(attribute);
      child.AppendChild(element);
    }

    /// <summary>
    /// Builds the document in memory, saves it, then lets AddChecksum reload it and append the
    /// SHA-1 comment. Failures while building happen outside the try and propagate unwrapped.
    /// Failures in saving or checksumming become ExportException with the write-access message.
    /// </summary>
    private void WriteToXml(string targetFilePath, List<Account> accounts, List<string> ids)
    {
      XmlDocument document = new XmlDocument();

      CreateDocument(targetFilePath, document, accounts, ids);

      try {
        document.Save(targetFilePath);
        Export.AddChecksum(targetFilePath);

      }

      catch (IOException ex) {
        logger.Debug("Export(Accounting)->ExportToXML IOException (trying to open file for writing)", ex);
        throw new ExportException(ResourceService.GetString("exp_mes_write_access_deny"), ex);

      }
      catch (Exception ex) {
        logger.Debug("Export(Accounting)->ExportToXML Exception (trying to open file for writing)", ex);
        throw new ExportException(ResourceService.GetString("exp_mes_write_access_deny"), ex);
      }

    }

    /// <summary>
    /// Writes one line per matching account with a fixed comma separator, unlike ExportToCSV, which
    /// uses the culture's list separator. Rows follow the order of ids: each id scans all accounts,
    /// so the work is ids × accounts, and an id listed twice is written twice.
    /// </summary>
    private void WriteToCsv(string targetFilePath, List<Account> accounts, List<string> ids)
    {
      string Separator = ",";

      try {
        using (System.IO.StreamWriter mStream =
            new System.IO.StreamWriter(targetFilePath, false, System.Text.Encoding.UTF8)) {
        // Index 2 puts AccountSubName right after AccountName, matching where tempString appends
        // the sub-name. The Contains check keeps repeated exports from inserting it again.
        if((LocaleChecker.IsJapanChineseKorean)&&(!acclstColumnIds.Contains(XML_ACCOUNT_SUB_NAME)))
              acclstColumnIds.Insert(2,XML_ACCOUNT_SUB_NAME);

        #region header

        // The separator goes only between names, so a header of n columns has n − 1 commas and no
        // trailing comma.
        for ( int i = 0; i < acclstColumnIds.Count; i++ ) {
          mStream.Write( acclstColumnIds[i] );
          if ( i < acclstColumnIds.Count - 1 ) {
            mStream.Write( Separator );
          }
        }
        mStream.WriteLine();
        #endregion
        #region Write Other Columns
        // For example, ids ["B","A"] writes B's line before A's, whatever order the accounts list
        // has.
        for ( int k = 0; k < ids.Count; k++ ) {
          foreach( Fenvevo.Account.Data.AccountInfoData.Account account in accounts)
          {
          if ( ids[k] == account.AccountID ) {
           System.Text.StringBuilder tempString = new System.Text.StringBuilder();
           System.Text.StringBuilder tempString2 = new System.Text.StringBuilder();
            tempString.Append(account.AccountID + Separator);
            // Only the name and sub-name are quoted. A null name becomes an empty quoted field,
            // and embedded quotes are doubled, so ab"c is written as "ab""c".
            tempString.Append("\"" + (account.AccountName ?? "").Replace("\"", "\"\"") + "\"" + Separator);
            if (LocaleChecker.IsJapanChineseKorean)
                tempString.Append("\"" + (account.AccountSubName ?? "").Replace("\"", "\"\"") + "\"" + Separator);

            // The ID and counter values are written unquoted. The last counter has no trailing
            // separator, so each line has as many fields as the header.
            tempString2.Append(account.PrintTotalR + Separator);
            tempString2.Append(account.PrintFullColorR + Separator);
            tempString2.Append(account.PrintSingleColorR + Separator);
            tempString2.Append(account.CopyTotalR + Separator);
            tempString2.Append(account.CopyFullColorR + Separator);
            tempString2.Append(account.CopySinglecolorR + Separator);
            tempString2.Append(account.ScanTotalR + Separator);
            tempString2.Append(account.ScanOtherR + Separator);
            tempString2.Append(account.FAXTransmissionR + Separator);
            tempString2.Append(account.FAXTransmissionPortR);
            mStream.Write(tempString.ToString() + tempString2.ToString());
            mStream.WriteLine();
          }
        }
        }
        #endregion
        mStream.Close();
        }
      }
      #region catch (Exception ex)
      catch (IOException ex) {
        // Both handlers map any failure, including one raised while writing lines, to the
        // write-access message.
        logger.Debug("Export(Accounting)->WriteToCsv IOException (trying to open file for writing)", ex);
        throw new ExportException(ResourceService.GetString("exp_mes_write_access_deny"), ex);

      }
      catch (Exception ex) {
        logger.Debug("Export(Accounting)->WriteToCsv Exception (trying to open file for writing)", ex);
        throw new ExportException(ResourceService.GetString("exp_mes_write_access_deny"), ex);
      }
    #endregion

    }

    /// <summary>
    /// Loads the account objects of the device identified by idOf, then writes XML or CSV for the
    /// accounts in ids, choosing the format by a case-insensitive extension check. Any other
    /// extension, or any type other than AccountProperties, returns without writing anything.
    /// Exceptions are logged and rethrown unchanged.
    /// </summary>
    public static void ExportAccountingProperties(List<string> ids, String idOf, bool isDevice,
        string fileName, AccountingDataExportType dataExportType)
    {
      try {
        List<string> columns = new List<string>();
        List<Account> accounts = new List<Account>();

        // The device lookup runs before the type check, so a failing lookup throws even for a type
        // that would otherwise have returned early.
        accounts = AccountInfoMemoryDB.GetDeviceAccountObject(idOf, false, false).AccountsCounters;
        if ( dataExportType == AccountingDataExportType.AccountProperties ) {
          columns = new List<string>( ExportAccountProperties );
        }
        else {
          return;
        }

        // The format comes from the file name alone; the XML writer also appends the checksum
        // comment, and the CSV writer does not.
        if ( fileName.ToLower().EndsWith( ".xml" ) ) {
            Export.Instance.WriteToXml( fileName, accounts, ids );
        }
        else if ( fileName.ToLower().EndsWith( ".csv" ) ) {
            Export.Instance.WriteToCsv(fileName, accounts, ids);
        }
      }
      catch ( Exception ex ) {
        Export.logger.Debug( "Export(Accounting)->ExportAccountingInformation(2) Exception catch: ", ex );
        throw;
      }
    }
    #endregion

    #region export Account ID
    /// <summary>
    /// Only the CSV filter is offered and FilterIndex is never checked, so any accepted file name
    /// gets the ID-list layout, whatever its extension.
    /// </summary>
    internal void ExportAccountIDList ()
    {
      using(System.Windows.Forms.SaveFileDialog saveDialog = new System.Windows.Forms.SaveFileDialog())
      {
      saveDialog.Title = ResourceService.GetString("export_account_id_list_to_csv_xml_title");

      saveDialog.Filter = GetCsvFilter();
      saveDialog.FilterIndex = 0;
      saveDialog.RestoreDirectory = true;

      if ( saveDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK ) {
        try {
          #region get data set
          // get all ids
          bool deviceInformation = true;
          // Same view test as ExportAccountingInformation: ids are matched against ACCOUNT_ID in
          // the accounts view and against DEVICE_ID elsewhere.
          if(Fenvevo.Core.Workbench.WorkbenchForm.Instance.ActiveManagerView.ViewId.StartsWith("Account|AccountInfo_MV_Accounts"))
          {
            deviceInformation = false;
          }
          List<string> ids = Fenvevo.Account.Applications.AccountInfo.AccountInfo.Instance.AllIds;

          // Maps each account ID to the first name found for it, so the output has one line per
          // distinct account ID.
          Dictionary<string, string> accountIDs = GetAccountNames( ids, deviceInformation);
          #endregion

          // The writer removes an "OTHER" key from this dictionary before writing.
          Export.ExportAccountIDListInKXDriverFormat( accountIDs, saveDialog.FileName );

          if ( CultureInfo.CurrentUICulture.TextInfo.IsRightToLeft )
            MessageBox.Show( ResourceService.GetString( "export_to_file_success" ), Configuration.ProductLabel,
               MessageBoxButtons.OK,
               MessageBoxIcon.Asterisk,
               MessageBoxDefaultButton.Button1,
               MessageBoxOptions.RightAlign | MessageBoxOptions.RtlReading );
          else
            MessageBox.Show( ResourceService.GetString( "export_to_file_success" ), Configuration.ProductLabel,
               MessageBoxButtons.OK,
               MessageBoxIcon.Asterisk );
        }
        catch ( Exception x ) {
          // Same message choice as the other dialog exports: the ExportException text if present,
          // otherwise the generic unknown-error resource.
          string message = x is ExportException ?
            x.Message : ResourceService.GetString( "exp_mes_unknown_error" );
          Export.logger.Debug( "Export(Accounting)->ExportCurrentView() Exception catch: ", x );

          if ( CultureInfo.CurrentUICulture.TextInfo.IsRightToLeft )
            MessageBox.Show( message, Configuration.ProductLabel,
               MessageBoxButtons.OK,
               MessageBoxIcon.Hand,
               MessageBoxDefaultButton.Button1,
               MessageBoxOptions.RightAlign | MessageBoxOptions.RtlReading );
          else
            MessageBox.Show( message, Configuration.ProductLabel,
               MessageBoxButtons.OK,
               MessageBoxIcon.Hand );
        }
      }
    }
    }
    #endregion

    #region export driver management format
    /// <summary>
    /// export account IDs list from key value pair (not GUI!)
    /// </summary>
    /// <param name="accountIDs"></param>
    /// <param name="fileName"></param>
    public static void ExportAccountIDListInKXDriverFormat( Dictionary<string, string> accountIDs, string fileName ) {
      #region workaround device other to return comment
      // Workarund Other Device ID -> return comment
      foreach ( string pID in accountIDs.Keys ) {
        // Removes the first key that equals "OTHER" regardless of case, and it removes it from the
        // caller's dictionary. The break must follow the Remove, because changing a Dictionary
        // while its Keys are being enumerated makes the next step of the loop throw
        // InvalidOperationException.
        if ( pID.ToUpper() == "OTHER" ) {
          // found "other ID"
          accountIDs.Remove( pID );
          break;

        }
      }
      #endregion
      #region Write to file
      try {
        System.IO.StreamWriter mStream = null;
        // The stream is opened in its own try, so failure to open the file reports the
        // write-access message, while failures later in writing fall to the outer handler's
        // unknown-error message.
        try {
          mStream = new System.IO.StreamWriter( fileName, false, System.Text.Encoding.UTF8 );
        }
        #region catch (Exception ex)
        catch ( IOException ex ) {
          Export.logger.Debug( "Export(Accounting)->ExportAccountIDListInKXDriverFormat IOException (trying to open file for writing)", ex );
          throw new ExportException( ResourceService.GetString( "exp_mes_write_access_deny" ), ex );

        }
        catch ( Exception ex ) {
          Export.logger.Debug( "Export(Accounting)->ExportAccountIDListInKXDriverFormat Exception (trying to open file for writing)", ex );
          throw new ExportException( ResourceService.GetString( "exp_mes_write_access_deny" ), ex );
        }
        #endregion

        // The using block disposes the stream even if a write below throws.
        using ( mStream ) {
        StringBuilder sb = new StringBuilder( 1000 );

        // identifier
        if ( Fenvevo.Core.Services.Configuration.Configuration.Oem )
          mStream.Write( "Network Print Monitor," );
        else
          mStream.Write( "JALROVIK Net Viewer," );
        // The layout is an identifier line ending in a comma, a version line, two empty lines, a
        // "Management Codes:,N" line, a "Description,Code" header, then one line per code. With
        // two codes N is 2, because the count is taken after the OTHER entry has been removed.
        mStream.Write( mStream.NewLine );

        // performance version
        mStream.Write( VersionProvider.AssemblyInformationalVersion );
        mStream.Write( mStream.NewLine );
        
        // management code
        mStream.Write( mStream.NewLine );
        
        // comment
        mStream.Write( mStream.NewLine );

        // number of management codes
        mStream.Write( "Management Codes:," + accountIDs.Count.ToString() );
        mStream.Write( mStream.NewLine );

        // header
        mStream.Write( "Description,Code" );
        mStream.Write( mStream.NewLine );

        // body
        NaturalComparer nc = new NaturalComparer();
        // The keys are copied into a list so they can be sorted with NaturalComparer; the
        // dictionary itself has no defined order.
        List<string> sortedKeys = new List<string>();
        foreach (var pair in accountIDs )
        {
          sortedKeys.Add( pair.Key );
        }
        // The cast selects the List.Sort overload that takes an IComparer<string>.
        sortedKeys.Sort( ( IComparer<string> )nc );

        String description = String.Empty;
        foreach(string ID in sortedKeys) {
          accountIDs.TryGetValue( ID, out description );
          // Both fields are quoted with an apostrophe right after the opening quote, and only the
          // description has its quotes doubled. For example, description Sales "A" with code 0012
          // is written as "'Sales ""A""","'0012". A null description throws here and is reported
          // as an unknown error.
          mStream.Write(String.Format("\"'{0}\",\"'{1}\"", description.Replace( "\"", "\"\"" ), ID));
          mStream.Write( mStream.NewLine );
        }
        mStream.Close();
        }
      }
      #region catch (Exception ex)
      catch ( Exception ex ) {
        // An ExportException from the open step passes through with its write-access message.
        // Anything else is wrapped with the unknown-error message.
        if(ex is ExportException) {
          Export.logger.Debug("Export(Accounting)->ExportAccountIDListInKXDriverFormat Rethrow exception ", ex);
          throw ex;
        }
        else {
          Export.logger.Debug("Export(Accounting)->ExportAccountIDListInKXDriverFormat Exception catch ", ex);
          throw new ExportException( ResourceService.GetString( "exp_mes_unknown_error" ), ex );
        }
      }
      #endregion
      #endregion
    }

    /// <summary>
    /// export account IDs list from key value pair with progress bar (not GUI!)
    /// </summary>
    /// <param name="accountIDs"></param>
    /// <param name="fileName"></param>
    static public void ExportAccountIDListInKXDriverFormatWithProgressBar( Dictionary<string, string> accountIDs, string fileName ) {
      // The dictionary passed to CreateProgress becomes prms[0] and the AddParameter value becomes
      // prms[1]. The thread method casts them in that order, so both sides must change together.
      LoadingWindow progress = LoadingWindow.CreateProgress( LocalizeManager.GetLocalized( "caption_exporting" ), true, false,
                       new ProgressRoutineDelegateParams( ExportAccountIDListInKXDriverFormatThreadMethod ),
                       accountIDs );

      progress.AddParameter( fileName );
      progress.EnanleDetails = true;
      progress.ShowDialog();
    }

    /// <summary>
    /// ThreadMethod used for export account id list in case of kx driver format
    /// </summary>
    /// <param name="progSender"></param>
    /// <param name="prms"></param>
    static private void ExportAccountIDListInKXDriverFormatThreadMethod( IProgressSender progSender, object[] prms ) {
      // Runs on the progress window's worker thread. Every outcome ends with ThreadFinished, so
      // the window is always told the work has stopped.
      try {
        Export.logger.Debug( "Export->ExportAccountIDListInKXDriverFormatThreadMethod (1) starting exporting" );
        // Copies the thread's formatting culture into its UI culture before any localized text is
        // requested on this thread.
        Thread.CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture;
        Dictionary<string, string> accountIDs = ( Dictionary<string, string> )prms[0];
        string fileName = ( string )prms[1];

        String messFormat = LocalizeManager.GetLocalized( "mes_exporting_account_accountID" );
        progSender.SendMessage( String.Format( ResourceService.GetString( "com_mes_start_export_to_file" ), fileName ), ProgressSenderIconList.Infrm );
        ExportAccountIDListInKXDriverFormat( accountIDs, fileName );
        // The per-ID messages are sent after the file is already written, so they list the
        // exported keys (without the removed OTHER key) rather than tracking progress.
        foreach ( var accountID in accountIDs ) {
          progSender.SendMessage( String.Format( messFormat, accountID.Key ), ProgressSenderIconList.Infrm );
        }
        progSender.SendMessage( ResourceService.GetString( "com_mes_export_finished" ), ProgressSenderIconList.Infrm );
        progSender.SetHeaderText( ResourceService.GetString( "com_mes_export_finished" ) );

        progSender.ThreadFinished();
        Export.logger.Debug( "Export->ExportAccountIDListInKXDriverFormatThreadMethod (2) end exporting" );
      }
      catch ( Exception ex ) {
        Export.logger.Debug( "Export->ExportAccountIDListInKXDriverFormatThreadMethod() Exception catch: ", ex );

        // The user sees either the ExportException's localized text or the generic unknown-error
        // text, followed by the export-failed line.
        string message = ex is ExportException ?
         ex.Message : ResourceService.GetString( "exp_mes_unknown_error" );
        progSender.SendMessage( message, ProgressSenderIconList.Error );
        progSender.SendMessage( ResourceService.GetString( "com_mes_export_failed" ), ProgressSenderIconList.Error );
        progSender.SetHeaderText( ResourceService.GetString( "com_mes_export_failed" ) );
        progSender.ThreadFinished();
      }
    }
    #endregion

    #region export account information with progress bar

    /// <summary>
    /// Rejects file names that end in neither .xml nor .csv (checked case-insensitively) with a
    /// warning box, before any work starts. The parameters then reach the thread method as prms[0]
    /// to prms[4] in the order ids, idOf, isDevice, fileName, dataExportType; the bool and enum are
    /// boxed here and unboxed by the casts there.
    /// </summary>
    static public void ExportAccountingInformationWithProgressBar( List<string> ids, String idOf, bool isDevice,
        string fileName, AccountingDataExportType dataExportType ) {
      if ( !fileName.ToLower().EndsWith( ".xml" ) && !fileName.ToLower().EndsWith( ".csv" ) ) {
        if ( CultureInfo.CurrentUICulture.TextInfo.IsRightToLeft )
          MessageBox.Show( LocalizeManager.GetLocalized( "mes_incorrect_filename_extension" ), Configuration.ProductLabel,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Exclamation,
                    MessageBoxDefaultButton.Button1,
                    MessageBoxOptions.RightAlign | MessageBoxOptions.RtlReading );
        else
          MessageBox.Show( LocalizeManager.GetLocalized( "mes_incorrect_filename_extension" ), Configuration.ProductLabel,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Exclamation );
        return;
      }

      LoadingWindow progress = LoadingWindow.CreateProgress( LocalizeManager.GetLocalized( "caption_exporting" ), true, false,
                       new ProgressRoutineDelegateParams( Export.ExportAccountingInformationThreadMethod ),
                       ids );

      progress.AddParameter( idOf );
      progress.AddParameter( isDevice );

      progress.AddParameter( fileName );
      progress.AddParameter( dataExportType );
      progress.EnanleDetails = true;

      progress.ShowDialog();
    }

    /// <summary>
    /// Same validation and parameter order as ExportAccountingInformationWithProgressBar, but the
    /// worker runs ExportAccountingPropertiesThreadMethod.
    /// </summary>
    static public void ExportAccountingPropertiesWithProgressBar( List<string> ids, String idOf, bool isDevice,
        string fileName, AccountingDataExportType dataExportType ) {
      if ( !fileName.ToLower().EndsWith( ".xml" ) && !fileName.ToLower().EndsWith( ".csv" ) ) {
        if ( CultureInfo.CurrentUICulture.TextInfo.IsRightToLeft )
          MessageBox.Show( LocalizeManager.GetLocalized( "mes_incorrect_filename_extension" ), Configuration.ProductLabel,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Exclamation,
                    MessageBoxDefaultButton.Button1,
                    MessageBoxOptions.RightAlign | MessageBoxOptions.RtlReading );
        else
          MessageBox.Show( LocalizeManager.GetLocalized( "mes_incorrect_filename_extension" ), Configuration.ProductLabel,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Exclamation );
        return;
      }

      LoadingWindow progress = LoadingWindow.CreateProgress( LocalizeManager.GetLocalized( "caption_exporting" ), true, false,
                       new ProgressRoutineDelegateParams( Export.ExportAccountingPropertiesThreadMethod ),
                       ids );

      progress.AddParameter( idOf );
      progress.AddParameter( isDevice );

      progress.AddParameter( fileName );
      progress.AddParameter( dataExportType );
      progress.EnanleDetails = true;

      progress.ShowDialog();
    }

    /// <summary>
    /// Non-dialog export used by the progress thread. It keeps rows in the order of ids
    /// (CurrentOrder), passes an empty sheet name so the XML worksheet is named "Data", and logs
    /// and rethrows any exception for the thread method to report.
    /// </summary>
    static public void ExportAccountingInformation( List<string> ids, String idOf, bool isDevice,
        string fileName, AccountingDataExportType dataExportType ) {
      try {
        List<string> columns = null;
        if ( dataExportType == AccountingDataExportType.AccountingInformation ) {
          columns = new List<string>( Export.ExportAccountInformation );
        }
        else if ( dataExportType == AccountingDataExportType.CounterInformation ) {
          columns = new List<string>( Export.ExportCounterInformation );
        }
        else {
          return;
        }

        // XML is the default when the extension is neither .xml nor .csv, although the
        // progress-bar entry point has already rejected such names.
        ExportType selectedType = Export.ExportType.XML;
        if ( fileName.ToLower().EndsWith( ".xml" ) ) {
          selectedType = Export.ExportType.XML;
        }
        else if ( fileName.ToLower().EndsWith( ".csv" ) ) {
          selectedType = Export.ExportType.CSV;
        }

        #region get column headers
        Dictionary<string, string> columnHeaders = new Dictionary<string, string>();
        foreach ( string column in columns ) {
          columnHeaders.Add( column, LocalizeManager.GetLocalized( column ) );
        }
        #endregion
        
        List< System.Collections.Generic.Dictionary<string,object>> alternativeList = null;

        // With idOf set, only rows whose secondary ID equals idOf are kept; with CurrentOrder the
        // rows follow the position of their primary ID in ids.
        System.Collections.ArrayList dataRows = GetListByIds( ids, idOf, isDevice, out alternativeList, AccountingSortOrder.CurrentOrder );

        Export.Instance.ExportToFile( selectedType, fileName, dataRows, columnHeaders, alternativeList, "" );
      }
      catch ( Exception ex ) {
        Export.logger.Debug( "Export(Accounting)->ExportAccountingInformation(2) Exception catch: ", ex );
        throw;
      }
    }

    /// <summary>
    /// Unpacks the five parameters in the order the progress-bar method added them, runs
    /// ExportAccountingProperties, and reports progress lines on success and error lines on
    /// failure.
    /// </summary>
    static internal void ExportAccountingPropertiesThreadMethod( IProgressSender progSender, object[] prms )
    {
      try {
        Export.logger.Debug( "Export->ExportAccountingInformationThreadMethod (1) starting exporting" );
        Thread.CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture;
        List<string> ids = ( List<string> )prms[0];
        string idOfOnly = ( string )prms[1];
        bool isDevice = ( bool )prms[2];

        string fileName = ( string )prms[3];
        AccountingDataExportType dataExportType = ( AccountingDataExportType )prms[4];

        String messFormat = LocalizeManager.GetLocalized( "mes_exporting_account_accountID" );
        progSender.SendMessage( String.Format( ResourceService.GetString( "com_mes_start_export_to_file" ), fileName ), ProgressSenderIconList.Infrm );

        Export.ExportAccountingProperties( ids, idOfOnly, isDevice, fileName, dataExportType );

        foreach ( string id in ids ) {
          // For device exports each message names the single idOf, so it is repeated once per
          // entry in ids.
          progSender.SendMessage( String.Format( messFormat, isDevice ? idOfOnly : id ), ProgressSenderIconList.Infrm );
        }
        progSender.SendMessage( ResourceService.GetString( "com_mes_export_finished" ), ProgressSenderIconList.Infrm );
        progSender.SetHeaderText( ResourceService.GetString( "com_mes_export_finished" ) );

        progSender.ThreadFinished();
        Export.logger.Debug( "Export->ExportAccountingInformationThreadMethod (2) end exporting" );
      }
      catch ( Exception ex ) {
        Export.logger.Debug( "Export->ExportAccountingInformationThreadMethod() Exception catch: ", ex );

        string message = ex is ExportException ?
          ex.Message : ResourceService.GetString( "exp_mes_unknown_error" );
        progSender.SendMessage( message, ProgressSenderIconList.Error );
        progSender.SendMessage( ResourceService.GetString( "com_mes_export_failed" ), ProgressSenderIconList.Error );
        progSender.SetHeaderText( ResourceService.GetString( "com_mes_export_failed" ) );
        progSender.ThreadFinished();
      }
    }

    /// <summary>
    /// Same as ExportAccountingPropertiesThreadMethod, but calls ExportAccountingInformation, so
    /// counter or accounting columns are written through ExportToFile.
    /// </summary>
    static internal void ExportAccountingInformationThreadMethod( IProgressSender progSender, object[] prms ) {
      try {
        Export.logger.Debug( "Export->ExportAccountingInformationThreadMethod (1) starting exporting" );
        Thread.CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture;
        List<string> ids = ( List<string> )prms[0];
        string idOfOnly = ( string )prms[1];
        bool isDevice = ( bool )prms[2];

        string fileName = ( string )prms[3];
        AccountingDataExportType dataExportType = ( AccountingDataExportType )prms[4];

        String messFormat = LocalizeManager.GetLocalized( "mes_exporting_account_accountID" );
        progSender.SendMessage( String.Format( ResourceService.GetString( "com_mes_start_export_to_file" ), fileName ), ProgressSenderIconList.Infrm );

        
        Export.ExportAccountingInformation(ids, idOfOnly, isDevice, fileName, dataExportType);

        foreach ( string id in ids ) {
          progSender.SendMessage( String.Format( messFormat, isDevice ? idOfOnly : id ), ProgressSenderIconList.Infrm );
        }
        progSender.SendMessage( ResourceService.GetString( "com_mes_export_finished" ), ProgressSenderIconList.Infrm );
        progSender.SetHeaderText( ResourceService.GetString( "com_mes_export_finished" ) );

        progSender.ThreadFinished();
        Export.logger.Debug( "Export->ExportAccountingInformationThreadMethod (2) end exporting" );
      }
      catch ( Exception ex ) {
        Export.logger.Debug( "Export->ExportAccountingInformationThreadMethod() Exception catch: ", ex );

        string message = ex is ExportException ?
          ex.Message : ResourceService.GetString( "exp_mes_unknown_error" );
        progSender.SendMessage( message, ProgressSenderIconList.Error );
        progSender.SendMessage( ResourceService.GetString( "com_mes_export_failed" ), ProgressSenderIconList.Error );
        progSender.SetHeaderText( ResourceService.GetString( "com_mes_export_failed" ) );
        progSender.ThreadFinished();
      }
    }
    #endregion

    #region export

    /// <summary>
    /// дополнительный метод для парсинга данных из DataGrid, и отправки их для непосрественной записи в файл
    /// </summary>
    public void ExportToFile(ExportType type, String sFullPath, ArrayList rows, Dictionary<string, string> columns, List<System.Collections.Generic.Dictionary<string,object>> alternativeList, string sheetName) {
      // Any ExportType other than XML or CSV writes nothing and returns normally.
      if ( type == ExportType.XML ) {
        ExportToXML( sFullPath, rows, columns, alternativeList, sheetName );
      }
      else if ( type == ExportType.CSV ) {
        ExportToCSV( sFullPath, rows, columns, alternativeList);
      }
    }

    /// <summary>
    /// дополнительный метод для парсинга данных из DataGrid, и отправки их для непосрественной записи в файл
    /// </summary>
    public void ExportToFile(ExportType type, String sFullPath, ArrayList rows, Dictionary<string, string> columns, string sheetName) {
      // The overloads pass a null override list, so every cell is read from its DataRow.
      ExportToFile( type, sFullPath, rows, columns, null, sheetName );
    }
    /// <summary>
    /// дополнительный метод для парсинга данных из DataGrid, и отправки их для непосрественной записи в файл
    /// </summary>
    public void ExportToFile(ExportType type, String sFullPath, ArrayList rows, Dictionary<string, string> columns) {
      ExportToFile( type, sFullPath, rows, columns, null, null );
    }
    /// <summary>
    /// записывает данные в указанный пользователем файл формата csv
    /// </summary>
    private void ExportToCSV(String sFullPath, ArrayList rows, Dictionary<string, string> columns, List<System.Collections.Generic.Dictionary<string,object>> alternativeList) {
      try {
        // The culture's list separator, for example "," in en-US and ";" in many European
        // cultures, so the same data can produce differently delimited files on different
        // machines.
        string sep = System.Threading.Thread.CurrentThread.CurrentCulture.TextInfo.ListSeparator;

        string doubleQuote = "\"";

        // The stream is opened in its own try so that a failure to open the file is reported with
        // the write-access message rather than unknown-error.
        System.IO.StreamWriter mStream = null;
        try {
          mStream =
              new System.IO.StreamWriter( sFullPath, false, System.Text.Encoding.UTF8 );
        }
        #region catch (Exception ex)
        catch ( IOException ex ) {
          Export.logger.Debug( "Export(Accounting)->ExportToCSV IOException (trying to open file for writing)", ex );
          throw new ExportException( ResourceService.GetString( "exp_mes_write_access_deny" ), ex );

        }
        catch ( Exception ex ) {
          Export.logger.Debug( "Export(Accounting)->ExportToCSV Exception (trying to open file for writing)", ex );
          throw new ExportException( ResourceService.GetString( "exp_mes_write_access_deny" ), ex );
        }
        #endregion

        using ( mStream ) {
        // колонки
        int colCount = columns.Count;
        int i = 0;
        #region запись хэдэров
        // Header cells are written unquoted, and an empty localized header falls back to the
        // column id.
        foreach ( KeyValuePair<string, string> pair in columns ) {
          string colName = pair.Key;
          string colHeader = pair.Value;

          if ( string.IsNullOrEmpty( colHeader ) ) {
            colHeader = colName;
          }

          mStream.Write( colHeader );
          if ( i < colCount - 1 ) {
            mStream.Write( sep );
          }
          i++;
        }
        mStream.Write( mStream.NewLine );
        #endregion
        System.Data.DataRow row = null;
        int rowPos = 0;
        // rowPos advances only for items that are DataRows, so alternativeList[rowPos] stays
        // aligned with the rows actually written. A list shorter than the number of rows throws,
        // and that is reported as unknown-error.
        foreach ( Object o in rows ) {
          Dictionary<string, System.Object> rowDict = null;
          if ( alternativeList != null ) {
            rowDict = alternativeList[rowPos];
          }
          #region запись данных
          row = o as System.Data.DataRow;
          if ( row != null ) {
            string deviceID = string.Empty;
            // The device ID is passed to the formatter below, so a value can be formatted
            // according to its own device.
            if ( row.Table.Columns.Contains( "DEVICE_ID" ) && !Convert.IsDBNull( row["DEVICE_ID"] ) ) {
              deviceID = row["DEVICE_ID"].ToString();
            }
            i = 0;
            foreach ( string colName in columns.Keys ) {
              var item = "";
              System.Object alternativeValue = null;
              // An entry in the override dictionary takes precedence. Only when the key is absent,
              // or there is no dictionary, is the DataRow read, and a column missing from the
              // table then throws.
              if ( rowDict == null || !rowDict.TryGetValue( colName, out alternativeValue ) ) {
                if ( !Convert.IsDBNull( row[colName] ) ) {
                  object data = row[colName];
                  // The status column holds a Decimal, which is turned into localized text. For
                  // example, 2m becomes the text GetAccountStatusLocalizedByInt returns for 2.
                  if ( colName == "ACCOUNT_STATUS_INT" && data is Decimal ) {
                    item = AccountInfo.AccountInfo.GetAccountStatusLocalizedByInt( ( int )( Decimal )data );
                  }
                  else {
                    item = AccountInfo.AccountInfo.Instance.GetFormatedDataStringAlternative( colName, deviceID, data.ToString() );
                  }
                  // Every cell is quoted with its inner quotes doubled, so 5" tray is written as
                  // "5"" tray". A DBNull or null value becomes an empty quoted field.
                  if (item != null) {
                    item = item.Replace( "\"", "\"\"" );
                  }
                }
              }
              else {
                item = alternativeValue.ToString().Replace( "\"", "\"\"" );
              }
              mStream.Write( doubleQuote + item + doubleQuote );
              if ( i < colCount - 1 ) {
                mStream.Write( sep );
              }
              i++;
            }
            mStream.Write( mStream.NewLine );
            rowPos++;
          }
          #endregion
        }
        mStream.Close();
        }
      }
      #region catch (Exception ex)
      catch ( Exception ex ) {
        // An ExportException from the open step keeps its write-access message, and any other
        // exception is wrapped with unknown-error.
        if ( ex is ExportException ) {
          Export.logger.Debug( "Export(Accounting)->ExportToCSV Rethrow exception ", ex );
          throw ex;
        }
        else {
          Export.logger.Debug( "Export(Accounting)->ExportToCSV Exception catch ", ex );
          throw new ExportException( ResourceService.GetString( "exp_mes_unknown_error" ), ex );
        }
      }
      #endregion
    }

    /// <summary>
    /// формирует xml - файл формата excel и записывает его в указанный пользователем файл
    /// </summary>
    private void ExportToXML(String sFullPath, ArrayList rows, Dictionary<string, string> columns, List<System.Collections.Generic.Dictionary<string,object>> alternativeList, string sheetName) {
      // Builds a whole SpreadsheetML workbook in a StringBuilder with one worksheet, a header row
      // and one row per DataRow, then writes it out in one call. Every cell, like every header
      // cell, is typed String, so numbers arrive in the spreadsheet as text.
      try {
        System.Text.StringBuilder xml = new System.Text.StringBuilder();
        xml.Append( ExcelHeader() );
        xml.Append( ExcelWorkSheetOptions() );

        // An empty or null sheet name becomes "Data" before the character replacement that
        // follows.
        if ( string.IsNullOrEmpty( sheetName ) ) {
          sheetName = "Data";
        }
        // 与えられたシート名に、'?', '*' が含まれた場合、'-'に置き換え
        sheetName = sheetName.Replace( '*', '-' ).Replace( '?', '-' );

        // SecurityElement.Escape escapes &, <, >, double quote and apostrophe, so the sheet name
        // stays valid inside the attribute.
        xml.Append( "<Worksheet ss:Name=\"" + System.Security.SecurityElement.Escape( sheetName ) + "\">" );
        xml.Append( "<Table>" );

        #region size of cell
        // One Column element per exported column, each with a default width of 100 points and
        // autofit enabled.
        for ( int j = 0; j < columns.Count; j++ ) {
          xml.Append( "<Column ss:autoFitWidth=\"1\" ss:Width=\"100\">" );
          xml.Append( "</Column>" ); //unnecessary but just in case the cell didnt autofit
        }
        #endregion

        xml.Append( "<Row ss:AutoFitHeight=\"1\" >\n" );
        #region save field header
        foreach ( KeyValuePair<string, string> pair in columns ) {
          string colName = pair.Key;
          string colHeader = pair.Value;

          if ( string.IsNullOrEmpty( colHeader ) ) {
            colHeader = colName;
          }

          xml.Append( "<Cell><Data ss:Type=\"String\">" );
          // Header text has only its ampersands escaped, so a header containing < or > would
          // produce invalid markup.
          if ( !string.IsNullOrEmpty( colHeader ) && colHeader.Contains( "&" ) ) {
            colHeader = colHeader.Replace( "&", "&amp;" );
          }
          xml.Append( colHeader );
          xml.Append( "</Data></Cell>\n" );
        }
        #endregion
        xml.Append( "</Row>\n" );

        System.Data.DataRow row = null;
        int rowPos = 0;
        // Row and override alignment works as in ExportToCSV: only DataRows advance rowPos.
        foreach ( Object o in rows ) {
          Dictionary<string, System.Object> rowDict = null;
          if ( alternativeList != null ) {
            rowDict = alternativeList[rowPos];
          }
          #region save rows
          row = o as System.Data.DataRow;
          if ( row != null ) {
            string deviceID = string.Empty;
            if ( row.Table.Columns.Contains( "DEVICE_ID" ) && !Convert.IsDBNull( row["DEVICE_ID"] ) ) {
              deviceID = row["DEVICE_ID"].ToString();
            }
            xml.Append( "<Row ss:AutoFitHeight=\"1\" >\n" );
            foreach ( string colName in columns.Keys ) {
              var item = "";
              System.Object alternativevalue = null;
              if ( rowDict == null || !rowDict.TryGetValue( colName, out alternativevalue ) ) {
                if ( !Convert.IsDBNull( row[colName] ) ) {
                  object data = row[colName];
                  if ( colName == "ACCOUNT_STATUS_INT" && data is Decimal ) {
                    item = AccountInfo.AccountInfo.GetAccountStatusLocalizedByInt( ( int )( Decimal )data );
                  }
                  else {
                    item = AccountInfo.AccountInfo.Instance.GetFormatedDataStringAlternative( colName, deviceID, data.ToString() );
                  }
                }
              }
              else {
                item = alternativevalue.ToString();
              }
              // The ampersand is replaced first so that the entities produced by the later
              // replacements are not escaped a second time; a<b&c becomes a&lt;b&amp;c. A null
              // item appends nothing, which leaves an empty Data element.
              if ( item != null ) {
                item = item.Replace( "&", "&amp;" ).Replace( "<", "&lt;" ).Replace( ">", "&gt;" );
              }
              xml.Append( "<Cell><Data ss:Type=\"String\">" );
              xml.Append( item );
              xml.Append( "</Data></Cell>\n" );
            }
            xml.Append( "</Row>\n" );
            rowPos++;
          }
          #endregion
        }

        xml.Append( "</Table>" );
        xml.Append( "</Worksheet>" );
        xml.Append( "</Workbook>\n" );
        try {
          // File.Delete does not throw when the file is missing. Deleting first means the
          // append-mode writer below starts a new file instead of adding to old content.
          System.IO.File.Delete( sFullPath );
          // Encoding.Unicode writes UTF-16 little-endian with a byte order mark. The XML
          // declaration names no encoding, and XML readers detect UTF-16 from that mark.
          using ( System.IO.StreamWriter mStream =
              new System.IO.StreamWriter( sFullPath, true, System.Text.Encoding.Unicode ) ) {
          mStream.Write( xml );

          mStream.Close();
          }
        }
        #region catch (Exception ex)
        catch ( IOException ex ) {
          Export.logger.Debug( "Export(Accounting)->ExportToXML IOException (trying to open file for writing)", ex );
          throw new ExportException( ResourceService.GetString( "exp_mes_write_access_deny" ), ex );

        }
        catch ( Exception ex ) {
          Export.logger.Debug( "Export(Accounting)->ExportToXML Exception (trying to open file for writing)", ex );
          throw new ExportException( ResourceService.GetString( "exp_mes_write_access_deny" ), ex );
        }
        #endregion
      }
        #region catch (Exception ex)
      catch ( Exception ex ) {
      // Shows its own error box before rethrowing. The dialog-driven callers then show a second
      // box with the ExportException text.
      if ( CultureInfo.CurrentUICulture.TextInfo.IsRightToLeft )
        MessageBox.Show(ResourceService.GetString( "export_to_file_error" ), Configuration.ProductLabel,
                               MessageBoxButtons.OK,
                               MessageBoxIcon.Exclamation,
                               MessageBoxDefaultButton.Button1,
                               MessageBoxOptions.RightAlign | MessageBoxOptions.RtlReading );
      else
        MessageBox.Show(ResourceService.GetString( "export_to_file_error" ), Configuration.ProductLabel,
                               MessageBoxButtons.OK,
                               MessageBoxIcon.Exclamation );
        // Write-access ExportExceptions from the inner catch pass through, and everything else is
        // wrapped with unknown-error.
        if ( ex is ExportException ) {
          Export.logger.Debug( "Export(Accounting)->ExportToXML Rethrow exception ", ex );
          throw ex;
        }
        else {
          Export.logger.Debug( "Export(Accounting)->ExportToXML Exception catch ", ex );
          throw new ExportException( ResourceService.GetString( "exp_mes_unknown_error" ), ex );
        }
      }
      #endregion
    }
    /// <summary>
    ///  извлечение заггловка ексел- файла
    /// </summary>
    private String ExcelHeader() {
      // Returns the XML declaration, the Excel application processing instruction, and the opening
      // Workbook tag with its namespaces, followed by document properties and workbook protection
      // flags. The Workbook element is left open, and ExportToXML closes it after the worksheet.
      System.Text.StringBuilder xml = new System.Text.StringBuilder();
      xml.Append( "<?xml version=\"1.0\"?>\n" );
      xml.Append( "<?mso-application progid=\"Excel.Sheet\"?>\n" );
      xml.Append( "<Workbook xmlns=\"urn:schemas-microsoft-com:office:spreadsheet\" " );
      xml.Append( "xmlns:o=\"urn:schemas-microsoft-com:office:office\" " );
      xml.Append( "xmlns:x=\"urn:schemas-microsoft-com:office:excel\" " );
      xml.Append( "xmlns:ss=\"urn:schemas-microsoft-com:office:spreadsheet\" " );
      xml.Append( "xmlns:html=\"http://www.w3.org/TR/REC-html40\">\n" );
      xml.Append( "<DocumentProperties xmlns=\"urn:schemas-microsoft-com:office:office\">" );
      xml.Append( "<Author>sheet.author@mail.example</Author>" );
      xml.Append( "</DocumentProperties>" );
      xml.Append( "<ExcelWorkbook xmlns=\"urn:schemas-microsoft-com:office:excel\">\n" );
      xml.Append( "<ProtectStructure>False</ProtectStructure>\n" );
      xml.Append( "<ProtectWindows>False</ProtectWindows>\n" );
      xml.Append( "</ExcelWorkbook>\n" );

      return xml.ToString();
    }

    /// <summary>
    /// Returns a WorksheetOptions block with Selected, which ExportToXML appends straight after the
    /// header, before the Worksheet element.
    /// </summary>
    private String ExcelWorkSheetOptions() {
      System.Text.StringBuilder xml = new System.Text.StringBuilder();
      xml.Append(
@"
<WorksheetOptions xmlns=""urn:schemas-microsoft-com:office:excel"">
<Selected/>
 </WorksheetOptions>
"
          );


      return xml.ToString();
    }
    /// <summary>
    ///  конвертация IList в DataRowList
    /// </summary>
    private ArrayList GetDataRowList(IList list) {
      // Each element must be a DataRowView, or the cast throws InvalidCastException, which the
      // callers report as unknown-error. The resulting ArrayList holds the underlying DataRows in
      // the same order.
      ArrayList result = new ArrayList();

      for ( int i = 0; i < list.Count; i++ ) {
        System.Data.DataRow o = ( ( System.Data.DataRowView )list[i] ).Row;
        result.Add( o );
      }
      return result;

    }

    /// <summary>
    /// A null idOf means every row whose primary ID is in ids is kept, and the default sort order
    /// is used.
    /// </summary>
    private static ArrayList GetListByIds(List<string> ids, bool isDeivice, out List<Dictionary<string, object>> alternativeList) {
      return GetListByIds( ids, null, isDeivice, out alternativeList );
    }

    private static ArrayList GetListByIds(List<string> ids, string idOf, bool isDeivice, out List<Dictionary<string, object>> alternativeList) {
      return GetListByIds(ids, idOf, isDeivice, out alternativeList, AccountingSortOrder.Default);
    }


    /// <summary>
    /// Returns matching counter rows plus an index-aligned list of override dictionaries holding
    /// device properties and, when Account objects are loaded, their counters. Both lists are then
    /// reordered together according to SortType.
    /// </summary>
    private static ArrayList GetListByIds(List<string> ids, string idOf, bool isDeivice, out List<Dictionary<string, object>> alternativeList,
      AccountingSortOrder SortType)
    {
      ArrayList result = new ArrayList();
      alternativeList = new List<Dictionary<string, object>>();
      Dictionary<string, Dictionary<string, object>> deviceData = new Dictionary<string, Dictionary<string, object>>();
      List<KeyValuePair<long, KeyValuePair<object, object>>> orderedData = new List<KeyValuePair<long, KeyValuePair<object, object>>>();
    
      List<Account> accounts = new List<Account>();

      /// device: 1 -> many ID
      /// account: 1 -> many device all information. include duplicate entries.
      System.Data.DataTable columns;
      // There are four sources. With idOf and a device flag, the rows come from
      // GetCountersByAccountID(idOf); with idOf and no flag, they come from
      // GetDeviceCounters(idOf), and that device's Account objects are loaded. Without idOf, the
      // rows come from the bulk queries over ids. Account counters can reach the override
      // dictionaries only in the second case.
      if (idOf != null) {
        if (isDeivice) {
          columns = Data.AccountInfoData.AccountInfoMemoryDB.GetCountersByAccountID(idOf);
        }
        else  {
          columns = Data.AccountInfoData.AccountInfoMemoryDB.GetDeviceCounters(idOf);
          accounts = Data.AccountInfoData.AccountInfoMemoryDB.GetDeviceAccountObject(idOf, false, false).AccountsCounters;
        }
      }
      else {
        if ( isDeivice ) {
          columns = Data.AccountInfoData.AccountInfoMemoryDB.GetDevicesCounters( ids );
        }
        else {
          columns = Data.AccountInfoData.AccountInfoMemoryDB.GetCountersByAccountIDs( ids );
        }
      }

      // Both DEVICE_ID and ACCOUNT_ID must be columns of the table; IndexOf returns −1 for a
      // missing column, and indexing a row with −1 throws.
      int deviceIndex = columns.Columns.IndexOf("DEVICE_ID");
      int accountIndex = columns.Columns.IndexOf("ACCOUNT_ID");
      int firstId = 0;
      int secondId = 0;

      // firstId is the column matched against ids, and secondId is the column compared with idOf.
      // For example, with isDeivice true a row is kept when DEVICE_ID is in ids and, if idOf is
      // given, ACCOUNT_ID equals idOf.
      if (isDeivice) {
        firstId = deviceIndex;
        secondId = accountIndex;
      }
      else {
        firstId = accountIndex;
        secondId = deviceIndex;
      }
      
      foreach ( System.Data.DataRow row in columns.Rows ) {
        if(!String.IsNullOrEmpty(idOf)) {
          object rowIdOf = row[secondId];
          // Rows whose secondary ID is not a string, such as DBNull, are skipped along with rows
          // that name a different ID.
          if(!(rowIdOf is string) || idOf != (string)rowIdOf) {
            // skip
            continue;
          }
        }
        object rowId = row[firstId];
        if ( rowId is string ) {
          string foundId = ( string )rowId;
          if ( ids.Contains( foundId ) ) {
            // deviceData caches device properties per device ID, so each device is queried once.
            // All rows of one device share one dictionary object, so any value written into it is
            // seen by every row of that device.
            string deviceID = (string)row[deviceIndex];
            Dictionary<string, object> columnValue = null;
            if(!deviceData.TryGetValue(deviceID, out columnValue)) {
              columnValue = new Dictionary<string, object>();
              columnValue["IP_ADDRESS"] = DeviceContent.GetDeviceProperty( deviceID, "IP_ADDRESS" );
              columnValue["MODEL_NAME"] = DeviceContent.GetDeviceProperty( deviceID, "MODEL_NAME" );
              columnValue["HOST_NAME"] = DeviceContent.GetDeviceProperty( deviceID, "HOST_NAME" );
              columnValue["IP_ADDRESS_FOR_SORTING"] = DeviceContent.GetDeviceProperty( deviceID, "IP_ADDRESS_FOR_SORTING" );
              deviceData[deviceID] = columnValue;
            }
            // Finds the Account whose ID matches this row's ACCOUNT_ID and copies its counters
            // under the lowercase keys of ExportAccountProperties, stopping at the first match.
            // The cast requires the row to be a typed ACC_COUNTERSRow.
            foreach ( Account acc in accounts ) {
              if ( acc.AccountID != ( string )( ( Data.AccountInfoData.AccountInfoDataSet.ACC_COUNTERSRow )row ).ACCOUNT_ID ) {
                continue;
              }
              if(columnValue == null) {
                columnValue = new Dictionary<string,object>();
              }
              columnValue["printTotalR"] = acc.PrintTotalR;
              columnValue["printFullColorR"] = acc.PrintFullColorR;
              columnValue["printSingleColorR"] = acc.PrintSingleColorR;
              columnValue["copyTotalR"] = acc.CopyTotalR;
              columnValue["copyFullColorR"] = acc.CopyFullColorR;
              columnValue["copySinglecolorR"] = acc.CopySinglecolorR;
              columnValue["scanTotalR"] = acc.ScanTotalR;
              columnValue["scanOtherR"] = acc.ScanOtherR;
              columnValue["fAXTransmissionR"] = acc.FAXTransmissionR;
              columnValue["fAXTransmissionPortR"] = acc.FAXTransmissionPortR;
              break;
            }

            // Appending to both lists in the same step keeps alternativeList[i] paired with
            // result[i].
            alternativeList.Add(columnValue);
            result.Add( row );
          }
        }
      }
      
      // In Default order each row's key is the value GenerateSortingValueByAccountID produces from
      // its ACCOUNT_ID, whatever column was matched against ids.
      if(SortType == AccountingSortOrder.Default)
      {
      int pos = 0;
      foreach(System.Data.DataRow row in result) {
        var distAlternative = alternativeList[pos];
        var input = row[accountIndex];
        // A non-string account ID stops key collection. orderedData then has fewer entries than
        // result, so the sort below is skipped and the rows keep their table order.
        if(!(input is string)) {
          Export.logger.Debug("Export(Accounting)->GetListByIds Sorting. found non string account ID");
          break;
        }
        orderedData.Add(
          new KeyValuePair<long, KeyValuePair<object,object>>(AccountInfo.AccountInfo.GenerateSortingValueByAccountID((string)input), new KeyValuePair<object,object>(row, distAlternative)));
        pos++;
      }
    }
      else if(SortType == AccountingSortOrder.CurrentOrder)
      {
      int pos = 0;
      foreach ( System.Data.DataRow row in result ) {
        var distAlternative = alternativeList[pos];
        var input = row[ firstId ];
        if ( !( input is string ) ) {
          Export.logger.Debug( "Export(Accounting)->GetListByIds Sorting. found non string account ID" );
          break;
        }
        // Every kept row passed the Contains check, so IndexOf never returns −1. For example, with
        // ids ["D2","D1"] the rows of D2 get key 0 and sort before those of D1.
        long multiplier = ids.IndexOf((string)input);
        orderedData.Add(
          new KeyValuePair<long, KeyValuePair<object, object>>( multiplier, new KeyValuePair<object, object>( row, distAlternative ) ) );
        pos++;
      }
      }
      
      // Sorting happens only when every row received a key, so a partial key list never reorders
      // the output.
      if(result.Count == orderedData.Count)
      {
        // Equal keys are ordered by MODEL_NAME, then by IP_ADDRESS_FOR_SORTING, using
        // culture-sensitive string comparison. List.Sort is not stable, so rows equal in all three
        // may appear in any order.
        orderedData.Sort( delegate( KeyValuePair<long, KeyValuePair<object,object>> x,
            KeyValuePair<long, KeyValuePair<object,object>> y ) {
            int retVal = x.Key.CompareTo(y.Key);
            if(retVal == 0)
            {
              Dictionary<string, object> vX = x.Value.Value as Dictionary<string, object>;
              Dictionary<string, object> vY = y.Value.Value as Dictionary<string, object>;
              if(vX == null || vY == null)
                return retVal;
              var modelX = vX["MODEL_NAME"] as String;
              var modelY = vY["MODEL_NAME"] as String;
              if(modelX != null && modelY != null)
              {
                retVal = modelX.CompareTo(modelY);
                if(retVal != 0)
                  return retVal;
              }
              var ipX = vX["IP_ADDRESS_FOR_SORTING"] as String;
              var ipY = vY["IP_ADDRESS_FOR_SORTING"] as String;
              if(ipX != null && ipY != null)
              {
                retVal = ipX.CompareTo(ipY);
              }
            }
            return retVal;
          } );

      // Both lists are rebuilt from the sorted pairs, which keeps each row with its own override
      // dictionary.
      result.Clear();
      alternativeList.Clear();
      foreach( KeyValuePair<long, KeyValuePair<object,object>> pair in orderedData) {
          result.Add(pair.Value.Key);
          alternativeList.Add((Dictionary<string,object>)pair.Value.Value);
        }
      }
      return result;
    }

    /// <summary>
    /// Maps account ID to account name for every row whose ACCOUNT_ID (accounts) or DEVICE_ID
    /// (devices) is in ids. The first name seen for an ID wins, a non-string name becomes an empty
    /// string, and a non-string ACCOUNT_ID makes the cast throw.
    /// </summary>
    private Dictionary<string, string> GetAccountNames(List<string> ids, bool isDeivice)
    {
      Dictionary<string, string> result = new Dictionary<string, string>();

      System.Data.DataTable columns ;
      if (isDeivice) {
        columns = Data.AccountInfoData.AccountInfoMemoryDB.GetDevicesCounters(ids);
      }
      else {
        columns = Data.AccountInfoData.AccountInfoMemoryDB.GetCountersByAccountIDs(ids);
      }
      int deviceIndex = columns.Columns.IndexOf( "DEVICE_ID" );
      int accountIndex = columns.Columns.IndexOf( "ACCOUNT_ID" );
      int accountNameIndex = columns.Columns.IndexOf( "ACCOUNT_NAME");
      int desiredIndex = 0;
      if ( isDeivice ) {
        desiredIndex = deviceIndex;
      }
      else {
        desiredIndex = accountIndex;
      }
      foreach ( System.Data.DataRow row in columns.Rows ) {
        object temp = row[ desiredIndex ];
        if ( temp is string ) {
          string foundId = ( string )temp;
          if ( ids.Contains( foundId ) ) {
            string accountID = ( string )row[ accountIndex ];
            string accountName = String.Empty;
            if ( row[accountNameIndex] is string ) {
              accountName = ( string )row[ accountNameIndex];
            }
            if(!result.ContainsKey(accountID)) {
              result[accountID] = accountName;
            }
          }
        }
      }
      return result;
    }
    #endregion

    /// <summary>
    /// Returns the selected quick view's name if there is one, otherwise the active manager view's
    /// name, otherwise the application name. ExportCurrentView and the dialog version of
    /// ExportAccountingInformation pass it on as the worksheet name.
    /// </summary>
    private static String GetCurrentViewName()
    {

      String accountingInfo = WorkbenchForm.Instance.ApplicationName;
      if(WorkbenchForm.Instance.SelectedQuickView != null)
      {
        accountingInfo = WorkbenchForm.Instance.SelectedQuickView.ViewName;
      }
      else if(WorkbenchForm.Instance.ActiveManagerView != null)
      {
        accountingInfo = WorkbenchForm.Instance.ActiveManagerView.ViewName;  
      }
      return accountingInfo;
    }
  }
}
