// Report MDI_UCQMT_LIST, the project's own Crystal report class (the .rpt layout is not in the repository;
// the stand-in ReportClass prints and shows it as a plain listing).
namespace Med_Rep.MDI_UCQMT_LIST
{
    public class MDI_UCQMT_LIST : CrystalDecisions.CrystalReports.Engine.ReportClass
    {
    }
}
