/*
 * Plain property bag of ids, date strings, a user code, two data strings and integer flags, with
 * no behaviour, so callers decide what IsEmpty and CreateMode mean.
 */
namespace DBComTables.Charges
{
    /// <summary>
    /// 回单打印数据
    /// </summary>
    public class TbReportPayment
    {
        public int CommID { get; set; }
        public string PrintDate { get; set; }
        public string FeesStateDate { get; set; }
        public string FeesEndDate { get; set; }
        public string UserCode { get; set; }
        public long CustID { get; set; }
        public long RoomID { get; set; }
        public string Rowdata { get; set; }
        public string CommandData { get; set; }
        public int IsEmpty { get; set; }
        public int CreateMode { get; set; }
        public long UseRepID { get; set; }
    }
}
