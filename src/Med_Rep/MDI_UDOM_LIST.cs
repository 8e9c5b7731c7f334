//报表MDI_UDOM_LIST：本项目自己的Crystal报表类（.rpt版式不在库里，替身ReportClass把它当清单打印、显示）
namespace Med_Rep.MDI_UDOM_LIST
{
    /// <summary>
    /// Empty subclass; listing, printing and display all come from ReportClass.
    /// </summary>
    public class MDI_UDOM_LIST : CrystalDecisions.CrystalReports.Engine.ReportClass
    {
    }
}
