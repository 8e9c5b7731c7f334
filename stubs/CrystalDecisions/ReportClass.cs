// Stand-in for Crystal Reports' CrystalDecisions.CrystalReports.Engine.ReportClass,
// the base of the report classes Crystal generates; here it adds nothing to ReportDocument.
namespace CrystalDecisions.CrystalReports.Engine
{
    public class ReportClass : ReportDocument
    {
    }
}
