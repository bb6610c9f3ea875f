/*
 * Declares plain data records with public fields and no methods: a cell with row, column, text and
 * a foot flag; a command text with the same flag; a new-column sign, format and value; field
 * metadata with a column width; per-meter fee figures; and a fee's due, start and end dates. As
 * structs they are copied on assignment, so editing a copy leaves the original unchanged.
 */
using System.Web;


using BusinessRule;
using TypeRule;
using DBComTables.Facility;
using DBComTables.Enterprise;
using DBComTables.Charges;
using DBComTables.Users;
using DBComTables.Bases;
using DBComTables.Payment;

using Model.Charges;
using DBUtility;

//公共类 基础库
namespace ReportSuper
{
    struct stCell
    {
        public int row;
        public int col;
        public string val;
        public bool IsFoot;
    }
    struct stCommand
    {
        public string val;
        public bool IsFoot;
    }
    struct stNewCol
    {
        public string colsign;
        public string colformat;
        public string colval;
    }

    public struct structField
    {
        public string FieldSign;//字段名
        public string FieldName;//中文名
        public string FieldDateType;//数据类型：int、varchar、datetime、int identity、money,double、decimal

        public string FieldValue;
        public int FieldWidth;//列宽
    }


    public struct structMeterFees
    {
        public int CommID;
        public long RoomID;
        public long MeterID;

        public string ListDate;
        public decimal Amount;//用量
        public long FeesID;//费用ID
        public int IsCharge;
        public int IsBank;
        public int IsFreeze;
        public int IsProperty;
        public int IsPrec;
        public decimal DueAmount;
        public decimal DebtsAmount;



    }


    public struct structFees
    {
        /// <summary>
        /// All three fee dates are held as strings, so they must be parsed before they can be
        /// compared or used in date arithmetic.
        /// </summary>
        public string FeesDueDate;
        public string FeesStateDate;
        public string FeesEndDate;
        public decimal DueAmount;
    }
}
