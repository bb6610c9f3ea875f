/*
 * Plain property bag of an id, strings and an integer IsEmpty flag; nothing here checks or
 * converts the values.
 */
namespace DBComTables.Charges
{
    /// <summary>
    /// 预交收据打印数据
    /// </summary>
    public class TbReportPreReceipt
    {
        public int CommID { get; set; }
        public string PrintDate { get; set; }
        public string UserCode { get; set; }
        public int IsEmpty { get; set; }
        public string BillsSign { get; set; }
        public string Rowdata { get; set; }
        public string CommandData { get; set; }
    }
}
