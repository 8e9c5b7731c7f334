//报表ZMED_OPD_PD：本项目自己的Crystal报表类（.rpt版式不在库里，替身ReportClass把它当清单打印、显示）
namespace Med_Rep.ZMED_OPD_PD
{
    /// <summary>
    /// Empty subclass; every behaviour here is inherited from ReportClass.
    /// </summary>
    public class ZMED_OPD_PD : CrystalDecisions.CrystalReports.Engine.ReportClass
    {
    }
}
