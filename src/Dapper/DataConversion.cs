/*
 * Turns a data reader into a DataSet with one DataTable per result set, in order, and disposes the
 * reader; a reader that is already closed yields an empty DataSet.
 */
using System.Data;

namespace Dapper
{
    /// <summary>
    /// 将 Dapper 的读取结果转换为 DataSet
    /// </summary>
    public static class DataConversion
    {
        public static DataSet ToDataSet(this IDataReader reader)
        {
            DataSet ds = new DataSet();
            using (reader)
            {
                //DataTable.Load 读完一个结果集后转到下一个，读完最后一个时关闭
                while (!reader.IsClosed)
                {
                    DataTable dt = new DataTable();
                    dt.Load(reader);
                    ds.Tables.Add(dt);
                }
            }
            return ds;
        }
    }
}
