//报表MDI_PIVA_BILL：本项目自己的Crystal报表类（.rpt版式不在库里，替身ReportClass把它当清单打印、显示）
namespace Med_Rep.MDI_PIVA_BILL
{
    /// <summary>
    /// Empty subclass; every behaviour is inherited from ReportClass.
    /// </summary>
    public class MDI_PIVA_BILL : CrystalDecisions.CrystalReports.Engine.ReportClass
    {
    }
}
