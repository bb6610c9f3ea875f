/*
 * Holds a single settable string, SQLEx, and has no logic.
 */
namespace DBComTables.Sys
{
    /// <summary>
    /// 管理处使用的报表打印设置
    /// </summary>
    public class TbSystemUseRep
    {
        public string SQLEx { get; set; }
    }
}
