/*
 * Reads asset receipt headers and detail lines using the connection string given at construction.
 * Each method passes the table object's SQLEx straight to DbHelperSQL.Filter.
 */
using System.Data;
using DBComTables.Asset;

namespace BusinessRule
{
    /// <summary>
    /// 资产领用
    /// </summary>
    public class TWAsset
    {
        private readonly string ConnStr;

        public TWAsset(string SQLConnStr)
        {
            ConnStr = SQLConnStr;
        }

        public DataTable ReceiptFilter(ref TbAssetReceipt Table)
        {
            // Table is passed by ref, but only its SQLEx is read.
            return DbHelperSQL.Filter(ConnStr, "Tb_Asset_Receipt", Table.SQLEx);
        }

        public DataTable ReceiptDetailFilter(ref TbAssetReceiptDetail Table)
        {
            return DbHelperSQL.Filter(ConnStr, "Tb_Asset_ReceiptDetail", Table.SQLEx);
        }
    }
}
