namespace DBComTables.Sys
{
    /// <summary>
    /// 系统用户
    /// </summary>
    public class TbSysUser
    {
        public string SQLEx { get; set; }
    }
}
