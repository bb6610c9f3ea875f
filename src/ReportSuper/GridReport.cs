using System;
using System.IO;
using System.Xml;
using System.Configuration;
using System.Data;
using System.Web;
using System.Web.UI;
using Common;

namespace ReportSuper
{
    public abstract class GridReport
    {
        public string ReportViewUrl = AppWebSettings("ReportViewUrl");
        public string ReportDataUrl = AppWebSettings("ReportDataUrl");
        public string ReportGrfUrl = AppWebSettings("ReportGrfUrl");

        public string Data = "";
        public string Data_1 = "";
        public string Data_2 = "";

        public abstract string ReportViewPage { get; set; }
        public abstract string ReportDataPage { get; set; }
        public abstract string ReportGrf { get; set; }

        public abstract bool ToCompress { get; set; }

        public abstract string LoginCorpId { get; set; }

        public abstract string ReportName { get; set; }
        public abstract string Attribute { get; set; }
        public abstract string SubReportEvent { get; set; }
        public abstract string PaperSize { get; set; }
        public abstract string PaperName { get; set; }
        public abstract string PaperWidth { get; set; }
        public abstract string PaperLength { get; set; }
        public abstract string PaperOrientation { get; set; }
        public abstract string PrintDuplex { get; set; }

        public abstract string LeftMargin { get; set; }
        public abstract string RightMargin { get; set; }
        public abstract string TopMargin { get; set; }
        public abstract string BottomMargin { get; set; }

        public abstract string GetReportData(Page DataPage);
        public abstract void PrintReport(Page DataPage);
        public abstract void PrintScript(Page DataPage);

        protected string DefaultLoginCorpId = "1000";

        public Libraries.ReportData ReportData = new Libraries.ReportData();

        public GridReport()
        {
        }

        public static string AppWebSettings(string Key)
        {
            AppSettingsReader objAppSettingReader = new AppSettingsReader();
            string objAppSettingsValueType = "";
            return Convert.ToString(objAppSettingReader.GetValue(Key, objAppSettingsValueType.GetType()));
        }

        /// <summary>
        /// 读取Xml字符串并转换为DataSet
        /// </summary>
        /// <param name="xmlStr">Xml字符串</param>
        /// <returns>DataSet</returns>
        protected DataSet XmlToDataSet(string xmlStr)
        {
            if (xmlStr != "")
            {
                StringReader stream = null;
                XmlTextReader reader = null;
                try
                {
                    DataSet xmlDS = new DataSet();
                    stream = new StringReader(xmlStr);
                    //从stream装载到XmlTextReader
                    reader = new XmlTextReader(stream);
                    reader.XmlResolver = null;

                    //用ReadXml方法直接读取
                    xmlDS.ReadXml(reader);
                    return xmlDS;
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                finally
                {
                    if (reader != null)
                    {
                        //清除缓存，并关闭打开的Xml文件
                        reader.Close();
                        stream.Close();
                        stream.Close();
                    }
                }
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// 读取Xml字符串并转换为DataTable
        /// </summary>
        /// <param name="xmlStr">Xml字符串</param>
        /// <returns>DataTable</returns>
        public DataTable XmlToDatatTable(string xmlStr)
        {
            return XmlToDataSet(xmlStr).Tables[0];
        }

    }
}
