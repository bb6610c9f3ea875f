namespace ELBELIA.BLL.Mt
{
    /// <summary>
    /// 调拨单
    /// </summary>
    public class Bll_Tb_Mt_Allocation
    {
    }
}
