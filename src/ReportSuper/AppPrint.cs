/*
 * Builds an XML data file for a spreadsheet-style print template and records it for a print page.
 * Print and PrintRow first load a template's settings through LoadPrintSet, whose pipe-delimited
 * text blocks are parsed into three shared lists: cells, commands and computed columns. Callers
 * can add to the same lists through SetCell, SetCommand and SetRowHeight. GetPint_Xml or
 * GetPint_XmlRow then merges these lists with the row data into an EtCell document, saves it under
 * a per-day folder and stores its text in Tb_Print under a new GUID. The caller gets back a print
 * page URL that carries the file names and that GUID. Nothing here clears the lists, so entries
 * loaded by one call stay for later calls on the same instance.
 */
using System;
using System.Data;
using System.Collections;
using System.Text;
using System.Xml;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;

using Dapper;

namespace ReportSuper
{
    /// <summary>
    /// The parsing and XML-building methods below all read and write the private fields, so one
    /// instance carries its state from one Print call to the next.
    /// </summary>
    public class AppPrint
    {
        /// <summary>
        /// Only Print sets these two, to the template file name and the generated XML file name;
        /// PrintRow leaves them unchanged.
        /// </summary>
        public string PrintEtFileName { get; set; }
        public string PrintFileName { get; set; }

        private string _UserName = "";
        private string _UserCode = "";
        /// <summary>
        /// Random token placed in the XML file name. When it is empty, Print and PrintRow fill it
        /// from AppGlobal.ReportRnd, and later calls on the same instance reuse it.
        /// </summary>
        private string _Rnd = "";

        private string _ETFile = "";
        private string _XMLFile = "";

        private string _ApplicationPath = "";

        private string _TmpPath = "\\reports\\tmp\\";

        /// <summary>
        /// Line-based, pipe-delimited definitions read from the template row. The matching Use*
        /// field below replaces each one when that field is non-empty.
        /// </summary>
        private string _CommandData = "";
        private string _CellData = "";
        private string _ColData = "";

        /// <summary>
        /// Override text from the use-report row. A non-empty value replaces the matching base
        /// field before parsing.
        /// </summary>
        private string _UseCommandData = "";
        private string _UseCellData = "";
        private string _UseColData = "";

        /// <summary>
        /// Template name. When it is empty, no template was found and Print and PrintRow return an
        /// empty URL.
        /// </summary>
        private string _RepEtCell = "";

        /// <summary>
        /// Minimum number of data rows on the sheet. Shorter data is padded with empty ROW elements
        /// up to this count, and footer cells are placed below it. A value of 0 turns padding off.
        /// </summary>
        private int _FillRow = 0;

        /// <summary>
        /// Overwritten while building the XML: GetPint_Xml takes the table's row count, and
        /// GetPint_XmlRow counts "&lt;ROW&gt;" occurrences.
        /// </summary>
        private int _DataRow = 0;

        /// <summary>
        /// When true, GetPint_Xml adds a 1-based SerialNum column.
        /// </summary>
        private bool _IsSerialNum = false;
        /// <summary>
        /// When true, GetPint_Xml adds an F_ string column for each DateTime column and turns
        /// "&lt;br&gt;" in a RoomSigns column into line breaks.
        /// </summary>
        private bool _IsFormatDate = false;

        /// <summary>
        /// stCell entries (row, column, value, footer flag) written into CELLDATA. An entry equal
        /// in all four fields to an existing one is not added.
        /// </summary>
        private ArrayList _cell = new ArrayList();
        /// <summary>
        /// stCommand entries. Non-footer commands go into the COMMANDS block before the row data,
        /// and footer commands go into the COMMANDS block after CELLDATA.
        /// </summary>
        private ArrayList _Command = new ArrayList();

        /// <summary>
        /// stNewCol definitions for the computed string columns that GetPint_Xml adds to the table.
        /// </summary>
        private ArrayList _NewCol = new ArrayList();

        public AppPrint()
        {
            this.PrintEtFileName = "";
            this.PrintFileName = "";
        }

        public string UserName
        {
            get { return _UserName; }
            set { _UserName = value; }
        }

        public string UserCode
        {
            get { return _UserCode; }
            set { _UserCode = value; }
        }

        public string Rnd
        {
            get { return _Rnd; }
            set { _Rnd = value; }
        }

        public string ETFile
        {
            get { return _ETFile; }
        }

        public string XMLFile
        {
            get { return _XMLFile; }
        }

        public string ApplicationPath
        {
            get { return _ApplicationPath; }
            set { _ApplicationPath = value; }
        }

        public string RepEtCell
        {
            get { return _RepEtCell; }
            set { _RepEtCell = value; }
        }

        public bool IsSerialNum
        {
            get { return _IsSerialNum; }
            set { _IsSerialNum = value; }
        }

