/*
 * Holds a single settable string, SQLEx, and has no logic.
 */
namespace DBComTables.OAPublicWork
{
    /// <summary>
    /// 购置计划审批明细
    /// </summary>
    public class TbOAPublicWorkBuyPlanCheckDetail
    {
        public string SQLEx { get; set; }
    }
}
