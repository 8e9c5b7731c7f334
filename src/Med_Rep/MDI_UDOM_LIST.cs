// Report MDI_UDOM_LIST, the project's own Crystal report class (the .rpt layout is not in the repository;
// the stand-in ReportClass prints and shows it as a plain listing).
namespace Med_Rep.MDI_UDOM_LIST
{
    public class MDI_UDOM_LIST : CrystalDecisions.CrystalReports.Engine.ReportClass
    {
    }
}