        public bool IsFormatDate
        {
            get { return _IsFormatDate; }
            set { _IsFormatDate = value; }
        }

        public int FillRow
        {
            get { return _FillRow; }
            set { _FillRow = value; }
        }

        public int DataRow
        {
            get { return _DataRow; }
            set { _DataRow = value; }
        }

        /// <summary>
        /// Appends a child element holding text. Appending keeps call order, and that order becomes
        /// the element order in the saved file.
        /// </summary>
        private void SetXmlElement(ref XmlDocument xmlD, ref XmlElement xmlE, string strxmlE, string xmlEValue)
        {
            XmlElement Elm = xmlD.CreateElement(strxmlE);
            Elm.InnerText = xmlEValue;
            xmlE.AppendChild(Elm);
        }

        /// <summary>
        /// Same as the text overload above, except PrependChild makes the new element the first
        /// child of xmlE.
        /// </summary>
        private void SetXmlElementPre(ref XmlDocument xmlD, ref XmlElement xmlE, string strxmlE, string xmlEValue)
        {
            XmlElement Elm = xmlD.CreateElement(strxmlE);
            Elm.InnerText = xmlEValue;
            xmlE.PrependChild(Elm);
        }

        /// <summary>
        /// Appends an empty element with the given name.
        /// </summary>
        private void SetXmlElement(ref XmlDocument xmlD, ref XmlNode xmlN, string strxmlE)
        {
            XmlElement Elm = xmlD.CreateElement(strxmlE);
            xmlN.AppendChild(Elm);
        }

        /// <summary>
        /// Records a computed column. ArrayList.Contains compares the struct field by field, so an
        /// exact repeat of sign, format and value is skipped.
        /// </summary>
        private void SetNewCol(string sign, string format, string val)
        {
            stNewCol tmpcol;
            tmpcol.colsign = sign;
            tmpcol.colformat = format;
            tmpcol.colval = val;
            if (!_NewCol.Contains(tmpcol))
            {
                _NewCol.Add(tmpcol);
            }
        }

