// Report MDI_PIVA_SUM, the project's own Crystal report class (the .rpt layout is not in the repository;
// the stand-in ReportClass prints and shows it as a plain listing).
namespace Med_Rep.MDI_PIVA_SUM
{
    public class MDI_PIVA_SUM : CrystalDecisions.CrystalReports.Engine.ReportClass
    {
    }
}
