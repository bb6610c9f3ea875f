/*
 * Builds the print output for one incident by filling an AppPrint cell template. GetReportData
 * takes the first row of the Attribute XML and hands its values to GetIncidentReport.
 * GetIncidentReport loads the incident and chooses a template from DispType and whether
 * coordination records exist. 报事协调单B is used for DispType "2" with records, 报事协调单A for "2"
 * without, and 报事派工单 for every other value. All three templates print from the incident row
 * itself. The coordination records only decide which template is used.
 */
using System;
using System.Data;
using DBUtility;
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
	class Report报事派工协调单1757 : Report
	{	
		public Report报事派工协调单1757()
		{
		}
		/// <summary>
		/// Returns an empty string when no incident matches IncidentID. Otherwise it returns the
		/// output of the Print or PrintRow call in the chosen branch.
		/// </summary>
		public string GetIncidentReport(string LoginSQLConnStr,string LoginCommID,string LoginCorpID,string LoginCorpRegionCode,string LoginUserCode,string LoginUserName,string ApplicationPath,string IncidentID,string LoginImgLogo1)
		{
			string result = "";

			//获取主表信息
			DBComTables.HSPR.TbHSPRIncidentAccept TempTable = new DBComTables.HSPR.TbHSPRIncidentAccept();
			// The incident ID is parsed with StrToLong, and the filter object is passed by
			// reference.
			TempTable.IncidentID = AppGlobal.StrToLong(IncidentID);
			DataTable MainTable = new BusinessRule.TWBusinRule(LoginSQLConnStr).HSPR_IncidentAccept_Filter(ref TempTable);

			AppPrint AP = new AppPrint();

			AP.ApplicationPath = ApplicationPath;
			// Date formatting is on, and the user's name and code are set before any cells are
			// filled.
			AP.IsFormatDate = true;
            AP.UserName = LoginUserName;
            AP.UserCode = LoginUserCode;

            AP.Rnd = AppGlobal.ReportRnd();

            // Only the first row is used. With no rows, result stays empty.
            if (MainTable.Rows.Count > 0)
            {
                // DispType "2" selects a coordination template. Any other value selects the
                // dispatch template.
                DataRow TempRow = MainTable.Rows[0];
                //招租派工单
                if (TempRow["DispType"].ToString() == "2")
                {
                    //获取详细信息
                    string SQLEx = " and CommID = " + AppGlobal.StrToInt(LoginCommID) + " and IncidentID = " + AppGlobal.StrToLong(IncidentID) + " and IsDelete = 0  order by CoordinateDate asc ";
                    // The clause restricts records to this community and incident with IsDelete =
                    // 0, ordered by CoordinateDate. Both IDs are converted to numbers before
                    // concatenation.
                    DBComTables.HSPR.TbHSPRIncidentCoordinate TempIncidentCoordinateTable = new DBComTables.HSPR.TbHSPRIncidentCoordinate();
                    TempIncidentCoordinateTable.SQLEx = SQLEx;
                    DataTable TempIncidentCoordinateData = new BusinessRule.TWBusinRule(LoginSQLConnStr).HSPR_IncidentCoordinate_Filter(ref TempIncidentCoordinateTable);
                    // The count alone picks the template. The record contents are not written into
                    // the report.
                    if (TempIncidentCoordinateData.Rows.Count > 0)
                    {
                        //整理报表数据
                        string incidentDate = AppGlobal.StrDateToDate(TempRow["IncidentDate"].ToString());
                        // Cell (4, 7) gets IncidentDate after StrDateToDate conversion, while cell
                        // (6, 9) below gets the raw IncidentDate text.
                        AP.SetCell(4, 2, AppGlobal.GetCommName(AppGlobal.StrToInt(LoginCommID),  LoginSQLConnStr));
                        AP.SetCell(4, 7, incidentDate);
                        AP.SetCell(4, 11, TempRow["CoordinateNum"].ToString());

                        AP.SetCell(6, 4, TempRow["RoomSign"].ToString());
                        AP.SetCell(6, 7, TempRow["CustName"].ToString());
                        AP.SetCell(6, 9, TempRow["IncidentDate"].ToString());

                        AP.SetCell(7, 4, TempRow["ReserveDate"].ToString());
                        AP.SetCell(7, 7, TempRow["Phone"].ToString());

                        AP.SetCell(8, 3, TempRow["IncidentContent"].ToString());


                        AP.SetCell(11, 9, TempRow["AdmiMan"].ToString());
                        AP.SetCell(11, 10, TempRow["IncidentDate"].ToString());

                        // Template B is printed with PrintRow over MainTable.
                        result = AP.PrintRow(ref MainTable, AppGlobal.StrToInt(LoginCommID), "报事协调单B");

                    }
                    else
                    {
                        string incidentDate = AppGlobal.StrDateToDate(TempRow["IncidentDate"].ToString());
                        // StayTime goes through the same conversion as IncidentDate.
                        string staytime = AppGlobal.StrDateToDate(TempRow["StayTime"].ToString());

                        // When the converted stay time is null or empty, cell (6, 11) shows the
                        // placeholder 未录入数据 instead.
                        if (!string.IsNullOrEmpty(staytime))
                        {
                            AP.SetCell(6, 11, staytime);
                        }
                        else {
                            AP.SetCell(6, 11, "未录入数据");
                        }

                        //整理报表数据
                        AP.SetCell(4, 2,  AppGlobal.GetCommName(AppGlobal.StrToInt(LoginCommID),  LoginSQLConnStr));
                        AP.SetCell(4, 7, incidentDate);
                        AP.SetCell(4, 11, TempRow["CoordinateNum"].ToString());

                        AP.SetCell(6, 4, TempRow["RoomSign"].ToString());
                        AP.SetCell(6, 7, TempRow["CustName"].ToString());
                        AP.SetCell(6, 9, TempRow["IncidentDate"].ToString());


                        AP.SetCell(7, 4, TempRow["ReserveDate"].ToString());
                        AP.SetCell(7, 7, TempRow["Phone"].ToString());

                        AP.SetCell(8, 3, TempRow["IncidentContent"].ToString());


                        AP.SetCell(11, 9, TempRow["AdmiMan"].ToString());
                        AP.SetCell(11, 10, TempRow["IncidentDate"].ToString());


                        // Template A prints from MainTable with Print.
                        result = AP.Print(ref MainTable, AppGlobal.StrToInt(LoginCommID), "报事协调单A");
                    }
                }
                else//维修派工单
                {
                            // The dispatch branch repeats the template A cell layout, including
                            // the stay-time placeholder, but prints with 报事派工单.
                            string incidentDate = AppGlobal.StrDateToDate(TempRow["IncidentDate"].ToString());
                            string staytime = AppGlobal.StrDateToDate(TempRow["StayTime"].ToString());

                            if (!string.IsNullOrEmpty(staytime))
                            {
                                AP.SetCell(6, 11, staytime);
                            }
                            else
                            {
                                AP.SetCell(6, 11, "未录入数据");
                            }

                            //整理报表数据
                            AP.SetCell(4, 2, AppGlobal.GetCommName(AppGlobal.StrToInt(LoginCommID),  LoginSQLConnStr));
                            AP.SetCell(4, 7, incidentDate);
                            AP.SetCell(4, 11, TempRow["CoordinateNum"].ToString());

                            AP.SetCell(6, 4, TempRow["RoomSign"].ToString());
                            AP.SetCell(6, 7, TempRow["CustName"].ToString());
                            AP.SetCell(6, 9, TempRow["IncidentDate"].ToString());


                            AP.SetCell(7, 4, TempRow["ReserveDate"].ToString());
                            AP.SetCell(7, 7, TempRow["Phone"].ToString());

                            AP.SetCell(8, 3, TempRow["IncidentContent"].ToString());

                           

                            AP.SetCell(11, 9, TempRow["AdmiMan"].ToString());
                            AP.SetCell(11, 10, TempRow["IncidentDate"].ToString());

                            result = AP.Print(ref MainTable, AppGlobal.StrToInt(LoginCommID), "报事派工单");
                }
            }
			
			return result;
		}
		/// <summary>
		/// If the attribute XML yields no rows, nothing is printed and an empty string is returned.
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

					
				// Every named column must be present in the attribute row, or the DataRow indexer
				// throws ArgumentException.
				result  = GetIncidentReport(Row0["LoginSQLConnStr"].ToString(),Row0["LoginCommID"].ToString(),Row0["LoginCorpID"].ToString(),Row0["LoginCorpRegionCode"].ToString(),Row0["LoginUserCode"].ToString(),Row0["LoginUserName"].ToString(),Row0["ApplicationPath"].ToString(),Row0["IncidentID"].ToString(),Row0["LoginImgLogo1"].ToString());	
				
				
				
			}
			
			TempTable.Dispose();
						
			return result; 
		}
	}
}