        /// <summary>
        /// Changes dTable in place: it adds columns, sets TableName to "ROW" and adds the table to
        /// a new DataSet, so dTable must not already belong to a DataSet. The method writes the
        /// rows to destFileName, rebuilds that same file as the full EtCell document and saves it.
        /// It then inserts the document into Tb_Print and returns the new row's GUID string.
        /// </summary>
        public string GetPint_Xml(ref DataTable dTable, string destFileName)
        {
            string strDataset = "";
            string strDatatable = "";
            _DataRow = dTable.Rows.Count;
            // Every row gets the total row count through the column default, because adding a
            // column with a DefaultValue fills the existing rows with it. For example, with 12
            // rows each row has Report_RowCount 12. If the table already has a column with this
            // name, Columns.Add throws.
            DataColumn RowCount = new DataColumn("Report_RowCount", typeof(int));
            RowCount.DefaultValue = _DataRow;
            dTable.Columns.Add(RowCount);
            dTable.AcceptChanges();

            //序号
            if (_IsSerialNum)
            {
                // Rows are numbered 1, 2, 3 and so on, in their current order in the table.
                dTable.Columns.Add("SerialNum", typeof(int));
                int serialnum = 0;
                foreach (DataRow dRow in dTable.Rows)
                {
                    serialnum++;
                    dRow["SerialNum"] = serialnum;
                }
                dTable.AcceptChanges();
            }

            //格式化日期
            if (_IsFormatDate)
            {
                bool IsHasRoomSigns = false;
                string RoomSignsColumn = "RoomSigns";
                string NewDataTimeCols = "";
                // Columns.Count is read again on each pass, so the F_ columns added inside this
                // loop are visited too. They are strings, so they add nothing.
                for (int i = 0; i < dTable.Columns.Count; i++)
                {
                    DataColumn Clm = dTable.Columns[i];
                    if (Clm.DataType == Type.GetType("System.DateTime"))
                    {
                        // Each DateTime column X gets a companion string column F_X. The source
                        // names are joined with '|' to drive the row loop below.
                        string NewCol = "F_" + Clm.ColumnName;
                        dTable.Columns.Add(NewCol, typeof(string));

                        if (NewDataTimeCols == "")
                        {
                            NewDataTimeCols = Clm.ColumnName;
                        }
                        else
                        {
                            NewDataTimeCols = NewDataTimeCols + "|" + Clm.ColumnName;
                        }
                    }
                    if (Clm.DataType == Type.GetType("System.String"))
                    {
                        // RoomSigns is matched without regard to case here. The later lookups by
                        // "RoomSigns" rely on DataTable's case-insensitive fallback when the real
                        // name differs only in case.
                        if (Clm.ColumnName.ToUpper() == RoomSignsColumn.ToUpper())
                        {
                            IsHasRoomSigns = true;
                        }
                    }
                }
                dTable.AcceptChanges();

                // With no DateTime columns, the split yields one empty entry, and the iCol != ""
                // test below skips it.
                string[] NewDataTimeColsArr = NewDataTimeCols.Split('|');

                foreach (DataRow dRow in dTable.Rows)
                {
                    foreach (string iCol in NewDataTimeColsArr)
                    {
                        if (iCol != "" && dRow[iCol] != null)
                        {
                            // The F_ column receives AppGlobal.StrDateToDate applied to the string
                            // form of the source value.
                            dRow["F_" + iCol] = AppGlobal.StrDateToDate(dRow[iCol].ToString());
                        }
                    }
                    if (IsHasRoomSigns)
                    {
                        if (dRow[RoomSignsColumn] != null)
                        {
                            // Replaces each literal "<br>" with CRLF.
                            dRow[RoomSignsColumn] = dRow[RoomSignsColumn].ToString().Replace("<br>", "\r\n");
                        }
                    }
                }
                dTable.AcceptChanges();
            }

            //计算列
            foreach (stNewCol aNewCol in _NewCol)
            {
                // The format holds {0}, {1} and so on, and colval lists the source columns
                // separated by ",,,". For example, format "{0}-{1}" with colval "Name,,,Code"
                // turns a row with Name "A" and Code "B" into "A-B".
                string sCopyFormat = aNewCol.colformat;
                string sCopyVal = aNewCol.colval;

                //避免列里面有逗号,均转化为管道
                sCopyVal = sCopyVal.Replace(",,,", "|");

                string[] aColVal = sCopyVal.Split('|');
                dTable.Columns.Add(aNewCol.colsign, typeof(string));
                foreach (DataRow dRow in dTable.Rows)
                {
                    string aval = sCopyFormat;
                    // $UserName$ is replaced before the column values go in, so a column value
                    // that contains "$UserName$" stays as it is.
                    aval = Evaluate(aval);
                    int colnum = 0;
                    foreach (string sCol in aColVal)
                    {
                        // Each listed source column must exist in the table; otherwise the row
                        // indexer throws.
                        aval = aval.Replace("{" + colnum.ToString() + "}", dRow[sCol].ToString());
                        colnum++;
                    }
                    dRow[aNewCol.colsign] = aval;
                }
                dTable.AcceptChanges();
            }

            // With these names, WriteXml produces a ROWDATA root with one ROW element per data row
            // and one child element per column. IgnoreSchema leaves out the schema.
            strDataset = "ROWDATA";
            strDatatable = "ROW";
            DataSet ms_DataSet = new DataSet(strDataset);
            dTable.TableName = strDatatable;
            ms_DataSet.Tables.Add(dTable);
            ms_DataSet.WriteXml(destFileName, XmlWriteMode.IgnoreSchema);

            XmlDocument xmlDoc = new XmlDocument();
            XmlDeclaration xmldecl;
            xmldecl = xmlDoc.CreateXmlDeclaration("1.0", null, null);
            // The declaration names gb2312, so xmlDoc.Save at the end writes the file in that
            // encoding.
            xmldecl.Encoding = "gb2312";
            xmlDoc.AppendChild(xmldecl);

            XmlElement xmlEle = xmlDoc.CreateElement("EtCell");
            xmlDoc.AppendChild(xmlEle);

            // root and xe refer to the same EtCell element. ID and version become its first two
            // children.
            XmlNode root = xmlDoc.SelectSingleNode("EtCell");
            XmlElement xe = (XmlElement)root;
            SetXmlElement(ref xmlDoc, ref xe, "ID", "ets.et");
            SetXmlElement(ref xmlDoc, ref xe, "version", "2.5");

            XmlElement xmlEleC = xmlDoc.CreateElement("COMMANDS");
            // The child order under EtCell is ID, version, COMMANDS (non-footer), ROWDATA,
            // CELLDATA, then COMMANDS (footer).
            foreach (stCommand aCommond in _Command)
            {
                if (!aCommond.IsFoot)
                {
                    SetXmlElement(ref xmlDoc, ref xmlEleC, "COMMAND", aCommond.val.ToString());
                }
            }
            root.AppendChild(xmlEleC);

            XmlDocument xmlDoc2 = new XmlDocument();
            // Reads back the file just written in order to import its ROWDATA element. The same
            // file is overwritten by Save further down.
            xmlDoc2.Load(destFileName);
            XmlNode ndNew = xmlDoc.ImportNode(xmlDoc2.SelectSingleNode(strDataset), true);

            //数据补齐
            if (_FillRow > 0 && _DataRow < _FillRow)
            {
                // This only runs when DataRow < FillRow, so DataRow % FillRow equals DataRow and
                // the loop adds FillRow − DataRow rows. For example, FillRow 10 and DataRow 3 give
                // 7 empty ROW elements, for 10 in total.
                for (int irn = 0; irn < (_FillRow - _DataRow % _FillRow); irn++)
                {
                    XmlElement xmlEleRow = xmlDoc.CreateElement("ROW");
                    ndNew.AppendChild(xmlEleRow);
                }
            }

            root.AppendChild(ndNew);

            XmlElement xmlEleCell = xmlDoc.CreateElement("CELLDATA");
            foreach (stCell aCell in _cell)
            {
                int _currow = aCell.row;
                // Footer cell rows count from the end of the data, offset by the larger of FillRow
                // and DataRow. For example, footer row 2 with DataRow 15 and FillRow 10 lands on
                // row 17; with DataRow 3 it lands on row 12.
                if (aCell.IsFoot)
                {
                    if (_FillRow > _DataRow)
                    {
                        _currow = _FillRow + aCell.row;
                    }
                    else
                    {
                        _currow = _DataRow + aCell.row;
                    }
                }
                XmlElement xmlEleSCell = xmlDoc.CreateElement("CELL");
                SetXmlElement(ref xmlDoc, ref xmlEleSCell, "ROW", _currow.ToString());
                SetXmlElement(ref xmlDoc, ref xmlEleSCell, "COL", aCell.col.ToString());
                SetXmlElement(ref xmlDoc, ref xmlEleSCell, "VALUE", aCell.val.ToString());
                xmlEleCell.AppendChild(xmlEleSCell);
            }
            root.AppendChild(xmlEleCell);

            XmlElement xmlEleC2 = xmlDoc.CreateElement("COMMANDS");
            foreach (stCommand aCommond in _Command)
            {
                if (aCommond.IsFoot)
                {
                    SetXmlElement(ref xmlDoc, ref xmlEleC2, "COMMAND", aCommond.val.ToString());
                }
            }
            root.AppendChild(xmlEleC2);

            xmlDoc.Save(destFileName);

            string id = Guid.NewGuid().ToString();
            // The stored PrintText is the whole document. The user code stored comes from a new
            // Libraries.BasePage, not from the UserCode property.
            using (IDbConnection conn = new SqlConnection(new Libraries.BasePage().LoginSQLBsConnStr.ToString()))
            {
                DynamicParameters param = new DynamicParameters();
                string sql = "INSERT INTO Tb_Print(Id,UserCode,PrintText) VALUES(@Id,@UserCode,@PrintText)";
                conn.Execute(sql, new { Id = id, UserCode = new Libraries.BasePage().LoginUserCode.ToString(), PrintText = xmlDoc.InnerXml });
            }
            return id;
        }

