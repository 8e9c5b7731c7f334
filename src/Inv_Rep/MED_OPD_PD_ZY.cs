//报表MED_OPD_PD_ZY：本项目自己的Crystal报表类（.rpt版式不在库里，替身ReportClass把它当清单打印、显示）
namespace Inv_Rep.MED_OPD_PD_ZY
{
    /// <summary>
    /// Empty subclass; all listing, printing and display come from ReportClass.
    /// </summary>
    public class MED_OPD_PD_ZY : CrystalDecisions.CrystalReports.Engine.ReportClass
    {
    }
}
