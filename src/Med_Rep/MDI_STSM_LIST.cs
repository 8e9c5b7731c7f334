//报表MDI_STSM_LIST：本项目自己的Crystal报表类（.rpt版式不在库里，替身ReportClass把它当清单打印、显示）
namespace Med_Rep.MDI_STSM_LIST
{
    /// <summary>
    /// Empty subclass; all behaviour is inherited from ReportClass unchanged.
    /// </summary>
    public class MDI_STSM_LIST : CrystalDecisions.CrystalReports.Engine.ReportClass
    {
    }
}