        /// <summary>
        /// Variant for tables whose rows already hold XML. The "Rowdata" column carries ROW
        /// elements and "CommandData" carries command markup, and both columns must exist. The
        /// table itself is only read. The output order matches GetPint_Xml, with a further COMMANDS
        /// block of per-row commands at the end.
        /// </summary>
        private string GetPint_XmlRow(ref DataTable dTable, string destFileName)
        {
            string strDataset = "";
            strDataset = "ROWDATA";

            XmlDocument xmlDoc = new XmlDocument();
            XmlDeclaration xmldecl;
            xmldecl = xmlDoc.CreateXmlDeclaration("1.0", null, null);
            xmldecl.Encoding = "gb2312";
            xmlDoc.AppendChild(xmldecl);

            XmlElement xmlEle = xmlDoc.CreateElement("EtCell");
            xmlDoc.AppendChild(xmlEle);

            XmlNode root = xmlDoc.SelectSingleNode("EtCell");
            XmlElement xe = (XmlElement)root;
            SetXmlElement(ref xmlDoc, ref xe, "ID", "ets.et");
            SetXmlElement(ref xmlDoc, ref xe, "version", "2.5");

            XmlElement xmlEleC = xmlDoc.CreateElement("COMMANDS");
            foreach (stCommand aCommond in _Command)
            {
                if (!aCommond.IsFoot)
                {
                    SetXmlElement(ref xmlDoc, ref xmlEleC, "COMMAND", aCommond.val.ToString());
                }
            }
            root.AppendChild(xmlEleC);

            StringBuilder sb_data = new StringBuilder("");
            sb_data.Append("<?xml version=\"1.0\" encoding=\"utf-8\" ?>\r\n");
            sb_data.Append("<" + strDataset + ">\r\n");
            foreach (DataRow dRow in dTable.Rows)
            {
                // The Rowdata fragments are joined and wrapped in ROWDATA. The result must be
                // well-formed XML, or LoadXml throws.
                sb_data.Append("\r\n" + dRow["Rowdata"].ToString());
            }
            sb_data.Append("\r\n</" + strDataset + ">");

            // Counts only the literal text "<ROW>", so a ROW tag with attributes or a self-closing
            // ROW is not counted.
            _DataRow = GetStrInTimes(sb_data.ToString(), "<ROW>");

            XmlDocument xdoc_data = new XmlDocument();
            // With a null XmlResolver, external resources referenced in the text are not resolved
            // during parsing.
            xdoc_data.XmlResolver = null;
            xdoc_data.LoadXml(sb_data.ToString());
            XmlNode ndNew = xmlDoc.ImportNode(xdoc_data.SelectSingleNode(strDataset), true);

            //数据补齐
            if (_FillRow > 0 && _DataRow < _FillRow)
            {
                for (int irn = 0; irn < (_FillRow - _DataRow % _FillRow); irn++)
                {
                    XmlElement xmlEleRow = xmlDoc.CreateElement("ROW");
                    ndNew.AppendChild(xmlEleRow);
                }
            }

            root.AppendChild(ndNew);

            XmlElement xmlEleCell = xmlDoc.CreateElement("CELLDATA");
            foreach (stCell aCell in _cell)
            {
                int _currow = aCell.row;
                // The footer offset rule is the same as in GetPint_Xml: add the larger of FillRow
                // and DataRow.
                if (aCell.IsFoot)
                {
                    if (_FillRow > _DataRow)
                    {
                        _currow = _FillRow + aCell.row;
                    }
                    else
                    {
                        _currow = _DataRow + aCell.row;
                    }
                }
                XmlElement xmlEleSCell = xmlDoc.CreateElement("CELL");
                SetXmlElement(ref xmlDoc, ref xmlEleSCell, "ROW", _currow.ToString());
                SetXmlElement(ref xmlDoc, ref xmlEleSCell, "COL", aCell.col.ToString());
                SetXmlElement(ref xmlDoc, ref xmlEleSCell, "VALUE", aCell.val.ToString());
                xmlEleCell.AppendChild(xmlEleSCell);
            }
            root.AppendChild(xmlEleCell);

            XmlElement xmlEleC2 = xmlDoc.CreateElement("COMMANDS");
            foreach (stCommand aCommond in _Command)
            {
                if (aCommond.IsFoot)
                {
                    SetXmlElement(ref xmlDoc, ref xmlEleC2, "COMMAND", aCommond.val.ToString());
                }
            }
            root.AppendChild(xmlEleC2);

            // One entry per table row, with $RowNum$ replaced by the row's zero-based index. For
            // example, the third row's "X $RowNum$" becomes "X 2".
            StringBuilder sb_command = new StringBuilder("");
            string strDataset_command = "COMMANDS";
            sb_command.Append("<?xml version=\"1.0\" encoding=\"utf-8\" ?>\r\n");
            sb_command.Append("<" + strDataset_command + ">\r\n");
            int i = 0;
            foreach (DataRow dRow in dTable.Rows)
            {
                string aCommand = dRow["CommandData"].ToString();
                if (aCommand != "")
                {
                    aCommand = aCommand.Replace("$RowNum$", i.ToString());
                }
                sb_command.Append("\r\n" + aCommand);
                // i advances for every row, including rows with empty CommandData, so the number
                // always matches the row's position.
                i++;
            }
            sb_command.Append("\r\n</" + strDataset_command + ">");

            XmlDocument xdoc_commond = new XmlDocument();
            xdoc_commond.XmlResolver = null;
            xdoc_commond.LoadXml(sb_command.ToString());
            XmlNode ndENewCommand = xmlDoc.ImportNode(xdoc_commond.SelectSingleNode(strDataset_command), true);
            root.AppendChild(ndENewCommand);
            xmlDoc.Save(destFileName);
            string id = Guid.NewGuid().ToString();
            using (IDbConnection conn = new SqlConnection(new Libraries.BasePage().LoginSQLBsConnStr.ToString()))
            {
                DynamicParameters param = new DynamicParameters();
                string sql = "INSERT INTO Tb_Print(Id,UserCode,PrintText) VALUES(@Id,@UserCode,@PrintText)";
                conn.Execute(sql, new { Id = id, UserCode = new Libraries.BasePage().LoginUserCode.ToString(), PrintText = xmlDoc.InnerXml });
            }
            return id;
        }

