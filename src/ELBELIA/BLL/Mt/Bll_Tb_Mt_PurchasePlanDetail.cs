namespace ELBELIA.BLL.Mt
{
    /// <summary>
    /// 采购计划明细(Tb_Mt_PurchasePlanDetail)，报表只建对象，明细由 Libraries 取
    /// </summary>
    public class Bll_Tb_Mt_PurchasePlanDetail
    {
    }
}
