// Report MED_OPD_PD_ZY, the project's own Crystal report class (the .rpt layout is not in the repository;
// the stand-in ReportClass prints and shows it as a plain listing).
namespace Inv_Rep.MED_OPD_PD_ZY
{
    public class MED_OPD_PD_ZY : CrystalDecisions.CrystalReports.Engine.ReportClass
    {
    }
}