        /// <summary>
        /// Only $UserName$ is replaced; other $…$ tokens pass through unchanged. It is applied to
        /// cell values and to computed column formats.
        /// </summary>
        private string Evaluate(string val)
        {
            string tmpstr = val;
            tmpstr = tmpstr.Replace("$UserName$", _UserName);
            return tmpstr;
        }

        /// <summary>
        /// LF characters are removed, lines are split at CR and fields at '|'. Lines with fewer
        /// than four fields are skipped, and fields 0 and 1 are not read. Field 2 is a template and
        /// field 3 holds ",,,"-separated arguments for {0}, {1} and so on. For example, "a|b|CMD
        /// {0},{1}|3,,,20" adds the non-footer command "CMD 3,20".
        /// </summary>
        private void DealCommandData()
        {
            _CommandData = _CommandData.Replace("\n", "");
            string[] arrCommandDataAll = _CommandData.Split('\r');
            string tmpstr = "";
            foreach (string arrCommandData in arrCommandDataAll)
            {
                string[] arrCommandData_before = arrCommandData.Split('|');
                if (arrCommandData_before.Length >= 4)
                {
                    string command = arrCommandData_before[2];
                    string uplinecol = arrCommandData_before[3];

                    uplinecol = uplinecol.Replace(",,,", "|");
                    string[] arrUpLineCol = uplinecol.Split('|');
                    int colnum = 0;
                    tmpstr = command;
                    foreach (string acol in arrUpLineCol)
                    {
                        tmpstr = tmpstr.Replace("{" + colnum.ToString() + "}", acol);
                        colnum++;
                    }
                    // A line whose template works out to empty adds no command.
                    if (tmpstr != "")
                    {
                        SetCommand(tmpstr);
                        tmpstr = "";
                    }
                }
            }
        }

