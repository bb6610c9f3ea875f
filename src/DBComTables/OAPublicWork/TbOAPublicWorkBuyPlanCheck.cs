/*
 * Holds a single settable string, SQLEx, and has no logic.
 */
namespace DBComTables.OAPublicWork
{
    /// <summary>
    /// 购置计划审批
    /// </summary>
    public class TbOAPublicWorkBuyPlanCheck
    {
        public string SQLEx { get; set; }
    }
}
