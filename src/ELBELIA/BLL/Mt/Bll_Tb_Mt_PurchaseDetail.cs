namespace ELBELIA.BLL.Mt
{
    /// <summary>
    /// 采购申请单明细(Tb_Mt_PurchaseDetail)，报表只建对象，明细由 Libraries 取
    /// </summary>
    public class Bll_Tb_Mt_PurchaseDetail
    {
    }
}