        /// <summary>
        /// A cell line needs at least six fields. Field 2 equal to "1" marks a footer cell, fields
        /// 3 and 4 are row and column through AppGlobal.StrToInt, and field 5 is the value after
        /// $UserName$ substitution. For example, "a|b|1|2|3|Total" adds a footer cell at relative
        /// row 2, column 3.
        /// </summary>
        private void DealCellData()
        {
            _CellData = _CellData.Replace("\n", "");
            string[] arrCellDataAll = _CellData.Split('\r');
            string tmpstr = "";
            foreach (string arrCellData in arrCellDataAll)
            {
                string[] arrCellData_before = arrCellData.Split('|');
                if (arrCellData_before.Length >= 6)
                {
                    bool IsFoot = false;
                    if (arrCellData_before[2] == "1")
                    {
                        IsFoot = true;
                    }
                    int row = AppGlobal.StrToInt(arrCellData_before[3]);
                    int col = AppGlobal.StrToInt(arrCellData_before[4]);
                    string val = arrCellData_before[5];
                    tmpstr = Evaluate(val);
                    SetCell(row, col, tmpstr, IsFoot);
                }
            }
        }

        /// <summary>
        /// A column line needs at least five fields: the new column name, the format and the
        /// ",,,"-separated source columns. The line is skipped if any of these three is empty.
        /// </summary>
        private void DealColData()
        {
            _ColData = _ColData.Replace("\n", "");
            string[] arrColDataAll = _ColData.Split('\r');
            foreach (string arrColData in arrColDataAll)
            {
                string[] arrColData_before = arrColData.Split('|');
                if (arrColData_before.Length >= 5)
                {
                    string colsign = arrColData_before[2];
                    string colformat = arrColData_before[3];
                    string colval = arrColData_before[4];

                    if (colsign != "" && colformat != "" && colval != "")
                    {
                        SetNewCol(colsign, colformat, colval);
                    }
                }
            }
        }

        /// <summary>
        /// Takes the first row from System_UseRep_ListFilter for CommID and RegType. Non-empty Use*
        /// fields replace the base definitions, and the three are parsed in the order command,
        /// cell, column. When no row comes back nothing changes, so _RepEtCell keeps whatever value
        /// it had before.
        /// </summary>
        private void LoadPrintSet(int CommID, string RegType)
        {
            DataTable dt = new BusinessRule.TWBusinRule().System_UseRep_ListFilter(CommID, RegType);
            if (dt.Rows.Count > 0)
            {
                DataRow drow = dt.Rows[0];
                _RepEtCell = drow["RepEtCell"].ToString();
                _CommandData = drow["CommandData"].ToString();
                _CellData = drow["CellData"].ToString();
                _ColData = drow["ColData"].ToString();

                _UseCommandData = drow["UseCommandData"].ToString();
                _UseCellData = drow["UseCellData"].ToString();
                _UseColData = drow["UseColData"].ToString();

                if (_UseCommandData != "")
                {
                    _CommandData = _UseCommandData;
                }
                if (_UseCellData != "")
                {
                    _CellData = _UseCellData;
                }
                if (_UseColData != "")
                {
                    _ColData = _UseColData;
                }

                //处理CellData等信息
                DealCommandData();
                DealCellData();
                DealColData();
            }
            dt.Dispose();
        }

