// Report MDI_STSM_LIST, the project's own Crystal report class (the .rpt layout is not in the repository;
// the stand-in ReportClass prints and shows it as a plain listing).
namespace Med_Rep.MDI_STSM_LIST
{
    public class MDI_STSM_LIST : CrystalDecisions.CrystalReports.Engine.ReportClass
    {
    }
}
