namespace BusinessRule
{
    /// <summary>
    /// 预交款明细的款项方式(Tb_HSPR_PreCostsDetail.AccountWay)
    /// </summary>
    public enum TWAccountWay
    {
        /// <summary>预交收款</summary>
        PreCosts = 1,
        /// <summary>预交余额退款(预交退款凭据取 AccountWay = 8)</summary>
        PreRefund = 8
    }
}
