// Report ZMED_OPD_PD, the project's own Crystal report class (the .rpt layout is not in the repository;
// the stand-in ReportClass prints and shows it as a plain listing).
namespace Med_Rep.ZMED_OPD_PD
{
    public class ZMED_OPD_PD : CrystalDecisions.CrystalReports.Engine.ReportClass
    {
    }
}
