/*
 * Fills one of three print templates for a single incident, selected by ID, and returns the text
 * produced by AppPrint. GetReportData takes the first row of the Attribute XML and passes its
 * login, path, incident and logo fields to GetIncidentReport. GetIncidentReport loads the incident
 * and branches on DispType. Value "2" with coordination records uses the row-based template
 * 报事协调单B. Value "2" without records uses 报事协调单A. Any other value uses 报事派工单. All SetCell and
 * SetCommand calls on the AppPrint object come before the single Print or PrintRow call that
 * yields the result.
 */
using System;
using System.Data;
using DBUtility;
using System.Text;						
using AccessUtility;
using System.Drawing.Printing;
using AccessUtility.EmbedPrint;  
using AccessUtility.ExtraPrint;
using HM.Model.PM;
using HM.BLL.PM;
using HM.DBUtility;
namespace ReportSuper
{
	/// <summary>
	/// 报事协调单
	/// </summary>
	class Report报事派工协调单133154 : Report
	{	
		public Report报事派工协调单133154()
		{
		}
		/// <summary>
		/// Returns an empty string when no incident matches IncidentID. Otherwise it returns the
		/// output of the Print or PrintRow call at the end of the chosen branch.
		/// </summary>
		public string GetIncidentReport(string LoginSQLConnStr,string LoginCommID,string LoginCorpID,string LoginCorpRegionCode,string LoginUserCode,string LoginUserName,string ApplicationPath,string IncidentID,string LoginImgLogo1)
		{
			string result = "";

			//获取主表信息
			DBComTables.HSPR.TbHSPRIncidentAccept TempTable = new DBComTables.HSPR.TbHSPRIncidentAccept();
			// IncidentID is converted with StrToLong and the filter object is passed by reference
			// to the accept-table filter.
			TempTable.IncidentID = AppGlobal.StrToLong(IncidentID);
			DataTable MainTable = new BusinessRule.TWBusinRule(LoginSQLConnStr).HSPR_IncidentAccept_Filter(ref TempTable);

			// AP collects cell values and layout commands until Print or PrintRow renders them.
			// Date formatting is switched on, and the current user's name and code are attached.
			AppPrint AP = new AppPrint();

			AP.ApplicationPath = ApplicationPath;
			AP.IsFormatDate = true;
            AP.UserName = LoginUserName;
            AP.UserCode = LoginUserCode;

            AP.Rnd = AppGlobal.ReportRnd();


			// Only the first matching row is used. With zero rows no template is filled and result
			// stays empty.
			if(MainTable.Rows.Count > 0)
			{
				// DispType "2" selects the coordination forms. Any other value, including an empty
				// one, falls to the dispatch form.
				DataRow TempRow = MainTable.Rows[0];                

				//招租派工单

                if (TempRow["DispType"].ToString() == "2")
                {
                    //获取详细信息
                    string SQLEx = " and CommID = " + AppGlobal.StrToInt(LoginCommID) + " and IncidentID = " + AppGlobal.StrToLong(IncidentID) + " and IsDelete = 0  order by CoordinateDate asc " ;
                    // The extra clause filters by community, incident and IsDelete = 0, ordered by
                    // CoordinateDate ascending. Both IDs are converted to numbers first, so only
                    // numeric values enter the clause.
                    DBComTables.HSPR.TbHSPRIncidentCoordinate TempIncidentCoordinateTable = new DBComTables.HSPR.TbHSPRIncidentCoordinate();
                    TempIncidentCoordinateTable.SQLEx = SQLEx;
                    DataTable TempIncidentCoordinateData = new BusinessRule.TWBusinRule(LoginSQLConnStr).HSPR_IncidentCoordinate_Filter(ref TempIncidentCoordinateTable);
                    // With at least one coordination record, template B is used and every record
                    // is passed in as row data. With none, template A is filled from the incident
                    // row alone.
                    if (TempIncidentCoordinateData.Rows.Count > 0)
                    {
                        //整理报表数据
                        AP.SetCell(4, 3, TempRow["CustName"].ToString());
                        AP.SetCell(4, 8, TempRow["CoordinateNum"].ToString());

                        AP.SetCell(5, 3, TempRow["IncidentNum"].ToString());
                        AP.SetCell(5, 6, TempRow["IncidentPlace"].ToString());
                        AP.SetCell(5, 8, TempRow["TypeName"].ToString());

                        AP.SetCell(6, 3, TempRow["IncidentDate"].ToString());
                        AP.SetCell(6, 6, TempRow["RoomSign"].ToString());
                        AP.SetCell(6, 8, TempRow["IncidentMan"].ToString());

                        AP.SetCell(7, 3, TempRow["ReserveDate"].ToString());
                        AP.SetCell(7, 6, TempRow["Phone"].ToString());

                        AP.SetCell(8, 3, TempRow["IncidentContent"].ToString());



                        //跳转处理
                        DataTable dt = new DataTable();
                        // PrintRow receives a one-row table. Rowdata holds every coordination
                        // record as concatenated <Row> fragments, and CommandData is empty.
                        dt.Columns.Add("Rowdata", typeof(String));
                        dt.Columns.Add("CommandData", typeof(String));

                        DataRow row = dt.NewRow();
                        StringBuilder tempData = new StringBuilder();
                        // Each record adds
                        // <Row><xtr>man</xtr><xtsj>date</xtsj><xtnr>content</xtnr></Row>.
                        // SecurityElement.Escape turns &, <, >, " and ' in the man and content
                        // into XML entities. The date is not escaped.
                        for (int i = 0; i < TempIncidentCoordinateData.Rows.Count; i++)
                        {
                            tempData.Append("<Row>");
                            tempData.Append("<xtr>" + System.Security.SecurityElement.Escape(TempIncidentCoordinateData.Rows[i]["CoordinateMan"].ToString()) + "</xtr>");
                            tempData.Append("<xtsj>" + TempIncidentCoordinateData.Rows[i]["CoordinateDate"].ToString() + "</xtsj>");
                            tempData.Append("<xtnr>" + System.Security.SecurityElement.Escape(TempIncidentCoordinateData.Rows[i]["CoordinateContent"].ToString()) + "</xtnr>");
                            tempData.Append("</Row>");
                        }


                        row["Rowdata"] = tempData.ToString();
                        row["CommandData"] = "";
                        dt.Rows.Add(row);
                        // AcceptChanges marks the added row as unchanged before the table is
                        // handed to PrintRow.
                        dt.AcceptChanges();

                        // The merge span grows by 4 per record beyond the first. One record gives
                        // 21, and three records give 21 + 2 × 4 = 29.
                        int RowSpan=21+(TempIncidentCoordinateData.Rows.Count-1)*4;
                        AP.SetCommand("MergeCells 18,2," + RowSpan+ ",2", true);

                                               
                        // The logo path is placed inside double quotes in the command text.
                        AP.SetCommand("InsertCellImage 2,2,\"" + LoginImgLogo1 + "\",402", true);

                        // Template B prints from the built row table, not from MainTable.
                        result = AP.PrintRow(ref dt, AppGlobal.StrToInt(LoginCommID), "报事协调单B");

                    }
                    else
                    {
                        
                        //整理报表数据
                        AP.SetCell(2, 4, AppGlobal.GetCommName(AppGlobal.StrToInt(LoginCommID), LoginSQLConnStr) + "协调单");
                        // Template A also puts the community name followed by 协调单 into the heading
                        // cell.
                        AP.SetCell(4, 3, TempRow["CustName"].ToString());
                        AP.SetCell(4, 8, TempRow["CoordinateNum"].ToString());

                        AP.SetCell(5, 3, TempRow["IncidentNum"].ToString());
                        AP.SetCell(5, 6, TempRow["IncidentPlace"].ToString());
                        AP.SetCell(5, 8, TempRow["TypeName"].ToString());

                        AP.SetCell(6, 3, TempRow["IncidentDate"].ToString());
                        
                        

                        AP.SetCell(6, 8, TempRow["IncidentMan"].ToString());

                        AP.SetCell(7, 3, TempRow["ReserveDate"].ToString());
                        AP.SetCell(7, 6, TempRow["Phone"].ToString());

                        AP.SetCell(8, 3, TempRow["IncidentContent"].ToString());

                        AP.SetCell(34, 3, TempRow["DealMan"].ToString());
                        // StrToDate followed by ToShortDateString formats the dispatch date in the
                        // current culture's short date pattern.
                        AP.SetCell(34, 5, "时间:" + AppGlobal.StrToDate(TempRow["DispDate"].ToString()).ToShortDateString());

                        // When RoomSign is empty, cell (6, 6) shows RegionalName instead.
                        if (TempRow["RoomSign"].ToString() == "")
                        {
                            AP.SetCell(6, 6, TempRow["RegionalName"].ToString());
                        }
                        else
                        {
                            AP.SetCell(6, 6, TempRow["RoomSign"].ToString());
                        }


                        //图像处理
                        AP.SetCommand("InsertCellImage 2,2,\"" + LoginImgLogo1 + "\",402", true);

                        result = AP.Print(ref MainTable, AppGlobal.StrToInt(LoginCommID), "报事协调单A");
                    }
                }
                else//派工单
                {

                    // The dispatch form uses a different cell layout and adds no logo command.
                    // IncidentDate is written to two cells.
                    AP.SetCell(4, 3, TempRow["IncidentNum"].ToString());
                    AP.SetCell(5, 4, AppGlobal.GetCommName(AppGlobal.StrToInt(LoginCommID),LoginSQLConnStr));
                    AP.SetCell(5, 7, TempRow["CustName"].ToString());
                    AP.SetCell(5, 9, TempRow["Phone"].ToString());
                    AP.SetCell(6, 4, TempRow["IncidentDate"].ToString());
                    AP.SetCell(7, 4, TempRow["TypeName"].ToString());
                    AP.SetCell(7, 6, TempRow["IncidentPlace"].ToString());
                    AP.SetCell(8, 4, TempRow["IncidentContent"].ToString());
                    
                    
                    AP.SetCell(9, 4, TempRow["AdmiMan"].ToString());
                    AP.SetCell(9, 9, TempRow["IncidentDate"].ToString());
                    AP.SetCell(10, 4, TempRow["ReserveDate"].ToString());





                    result = AP.Print(ref MainTable, AppGlobal.StrToInt(LoginCommID), "报事派工单");
                }
                
			}
			
			return result;
		}
		/// <summary>
		/// If the attribute XML yields no rows, no report is built and an empty string is returned.
		/// </summary>
		public override string GetReportData(DataSet Ds,string Attribute)   
		{
			string result = "";		
			DataTable TempTable = Ds.Tables[0].Copy();

			//取出属性信息			
			DataTable AttributeTable = XmlToDatatTable(Attribute);
			if(AttributeTable.Rows.Count > 0)
			{
				DataRow Row0 = AttributeTable.Rows[0];									 

				// Every named column must exist in the attribute row, or the DataRow indexer
				// throws ArgumentException.
				result  = GetIncidentReport(Row0["LoginSQLConnStr"].ToString(),Row0["LoginCommID"].ToString(),Row0["LoginCorpID"].ToString(),Row0["LoginCorpRegionCode"].ToString(),Row0["LoginUserCode"].ToString(),Row0["LoginUserName"].ToString(),Row0["ApplicationPath"].ToString(),Row0["IncidentID"].ToString(),Row0["LoginImgLogo1"].ToString());	
				
			}

			TempTable.Dispose();
						
			return result; 
		}
	}
}
