using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace Omd_Class.Tests
{
    public class FormTests : TestBase
    {
        private static string Box(Form f, string sName)
        {
            return f.Controls.Find(sName, true).Single().Text;
        }

        [Fact]
        public void DrugInfo_ShowsTheDrugsTexts_AndClearsForAnUnknownCode()
        {
            Clear("INV_DRUG_DICT");
            Sql("insert into INV_DRUG_DICT(PRC_CDE,GEN_NM,\"USAGE\",TABOO,STOR_COND,MANUAL_DATE) values('D1','阿莫西林','一次2粒','青霉素过敏者禁用','密封',date '2024-05-01')");
            frmDrugInfo frm = new frmDrugInfo();
            frm._prc_cde = "D1";
            frm.Show();
            Assert.Equal("一次2粒", Box(frm, "USAGE"));
            Assert.Equal("青霉素过敏者禁用", Box(frm, "TABOO"));
            Assert.Equal("2024-05-01", Box(frm, "MANUAL_DATE"));
            frm.Close();

            frmDrugInfo frm2 = new frmDrugInfo();
            frm2._prc_cde = "NONE";
            frm2.Show();
            Assert.Equal("", Box(frm2, "USAGE"));
            frm2.Close();
        }
    }
}