        /// <summary>
        /// UseRepID 0 selects the public report of type RegType from the report table, where the
        /// override fields are cleared. Any other value selects the non-deleted use-report row
        /// matching CommID and UseRepID, where overrides apply as in the two-argument overload.
        /// </summary>
        private void LoadPrintSet(int CommID, string RegType, long UseRepID)
        {
            string sqlEx = "";
            if (UseRepID != 0)
            {
                sqlEx = " and CommID = " + CommID.ToString() + " and UseRepID = " + UseRepID.ToString() + " and IsDelete = 0  ";
                DBComTables.Sys.TbSystemUseRep ASysF = new DBComTables.Sys.TbSystemUseRep();
                ASysF.SQLEx = sqlEx;
                DataTable dt = new BusinessRule.TWBusinRule().System_UseRep_Base_Filter(ref ASysF);

                if (dt.Rows.Count > 0)
                {
                    DataRow drow = dt.Rows[0];
                    _RepEtCell = drow["RepEtCell"].ToString();
                    _CommandData = drow["CommandData"].ToString();
                    _CellData = drow["CellData"].ToString();
                    _ColData = drow["ColData"].ToString();

                    _UseCommandData = drow["UseCommandData"].ToString();
                    _UseCellData = drow["UseCellData"].ToString();
                    _UseColData = drow["UseColData"].ToString();

                    if (_UseCommandData != "")
                    {
                        _CommandData = _UseCommandData;
                    }
                    if (_UseCellData != "")
                    {
                        _CellData = _UseCellData;
                    }
                    if (_UseColData != "")
                    {
                        _ColData = _UseColData;
                    }

                    //处理CellData等信息
                    DealCommandData();
                    DealCellData();
                    DealColData();
                }
                dt.Dispose();
            }
            else
            {
                // Single quotes in RegType are doubled for the string literal, and a null RegType
                // becomes empty.
                sqlEx = " and RepType = '" + (RegType ?? "").Replace("'", "''") + "' and IsPublic = 1 ";
                DBComTables.Sys.TbSystemReport ASys = new DBComTables.Sys.TbSystemReport();
                ASys.SQLEx = sqlEx;
                DataTable dt = new BusinessRule.TWBusinRule().System_Report_Base_Filter(ref ASys);
                if (dt.Rows.Count > 0)
                {
                    DataRow drow = dt.Rows[0];
                    _RepEtCell = drow["RepEtCell"].ToString();
                    _CommandData = drow["CommandData"].ToString();
                    _CellData = drow["CellData"].ToString();
                    _ColData = drow["ColData"].ToString();

                    // Report rows carry no override data, so the checks below never replace the
                    // base definitions.
                    _UseCommandData = "";
                    _UseCellData = "";
                    _UseColData = "";

                    if (_UseCommandData != "")
                    {
                        _CommandData = _UseCommandData;
                    }
                    if (_UseCellData != "")
                    {
                        _CellData = _UseCellData;
                    }
                    if (_UseColData != "")
                    {
                        _ColData = _UseColData;
                    }

                    //处理CellData等信息
                    DealCommandData();
                    DealCellData();
                    DealColData();
                }
                dt.Dispose();
            }
        }

        /// <summary>
        /// Counts non-overlapping occurrences by how much length is lost when all of them are
        /// removed. For example, "&lt;ROW&gt;a&lt;ROW&gt;" (11 characters) becomes "a" (1
        /// character), a loss of 10, and 10 / 5 = 2. SubStr must be non-empty, because
        /// String.Replace rejects an empty old value.
        /// </summary>
        private int GetStrInTimes(string SouceStr, string SubStr)
        {
            string NewString = SouceStr.ToString();
            NewString = NewString.Replace(SubStr.ToString(), "");
            int DisCount = SouceStr.Length - NewString.Length;
            int StrInTimes = 0;
            if (DisCount > 0)
            {
                StrInTimes = DisCount / SubStr.Length;
            }
            return StrInTimes;
        }

        /// <summary>
        /// Adds a body cell at an absolute sheet row. An exact repeat of row, column and value is
        /// skipped because struct equality matches it.
        /// </summary>
        public void SetCell(int row, int col, string val)
        {
            stCell tmpcell;
            tmpcell.row = row;
            tmpcell.col = col;
            tmpcell.val = val;
            tmpcell.IsFoot = false;
            if (!_cell.Contains(tmpcell))
            {
                _cell.Add(tmpcell);
            }
        }

        /// <summary>
        /// When IsFoot is true, the row counts from the end of the data, using the offset applied
        /// while building the XML.
        /// </summary>
        public void SetCell(int row, int col, string val, bool IsFoot)
        {
            stCell tmpcell;
            tmpcell.row = row;
            tmpcell.col = col;
            tmpcell.val = val;
            tmpcell.IsFoot = IsFoot;
            if (!_cell.Contains(tmpcell))
            {
                _cell.Add(tmpcell);
            }
        }

        /// <summary>
        /// The non-footer command is emitted in the COMMANDS block before the row data.
        /// </summary>
        public void SetCommand(string val)
        {
            stCommand tmpCommand;
            tmpCommand.val = val;
            tmpCommand.IsFoot = false;
            if (!_Command.Contains(tmpCommand))
            {
                _Command.Add(tmpCommand);
            }
        }

