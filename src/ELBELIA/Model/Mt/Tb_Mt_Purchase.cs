/*
 * Plain holder of three string properties (id, number and warehouse name) with no logic.
 */
namespace ELBELIA.Model.Mt
{
    /// <summary>
    /// 采购申请单
    /// </summary>
    public class Tb_Mt_Purchase
    {
        public string Id { get; set; }
        public string PurchaseNum { get; set; }
        public string PurchaseWareHouseName { get; set; }
    }
}
