/*
 * Reads the unit name and the stub-list printer setting through Global.GetSysParm on every access.
 * It also passes a return charge on to InFeeList as entry type "1", with dQty unchanged.
 */
using System;
using Share;

namespace Omd_Class
{
    public partial class Imd_Class
    {
        //医院名称
        public static string UnitName
        {
            get { return Global.GetSysParm("UNIT_NAME"); }
        }

        //存根联是否按INI中的打印机打印
        public static string sUdomListPrinterNm
        {
            get { return Global.GetSysParm("UDOM_LIST_PRN"); }
        }

        //退药记帐：退药时数量为负（冲减费用），取消退药时为正
        public static int MedBack1(string sDt_Seq, int iOrd_Seq, string sPrc_Cde, string sDiv_Cde, string sUser_Id, string sBed_Cde, double dQty, double dPrc, string sNote, out string sMess)
        {
            return InFeeList("1", sDt_Seq, iOrd_Seq, sDiv_Cde, sUser_Id, sBed_Cde, dQty, out sMess);
        }
    }
}