        /// <summary>
        /// Footer commands are emitted in the COMMANDS block after CELLDATA.
        /// </summary>
        public void SetCommand(string val, bool IsFoot)
        {
            stCommand tmpCommand;
            tmpCommand.val = val;
            tmpCommand.IsFoot = IsFoot;
            if (!_Command.Contains(tmpCommand))
            {
                _Command.Add(tmpCommand);
            }
        }

        /// <summary>
        /// Queued as a footer command with the text "SetRowHeight row,height", so it comes after
        /// the data and cells.
        /// </summary>
        public void SetRowHeight(int nRow, int nNewHeight)
        {
            SetCommand("SetRowHeight " + nRow.ToString() + "," + nNewHeight.ToString(), true);
        }

        /// <summary>
        /// Loads the template by CommID and RegType. Only if a template name was found does it
        /// build the file names, make sure the dated folder exists, write the XML through
        /// GetPint_Xml and return the print URL; otherwise it returns "". For example, RepEtCell
        /// "R1", Rnd "x", CommID 5 and UserCode "u" give "R1.et" and "R1x_5_u.xml".
        /// </summary>
        public string Print(ref DataTable dTable, int CommID, string RegType)
        {
            string PrintUrl = "";
            string FileNameXml = "";
            string FileNameEt = "";
            LoadPrintSet(CommID, RegType);
            if (_RepEtCell != "")
            {
                if (_Rnd == "")
                {
                    _Rnd = AppGlobal.ReportRnd();
                }
                FileNameEt = _RepEtCell + ".et";
                FileNameXml = _RepEtCell + _Rnd + "_" + CommID.ToString() + "_" + _UserCode + ".xml";

                // One subfolder per day under SaveFileUrl, named yyyyMMdd from the server's local
                // time and created when missing.
                string sSavaFileUrl = Common.Global_Var.SaveFileUrl.ToString() + DateTime.Now.ToString("yyyyMMdd") + "/";
                System.IO.DirectoryInfo mydirectory = new System.IO.DirectoryInfo(sSavaFileUrl);
                if (!mydirectory.Exists)
                {
                    mydirectory.Create();
                }

                string destFileName = sSavaFileUrl + FileNameXml;
                string id = "";
                id = GetPint_Xml(ref dTable, destFileName);
                // The print page receives the XML file name (wj), the template file name (et) and
                // the Tb_Print id (PrintId).
                PrintUrl = Common.Global_Var.PrintFileUrl.ToString() + "/include/print.aspx?wj=" + FileNameXml + "&et=" + FileNameEt + "&PrintId=" + id;

                _ETFile = FileNameEt;
                _XMLFile = FileNameXml;

                //返回文件名
                this.PrintEtFileName = FileNameEt;
                this.PrintFileName = FileNameXml;
            }
            return PrintUrl;
        }

        public string PrintRow(ref DataTable dTable, int CommID, string RegType)
        {
            // Passing -1 makes PrintRow use the two-argument LoadPrintSet.
            return this.PrintRow(ref dTable, CommID, RegType, -1);
        }

        public string PrintRow(ref DataTable dTable, int CommID, string RegType, long UseRepID)
        {
            string PrintUrl = "";
            string FileNameXml = "";
            string FileNameEt = "";
            string id = "";
            // Any value of 0 or more selects the three-argument overload, in which 0 means the
            // public report for RegType.
            if (UseRepID >= 0)
            {
                LoadPrintSet(CommID, RegType, UseRepID);
            }
            else
            {
                LoadPrintSet(CommID, RegType);
            }
            if (_RepEtCell != "")
            {
                if (_Rnd == "")
                {
                    _Rnd = AppGlobal.ReportRnd();
                }
                FileNameEt = _RepEtCell + ".et";
                FileNameXml = _RepEtCell + _Rnd + "_" + CommID.ToString() + "_" + _UserCode + ".xml";

                string sSavaFileUrl = Common.Global_Var.SaveFileUrl.ToString() + DateTime.Now.ToString("yyyyMMdd") + "/";
                System.IO.DirectoryInfo mydirectory = new System.IO.DirectoryInfo(sSavaFileUrl);
                if (!mydirectory.Exists)
                {
                    mydirectory.Create();
                }

                string destFileName = sSavaFileUrl + FileNameXml;
                // Builds through GetPint_XmlRow, so the table must carry Rowdata and CommandData
                // columns.
                id = GetPint_XmlRow(ref dTable, destFileName);
                PrintUrl = Common.Global_Var.PrintFileUrl.ToString() + "/include/print.aspx?wj=" + FileNameXml + "&et=" + FileNameEt + "&PrintId=" + id;

                // Only ETFile and XMLFile are set here; PrintEtFileName and PrintFileName keep
                // their previous values.
                _ETFile = FileNameEt;
                _XMLFile = FileNameXml;
            }
            return PrintUrl;
        }

    }
}
