/*
 * Holds a single settable string, SQLEx, and has no logic.
 */
namespace DBComTables.Sys
{
    /// <summary>
    /// 报表打印设置
    /// </summary>
    public class TbSystemReport
    {
        public string SQLEx { get; set; }
    }
}
