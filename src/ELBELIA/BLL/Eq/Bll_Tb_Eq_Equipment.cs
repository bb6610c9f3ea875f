/*
 * Empty class, plus an HM.BLL.Eq subclass with the same name that adds nothing.
 */
namespace ELBELIA.BLL.Eq
{
    /// <summary>
    /// 设备(报表只创建它，不调用成员)
    /// </summary>
    public class Bll_Tb_Eq_Equipment
    {
    }
}

namespace HM.BLL.Eq
{
    public class Bll_Tb_Eq_Equipment : ELBELIA.BLL.Eq.Bll_Tb_Eq_Equipment { }
}
