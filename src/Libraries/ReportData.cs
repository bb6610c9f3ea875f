/*
 * Writes DataSets as one root element named xml for the report viewer. Rows of the first table
 * become row elements and rows of later tables are named after their table. The first row of each
 * parameter table becomes a _grparam element. The text is returned as is, or Deflate-compressed
 * and Base64-encoded.
 */
using System;
using System.Data;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Xml;
using System.Web.UI;

namespace Libraries
{
    /// <summary>
    /// 生成 Grid++Report 的 XML 数据：明细行为 row 节点，报表参数为 _grparam 节点
    /// </summary>
    public class ReportData
    {
        public string GenNodeXmlData(Page DataPage, DataSet RowData, bool ToCompress)
        {
            return GenNodeXmlData(DataPage, RowData, null, ToCompress);
        }

        public string GenNodeXmlData(Page DataPage, DataSet RowData, DataSet ParamData, bool ToCompress)
        {
            StringBuilder sb = new StringBuilder();
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.OmitXmlDeclaration = true;
            using (XmlWriter writer = XmlWriter.Create(sb, settings))
            {
                writer.WriteStartElement("xml");
                if (RowData != null)
                {
                    for (int t = 0; t < RowData.Tables.Count; t++)
                    {
                        DataTable table = RowData.Tables[t];
                        foreach (DataRow dr in table.Rows)
                        {
                            // Only table 0 is renamed to row; a second table named Detail gives
                            // Detail elements, and XmlConvert encodes any characters in table
                            // names that XML does not allow.
                            WriteRow(writer, t == 0 ? "row" : table.TableName, dr);
                        }
                    }
                }
                if (ParamData != null)
                {
                    foreach (DataTable table in ParamData.Tables)
                    {
                        // A parameter table with no rows writes nothing.
                        if (table.Rows.Count > 0)
                        {
                            WriteRow(writer, "_grparam", table.Rows[0]);
                        }
                    }
                }
                writer.WriteEndElement();
            }
            if (!ToCompress)
            {
                return sb.ToString();
            }
            using (MemoryStream ms = new MemoryStream())
            {
                // The DeflateStream must be disposed before ms.ToArray so its last block reaches
                // the stream; the output is raw Deflate, with no zlib or gzip header.
                using (DeflateStream zip = new DeflateStream(ms, CompressionMode.Compress))
                {
                    byte[] bytes = Encoding.UTF8.GetBytes(sb.ToString());
                    zip.Write(bytes, 0, bytes.Length);
                }
                return Convert.ToBase64String(ms.ToArray());
            }
        }

        private static void WriteRow(XmlWriter writer, string NodeName, DataRow dr)
        {
            writer.WriteStartElement(XmlConvert.EncodeLocalName(NodeName));
            foreach (DataColumn dc in dr.Table.Columns)
            {
                // Null cells are left out rather than written empty, so a missing element means
                // DBNull.
                if (dr[dc] == DBNull.Value)
                {
                    continue;
                }
                object value = dr[dc];
                // DateTime uses a fixed yyyy-MM-dd HH:mm:ss text and other values use the
                // invariant culture, so 1234.5 stays "1234.5" whatever the server's culture is.
                string text = value is DateTime ? ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss")
                    : Convert.ToString(value, CultureInfo.InvariantCulture);
                writer.WriteElementString(XmlConvert.EncodeLocalName(dc.ColumnName), text);
            }
            writer.WriteEndElement();
        }
    }
}
