/*
 * Plain property bag of long ids, an integer PrintTimes and strings; it does no validation, so
 * callers keep the values consistent.
 */
namespace DBComTables.Charges
{
    /// <summary>
    /// 收据打印数据
    /// </summary>
    public class TbReportReceipt
    {
        public int CommID { get; set; }
        public long RepID { get; set; }
        public string PrintDate { get; set; }
        public long CustID { get; set; }
        public long RoomID { get; set; }
        public int PrintTimes { get; set; }
        public string UserCode { get; set; }
        public string BillsSign { get; set; }
        public string Rowdata { get; set; }
        public string CommandData { get; set; }
    }
}
