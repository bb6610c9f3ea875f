namespace ELBELIA.BLL.Mt
{
    /// <summary>
    /// 调拨单明细
    /// </summary>
    public class Bll_Tb_Mt_AllocationDetail
    {
    }
}
