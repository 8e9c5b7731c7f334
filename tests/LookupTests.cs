/*
 * Tests the lookup, combo-filling, grid and value-reading functions of Omd, Imd_Class and
 * inv_share against database rows that each test inserts itself. Each test calls Clear on the
 * tables it uses, inserts rows with Sql, then calls a function and checks its result. Finders
 * return 0 with the found row in an out DataRow, or -1 when nothing matches; the others return an
 * SFindCode or a plain value. When a finder opens the modal find window, Pick answers it by
 * choosing a row; a null from Pick means no window was shown and the function resolved the match
 * itself. Drugs seeds the drug and stock rows that several tests share, so any test that adds
 * batches must insert them after calling it.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using Omd = Omd_Class.Omd_Class;

namespace Omd_Class.Tests
{
    //查找窗口、下拉框、表格和取值函数
    public class LookupTests : TestBase
    {
        //药品：计价代码、拼音码、计价类别、项目代码；库房S1库存
        internal static void Drugs(string sStk = "S1")
        {
            // The stock batch table is cleared here too, which is why the batch test inserts its
            // batches only after calling Drugs.
            Clear("INV_DRUG_DICT", "INV_STK_QTY", "INV_STK_QTY_DTL", "INV_MED_CLASS");
            // Each string holds PRC_CDE, SPEL_CDE, PRC_TYPE, ITEM_CDE, the name and the quantity
            // on hand in sStk. For example, "D4,ASPL,1,I2,…,25" gives code D4, spell code ASPL,
            // type 1, item I2 and 25 on hand. D3 is the only drug with type 2.
            foreach (string s in new[] { "D1,AMXL,1,I1,阿莫西林胶囊,25", "D2,AMXP,1,I1,阿莫西林片,8", "D3,AMXW,2,I3,阿莫西林外用,4", "D4,ASPL,1,I2,阿司匹林,25" })
            {
                // a[0]..a[5] follow the field order given above; there is no escaping, so the seed
                // values must not contain commas or quotes.
                string[] a = s.Split(',');
                // Every drug gets the same spec, origin, prices and units, with a pack of 10. So
                // 25 on hand later reads as "2盒5粒", and 4 on hand gives a package quantity of 0.4.
                // The other name is '商' plus the code.
                Sql($"insert into INV_DRUG_DICT(PRC_CDE,SPEL_CDE,PRC_TYPE,ITEM_CDE,GEN_NM,PRC_NM,OTH_NM,SPEC,PROD_AREA,PRICE,PKG_PRC,TRAD_PRC,DC_FLG,PKG_QTY,PKG_UNIT,PRC_UNIT,PRO_CODE,MED_CLAS_CDE,FV_CDE) "
                    + $"values('{a[0]}','{a[1]}','{a[2]}','{a[3]}','{a[4]}','{a[4]}','商{a[0]}','0.25g','华北',1.5,15,12,'N',10,'盒','粒','{a[0]}','A01','X{a[0]}')");
                // LOC_NO1 is 'A' plus the code and LOC_NO2 is 'B'; finders later show these as a
                // location string such as "AD4,B,,".
                Sql($"insert into INV_STK_QTY(STK_NO,PRC_CDE,ON_HAND_QTY,LOC_NO1,LOC_NO2) values('{sStk}','{a[0]}',{a[5]},'A{a[0]}','B')");
            }
            Sql("insert into INV_MED_CLASS(MED_CLAS_CDE,MED_CLAS_NM,PRC_TYPE,CLAS_SEQ) values('A','抗感染药','1',1)");
        }

        //在查找窗口出现时选第iRow行确定（bSort时先点最后一列按降序排）；返回所选行在窗口中显示的各列（未出现查找窗口时为null）
        private static string Pick(Action act, int iRow, bool bSort = false)
        {
            // sShown stays null unless a find window is handled, so callers can tell "one match,
            // no window" from "window shown" by null versus non-null.
            string sShown = null;
            WhileModal(act, f =>
            {
                Share.frmFind g = f as Share.frmFind;
                // Forms that are not the find window get false, and only the first find window is
                // answered; once sShown is set, later ones are left untouched.
                if (g == null || sShown != null) return g != null;
                // Sorting happens before the row is read, so iRow indexes the sorted order. With
                // the AMX drugs, a descending sort on the last column puts D2 above D1.
                if (bSort)
                    g.dataGV.Sort(g.dataGV.Columns[g.dataGV.Columns.Count - 1], System.ComponentModel.ListSortDirection.Descending);
                // The displayed cells are captured before the window closes, joined with "|".
                // Tests compare either the whole row or its ending against this.
                sShown = string.Join("|", g.dataGV.Rows[iRow].Cells.Cast<DataGridViewCell>().Select(c => c.FormattedValue));
                // Making the chosen row current is what lets the finder read the picked row once
                // the dialog returns OK.
                g.dataGV.CurrentCell = g.dataGV.Rows[iRow].Cells[0];
                // Setting DialogResult on a modal form closes it, so the finder's ShowDialog
                // returns OK.
                g.DialogResult = DialogResult.OK;
                return true;
            });
            return sShown;
        }

        /// <summary>
        /// "asp" in lowercase still matches D4's spell code ASPL, and being the only match it is
        /// returned without a window. "AMX" matches D1 and D2 of type 1 but not D3 (type 2), so a
        /// window opens.
        /// </summary>
        [Fact]
        public void FindDrug_OneMatchAtOnce_SeveralAfterAPick_NoneForAnotherPriceType()
        {
            Drugs();
            Share.frmFind.SFindCode v = new Share.frmFind.SFindCode();
            Assert.Null(Pick(() => v = Omd.FindDrug("S1", "asp", "1"), 0));
            Assert.Equal("D4", v.m_value[0]);
            // Element 3 of m_value holds the location built from LOC_NO1 and LOC_NO2 of D4's stock
            // row.
            Assert.Equal("AD4,B,,", v.m_value[3]);

            // Unsorted, row 1 of the window holds D2, and the picked row is what the returned
            // SFindCode carries.
            Assert.NotNull(Pick(() => v = Omd.FindDrug("S1", "AMX", "1"), 1));
            Assert.Equal("D2", v.Row["PRC_CDE"]);
            // After the descending sort on the last column, row 0 is D2, so the shown row ends in
            // "|D2".
            Assert.EndsWith("|D2", Pick(() => v = Omd.FindDrug("S1", "AMX", "1"), 0, true));
            Assert.Equal("D2", v.Row["PRC_CDE"]);

            // D3's spell code is AMXW but its PRC_TYPE is 2, so searching type 1 finds nothing and
            // opens no window.
            v = Omd.FindDrug("S1", "AMXW", "1");
            Assert.Equal(0, v.RowCount);
        }

        /// <summary>
        /// The extra item argument narrows the match. "A" with item I2 leaves only D4, while "ASP"
        /// with I1 finds none because D4 belongs to I2.
        /// </summary>
        [Fact]
        public void FindDrug1_KeepsToTheItem()
        {
            Drugs();
            Share.frmFind.SFindCode v = new Share.frmFind.SFindCode();
            Assert.Null(Pick(() => v = Omd.FindDrug1("S1", "A", "1", "I2"), 0));
            Assert.Equal("D4", v.m_value[0]);
            Assert.Equal(0, Omd.FindDrug1("S1", "ASP", "1", "I1").RowCount);
        }

        [Fact]
        public void InvShareDrugFinds_ReturnTheMatchingRow()
        {
            Drugs();
            DataRow r = null;
            // The lowercase spell code matches D4, and the returned PRC_NM joins name, spec and
            // origin with backslashes.
            Assert.Equal(0, inv_share.FindPrcNm("aspl", "1", out r));
            Assert.Equal(@"阿司匹林\0.25g\华北", r["PRC_NM"]);
            // AMXW exists only as type 2, so asking for type 1 returns -1.
            Assert.Equal(-1, inv_share.FindPrcNm("AMXW", "1", out r));

            Assert.Equal(0, inv_share.GetDrugByPrcCde_Cp("AMXW", "2", out r));
            Assert.Equal("D3", r["PRC_CDE"]);
            // QTY is on-hand quantity in packs: D3 has 4 on hand with a pack of 10, so 4 / 10 =
            // 0.4.
            Assert.Equal(0.4, Convert.ToDouble(r["QTY"]));

            Assert.Equal(0, inv_share.GetDrugByPrcCde("ASP", "S1", "1", out r));
            // QTY_C splits 25 on hand by the pack of 10 into 2 packs and 5 units.
            Assert.Equal("2盒5粒", r["QTY_C"]);
            // Two type-1 drugs match "AMX", so the window opens and row 1 (D2) fills r.
            Assert.NotNull(Pick(() => inv_share.GetDrugByPrcCde("AMX", "S1", "1", out r), 1));
            Assert.Equal("D2", r["PRC_CDE"]);

            // With two stock numbers, In_Qty_C reads the first stock (S1, 25 → "2盒5粒"). Out_Qty_C
            // is empty because S2 has no stock row.
            Assert.Equal(0, inv_share.GetDrugByPrcCde("ASP", "S1", "S2", "1", out r));
            Assert.Equal("2盒5粒", r["In_Qty_C"]);
            Assert.Equal("", r["Out_Qty_C"].ToString());

            // The text matches the drug name, and the second argument is added as a filter. "ZZ"
            // matches nothing, giving -1.
            Assert.Equal(0, inv_share.GetDrugBySql("阿司", "PRC_TYPE='1'", out r));
            Assert.Equal("D4", r["PRC_CDE"]);
            Assert.Equal(-1, inv_share.GetDrugBySql("ZZ", "PRC_TYPE='1'", out r));
        }

        [Fact]
        public void StockBatchFinds_ListTheBatches_ValidOnesOnlyInTheValidFind()
        {
            Drugs();
            // Batch B1 has a past expiry and 20 on hand; B2, added next, has a far-future expiry
            // and 5 on hand.
            Sql("insert into INV_STK_QTY_DTL(STK_NO,PRC_CDE,BATCH_NO,IN_PRC,PKG_IN_PRC,ON_HAND_QTY,VLD_DT) values('S1','D1','B1',1.2,12,20,date '2020-01-01')");
            Sql("insert into INV_STK_QTY_DTL(STK_NO,PRC_CDE,BATCH_NO,IN_PRC,PKG_IN_PRC,ON_HAND_QTY,VLD_DT) values('S1','D1','B2',1.3,13,5,date '2099-01-01')");
            DataRow r = null;
            // Both batches are listed, so the window opens and row 0 is B1.
            Assert.NotNull(Pick(() => inv_share.GetStorDrugByPrcCde("D1", "S1", out r), 0));
            Assert.Equal("B1", r["BATCH_NO"]);
            // The valid-only find drops the expired B1 and returns B2 directly, with QTY 5 / 10 =
            // 0.5 packs.
            Assert.Null(Pick(() => inv_share.GetStorDrugValidByPrcCde("D1", "S1", out r), 0));
            Assert.Equal("B2", r["BATCH_NO"]);
            Assert.Equal(0.5, Convert.ToDouble(r["QTY"]));
            // D4 has no batch rows, so the batch find returns -1.
            Assert.Equal(-1, inv_share.GetStorDrugByPrcCde("D4", "S1", out r));
        }

        [Fact]
        public void VendorAndUserFinds()
        {
            Clear("INV_VENDOR", "MST_STAF", "INV_USR_RIGHT");
            Sql("insert into INV_VENDOR(VNDR_CDE,VNDR_NM,SPEL_CDE,PRC_TYPE,DC_FLG) values('V1','华北制药','HBZY','1','N')");
            Sql("insert into INV_VENDOR(VNDR_CDE,VNDR_NM,SPEL_CDE,PRC_TYPE,DC_FLG) values('V2','华北卫材','HBWC','2','N')");
            Sql("insert into MST_STAF(USR_ID,STAFF_CODE,STAFF_NAME,SPELL_CODE) values('U1','1001','张三','ZS')");
            Sql("insert into MST_STAF(USR_ID,STAFF_CODE,STAFF_NAME,SPELL_CODE) values('U2','1002','赵四','ZS2')");
            Sql("insert into INV_USR_RIGHT(USR_ID,STK_NO) values('U2','S1')");
            DataRow r;
            // "hb" matches both vendors' spell codes, but type "1" leaves only V1; V1's code under
            // type "2" finds nothing.
            Assert.Equal(0, Omd.FindVndrNm("hb", "1", out r));
            Assert.Equal("V1", r["VNDR_CDE"]);
            Assert.Equal(-1, Omd.FindVndrNm("HBZY", "2", out r));

            // Only U2 has a right on stock S1, so the stock-limited find returns U2 even though
            // "zs" also prefixes U1's spell code.
            Assert.Equal(0, Omd.FindUsr("zs", "S1", out r));
            Assert.Equal("赵四", r["STAFF_NAME"]);
            // "1001" is U1's staff code, and U1 has no right on S1, so -1 comes back.
            Assert.Equal(-1, Omd.FindUsr("1001", "S1", out r));

            Share.frmFind.SFindCode v = new Share.frmFind.SFindCode();
            // Without a stock, "ZS" matches both staff, the window opens, and row 0 is U1.
            Assert.NotNull(Pick(() => v = Omd.FindUsr("ZS"), 0));
            Assert.Equal("U1", v.m_value[0]);
            Assert.Equal(0, Omd.FindUsr("9").RowCount);
        }

        [Fact]
        public void GetDtSeq_FindsRegistrationsWithinGreenDays()
        {
            Clear("REG_TICKET");
            // sDay is three days ago and sOld four days ago; the tickets differ only by date and
            // STATUS.
            string sDay = DateTime.Today.AddDays(-3).ToString("yyyy-MM-dd"), sOld = DateTime.Today.AddDays(-4).ToString("yyyy-MM-dd");
            Sql($"insert into REG_TICKET(REG_TICKET_ID,CHT_ID,NAME,SEX,REG_DT,REG_TYPE,STATUS) values('T1','C1','王五','1','{sDay}','0','4')");
            Sql($"insert into REG_TICKET(REG_TICKET_ID,CHT_ID,NAME,SEX,REG_DT,REG_TYPE,STATUS) values('T2','C1','王五','1','{sOld}','0','4')");
            Sql($"insert into REG_TICKET(REG_TICKET_ID,CHT_ID,NAME,SEX,REG_DT,REG_TYPE,STATUS) values('T3','C1','王五','1','{sDay}','0','1')");
            DataRow r = null;
            // Only T1 is expected to match: T2 is one day older, and T3 shares T1's date but has
            // another STATUS. With a single match no window opens, and the lowercase chart id
            // still matches C1.
            Assert.Null(Pick(() => Assert.Equal(0, Omd.GetDtSeq("c1", out r)), 0));
            Assert.Equal("T1", r["REG_TICKET_ID"]);
            // The SEX code stored as '1' comes back in the row as its text.
            Assert.Equal("男", r["SEX"]);
            Assert.Equal(-1, Omd.GetDtSeq("C2", out r));
        }

        [Fact]
        public void PatientFinds_OutpatientAndWard()
        {
            Clear("REG_CHT_PAT", "IPM_BED", "IPD_FIRST");
            Sql("insert into REG_CHT_PAT(CHT_ID,PAT_NM,CUR_DATESEQ,SPEL_CDE) values('C1','王五','R1','WW')");
            Sql("insert into REG_CHT_PAT(CHT_ID,PAT_NM,CUR_DATESEQ,SPEL_CDE) values('C2','王六','R2','WL')");
            // "wl" matches C2's spell code WL, and the single match is returned with its
            // CUR_DATESEQ.
            Share.frmFind.SFindCode v = Omd.FindPat_O("wl");
            Assert.Equal("R2", v.Row["CUR_DATESEQ"]);
            Assert.Equal(0, Omd.FindPat_O("ZZ").RowCount);

            Sql("insert into IPM_BED(BED_CDE,DATESEQ,CHT_ID,IN_DEPT,STATUS) values('01','P1','C1','W1','2')");
            Sql("insert into IPM_BED(BED_CDE,DATESEQ,CHT_ID,IN_DEPT,STATUS) values('02','P2','C2','W1','0')");
            Sql("insert into IPD_FIRST(CHT_ID,PAT_NM,BED_CDE,DATESEQ,IN_DEPT,STATUS) values('C2','王六','02','P2','W1','1')");
            // Ward W1 lists both beds in the window, and row 1's displayed cells are C2's, joined
            // with "|". Empty cells appear as empty fields.
            Assert.Equal("C2|王六|02|P2|W1||WL|", Pick(() => v = Imd_Class.FindPat("W1", "", "1"), 1));
            Assert.Equal("P2", v.Row["DATESEQ"]);
            // A spell code with the other mode argument finds C2 without a window; a ward with no
            // beds gives RowCount 0.
            Assert.Equal("C2", Imd_Class.FindPat("W1", "WL", "3").Row["CHT_ID"]);
            Assert.Equal(0, Imd_Class.FindPat("W2", "", "1").RowCount);
        }

        [Fact]
        public void DepartmentStockAndClassFinds()
        {
            Clear("INV_INS", "MST_DIV", "INV_STOCK", "INV_USR_RIGHT", "INV_MED_CLASS");
            Sql("insert into INV_INS(DEP_CDE,DEP_NM,STK_TYPE,SPELL_CODE) values('K1','内科','2','NK')");
            Sql("insert into INV_INS(DEP_CDE,DEP_NM,STK_TYPE,SPELL_CODE) values('K2','内分泌科','3','NFM')");
            Sql("insert into MST_DIV(DIV_CODE,DIV_NAME,SPELL_CODE,NH_DIV_TYPE) values('01','外科','WK','1')");
            Sql("insert into INV_STOCK(STK_NO,STK_NM,STK_TYPE,PRC_TYPE,STATUS,N_STK_FLAG) values('S1','西药房','2','1','0','N')");
            Sql("insert into INV_STOCK(STK_NO,STK_NM,STK_TYPE,PRC_TYPE,STATUS) values('S2','西药库','1','1','0')");
            Sql("insert into INV_USR_RIGHT(USR_ID,STK_NO) values('U1','S1')");
            Sql("insert into INV_MED_CLASS(MED_CLAS_CDE,MED_CLAS_NM,PRC_TYPE,CLAS_SEQ) values('A01','青霉素类','1',1)");
            // The user id is set before the calls so the stock finder lists only stocks the user
            // has a right on.
            Share.Global.g_UserId = "U1";
            DataRow r;
            // The type argument is a quoted SQL list. "N" prefixes both NK and NFM, but K2 has
            // STK_TYPE 3, which is outside the list, so only K1 is found.
            Assert.Equal(0, inv_share.GetInvIns("N", "'2'", out r));
            Assert.Equal("K1", r["DEP_CDE"]);
            Assert.Equal(-1, inv_share.GetInvIns("NFM", "'2'", out r));
            // "%" lets any NH_DIV_TYPE through; with "2" the only division (type 1) is excluded.
            Assert.Equal(0, inv_share.GetMstDiv("wk", "%", out r));
            Assert.Equal("外科", r["DIV_NAME"]);
            Assert.Equal(-1, inv_share.GetMstDiv("WK", "2", out r));
            // S1 and S2 both have types in the list, but only S1 carries a right for U1, so "S"
            // resolves to S1 and S2 gives -1.
            Assert.Equal(0, inv_share.GetInvStk("S", "'1','2'", "%", out r));
            Assert.Equal("S1", r["STK_NO"]);
            Assert.Equal(-1, inv_share.GetInvStk("S2", "'1','2'", "%", out r));
            // "a" matches class code A01 in lowercase.
            Assert.Equal(0, inv_share.GetMedClas("a", out r));
            Assert.Equal("青霉素类", r["MED_CLAS_NM"]);
            Assert.Equal(0, inv_share.GetInv_Stock("S1", out r));
            Assert.Equal("西药房", r["STK_NM"]);
            Assert.Equal(-1, inv_share.GetInv_Stock("S9", out r));
        }

        [Fact]
        public void SearchTxnNo_FindsDocumentsInTheDateRange_WithAStockTypeForEveryDocumentType()
        {
            Clear("INV_CLAM_MSTR", "INV_STOR_MSTR", "INV_STOCK", "INV_USR_RIGHT", "SYS_DICT");
            // Row 1 is the TIC_STAT parent; its child maps state T to the text that SearchTxnNo
            // shows in STATE.
            Sql("insert into SYS_DICT(DICT_ID,DICT_CDE) values(1,'TIC_STAT')");
            Sql("insert into SYS_DICT(DICT_ID,PARENT_ID,DICT_CDE,DICT_VALUE) values(2,1,'T','暂存')");
            // CL1 is a claim document and ST1/ST2 are stock documents, all dated inside the
            // searched month.
            Sql("insert into INV_CLAM_MSTR(CLAM_NO,CLAM_DT,STATE) values('CL1',date '2026-03-02','T')");
            Sql("insert into INV_STOR_MSTR(STOR_NO,STOR_DT,STATE,STOR_STK_NO) values('ST1',date '2026-03-02','T','S1')");
            Sql("insert into INV_STOR_MSTR(STOR_NO,STOR_DT,STATE,STOR_STK_NO) values('ST2',date '2026-03-02','T','S2')");
            Sql("insert into INV_STOCK(STK_NO,STK_TYPE) values('S1','1')");
            Sql("insert into INV_STOCK(STK_NO,STK_TYPE) values('S2','2')");
            Sql("insert into INV_USR_RIGHT(USR_ID,STK_NO) values('U1','S1')");
            Share.Global.g_UserId = "U1";
            DataRow r;
            // With "1" the claim table is searched; the from/to dates are passed as yyyymmdd text,
            // and the state code comes back as its dictionary text.
            Assert.Equal(0, inv_share.SearchTxnNo("1", "1", "cl", "20260301", "20260331", out r));
            Assert.Equal("CL1", r["NO"]);
            Assert.Equal("暂存", r["STATE"]);
            // The next month's range holds no documents, so -1 comes back.
            Assert.Equal(-1, inv_share.SearchTxnNo("1", "", "CL", "20260401", "20260430", out r));
            // With "2" the stock documents are searched. ST2 belongs to S2, where U1 has no right,
            // so only ST1 matches. Its date comes back as yyyy-MM-dd text.
            Assert.Equal(0, inv_share.SearchTxnNo("2", "1", "ST", "20260301", "20260331", out r));
            Assert.Equal("ST1", r["NO"]);
            Assert.Equal("2026-03-02", r["TXN_DT"]);
        }

        //下拉框各项：值=显示文字
        private static string Items(ComboBox cbb)
        {
            // Each bound item is a DataRowView: column 0 is taken as the value, and GetItemText
            // gives the display text.
            return string.Join(";", cbb.Items.Cast<DataRowView>().Select(d => d[0] + "=" + cbb.GetItemText(d)));
        }

        [Fact]
        public void StockCombos_HoldTheUsersStocks()
        {
            Clear("INV_STOCK", "INV_USR_RIGHT", "INV_STOCK_AREA", "INV_TXN_RSN");
            Sql("insert into INV_STOCK(STK_NO,STK_NM,STK_TYPE,PRC_TYPE,STATUS) values('S1','西药房','2','1','0')");
            Sql("insert into INV_STOCK(STK_NO,STK_NM,STK_TYPE,PRC_TYPE,STATUS) values('S2','西药库','1','1','0')");
            Sql("insert into INV_STOCK(STK_NO,STK_NM,STK_TYPE,PRC_TYPE,STATUS) values('S3','自制药','2','4','0')");
            Sql("insert into INV_STOCK(STK_NO,STK_NM,STK_TYPE,PRC_TYPE,STATUS) values('S4','旧药房','2','1','1')");
            // U1 gets a right on all four stocks, so the differences between the combos below come
            // from the stock rows themselves.
            foreach (string s in new[] { "S1", "S2", "S3", "S4" })
                Sql($"insert into INV_USR_RIGHT(USR_ID,STK_NO,PRC_TYPE) values('U1','{s}','1')");
            Sql("insert into INV_STOCK_AREA(STOCK_NO,AREA_CDE,OEI_FLG) values('S1','A1','O')");
            Sql("insert into INV_TXN_RSN(TXN_TYPE_CDE,RESN_CDE,RESN_NM) values('RT','01','过敏')");
            // Fill adds the combo to a form, which gives it a binding context so the bound rows
            // appear in Items. It then asserts that the setter returned 0.
            Func<Func<ComboBox, int>, string> Fill = set =>
            {
                ComboBox cbb = new ComboBox();
                new Form().Controls.Add(cbb);
                Assert.Equal(0, set(cbb));
                return Items(cbb);
            };
            // Only S1 is listed with the base arguments. Passing "%" also brings S2, which is
            // listed first. S3 and S4 do not appear in either.
            Assert.Equal("S1=西药房 S1", Fill(c => Omd.SetComboBox(c, "U1", "1")));
            Assert.Equal("S2=西药库 S2;S1=西药房 S1", Fill(c => Omd.SetComboBox(c, "U1", "1", "%")));
            // The area arguments keep only S1, the only stock with an INV_STOCK_AREA row for A1
            // with flag O.
            Assert.Equal("S1=西药房 S1", Fill(c => Omd.SetComboBox(c, "U1", "1", "%", "A1", "'O'")));
            // The _All variant puts a "%=全部" entry in front of the same list.
            Assert.Equal("%=全部;S2=西药库 S2;S1=西药房 S1", Fill(c => Omd.SetComboBox_All(c, "U1", "1", "%")));
            Assert.Equal("%=全部;S1=西药房 S1", Fill(c => Omd.SetComboBox_All(c, "U1", "1", "%", "A1", "'O'")));
            // The second argument "2" lists S1 and S3, both STK_TYPE 2; S4, also type 2, is
            // absent, since it differs from them only in STATUS.
            Assert.Equal("S1=西药房 S1;S3=自制药 S3", Fill(c => Omd.SetComboBox_1(c, "U1", "%", "2")));
            Assert.Equal("S1=西药房 S1", Fill(c => Omd.SetComboBoxN(c, "U1", "2")));
            Assert.Equal("01=过敏", Fill(c => Omd.SetRtnCombo(c, "RT")));
            // U2 has no rights, so -1 is returned; the combo needs no form because nothing gets
            // bound.
            Assert.Equal(-1, Omd.SetComboBox(new ComboBox(), "U2", "1"));
        }

        [Fact]
        public void AccountDeptAndDictCombos_AndLocateCombo()
        {
            Clear("MST_ACC_CLAS", "IPM_DEPT", "SYS_DICT");
            Sql("insert into MST_ACC_CLAS(ACC_CLAS_CDE,ACC_CLAS_NM,MOPD_FLG,MIPD_FLG) values('01','西药费','Y','N')");
            Sql("insert into MST_ACC_CLAS(ACC_CLAS_CDE,ACC_CLAS_NM,MOPD_FLG,MIPD_FLG) values('02','中药费','Y','Y')");
            Sql("insert into IPM_DEPT(DEPT_CDE,DEPT_NM,CONTAIN_DEPT,SEQ,FLAG,TYPE,AREA_CDE) values('W1','一病区','内科',1,'N','1','A1')");
            Sql("insert into IPM_DEPT(DEPT_CDE,DEPT_NM,SEQ,FLAG,TYPE,AREA_CDE) values('W2','二病区',2,'Y','1','A1')");
            Sql("insert into SYS_DICT(DICT_ID,DICT_CDE) values(1,'FREQ_CDE')");
            Sql("insert into SYS_DICT(DICT_ID,PARENT_ID,DICT_CDE,DICT_VALUE,ACTI_FLG,ORD_SEQ) values(2,1,'QD','每日一次','Y',2)");
            Sql("insert into SYS_DICT(DICT_ID,PARENT_ID,DICT_CDE,DICT_VALUE,ACTI_FLG,ORD_SEQ) values(3,1,'BID','每日两次','Y',1)");
            Sql("insert into SYS_DICT(DICT_ID,PARENT_ID,DICT_CDE,DICT_VALUE,ACTI_FLG,ORD_SEQ) values(4,1,'TID','每日三次','N',3)");
            ComboBox cbb = new ComboBox();
            new Form().Controls.Add(cbb);
            Assert.Equal(0, Imd_Class.SetComboBox_Acc(cbb, "MIPD_FLG"));
            // Only account class 02 has MIPD_FLG 'Y', so it is the only item.
            Assert.Equal("02=中药费", Items(cbb));
            Assert.Equal(0, Imd_Class.SetComboBox_Acc_All(cbb, "MIPD_FLG"));
            Assert.Equal("%=全部;02=中药费", Items(cbb));
            Assert.Equal(0, Imd_Class.SetComboBox_Dept(cbb, "1", "A1", "2"));
            // Besides the "%" and "@" entries, only W1 appears; W2 differs in FLAG 'Y'. W1's text
            // joins name, code and the CONTAIN_DEPT text.
            Assert.Equal("%=全部;@=其他;W1=一病区(W1)   内科", Items(cbb));
            Assert.Equal(0, Imd_Class.SetComboBox_Dict(cbb, "FREQ_CDE"));
            // Children of FREQ_CDE are listed by ORD_SEQ, so BID (1) comes before QD (2); TID is
            // left out with ACTI_FLG 'N'.
            Assert.Equal("BID=每日两次;QD=每日一次", Items(cbb));
            // LocateCombo returns the index of the matching value and selects it: QD is item 1.
            Assert.Equal(1, Omd.LocateCombo(cbb, "QD"));
            Assert.Equal("QD", cbb.SelectedValue);
            Assert.Equal(0, Omd.LocateCombo(cbb, "XX"));
            Assert.Equal("BID", cbb.SelectedValue);   //找不到时停在返回的第0项
            // The same combo is refilled, and each setter replaces the previous items.
            Assert.Equal(0, Imd_Class.SetComboBox_Dict_All(cbb, "FREQ_CDE"));
            Assert.Equal("%=全部;BID=每日两次;QD=每日一次", Items(cbb));
        }

        [Fact]
        public void GridColumnsAndDataWindowChild_HoldTheSelectedRows()
        {
            Clear("SYS_DICT");
            Sql("insert into SYS_DICT(DICT_ID,DICT_CDE,DICT_VALUE,ACTI_FLG) values(1,'QD','每日一次','Y')");
            Sql("insert into SYS_DICT(DICT_ID,DICT_CDE,DICT_VALUE,ACTI_FLG) values(2,'BID','每日两次','N')");
            DataTable dt = Rows("select DICT_CDE,DICT_VALUE,ACTI_FLG from SYS_DICT order by DICT_ID");
            // With AutoGenerateColumns off, only the three columns set up below exist, which the
            // header check relies on.
            DataGridView dgv = new DataGridView { AutoGenerateColumns = false };
            new Form().Controls.Add(dgv);
            Imd_Class.SetDgvColumn(dgv, "colValue", "DICT_VALUE", "名称", 80, 0, "0", true);
            Imd_Class.SetDgvColumn(dgv, "colActi", "ACTI_FLG", "有效", 40, 1, "1", false, "", "", null, DataGridViewContentAlignment.MiddleCenter);
            // Passing display and value members with dt makes this a combo column bound to dt; its
            // cell value is the DICT_CDE.
            Imd_Class.SetDgvColumn(dgv, "colCde", "DICT_CDE", "频次", 80, 2, "2", false, "DICT_VALUE", "DICT_CDE", dt, DataGridViewContentAlignment.MiddleLeft, DataGridViewColumnSortMode.NotSortable);
            dgv.DataSource = dt;
            Assert.Equal("名称,有效,频次", string.Join(",", dgv.Columns.Cast<DataGridViewColumn>().Select(c => c.HeaderText)));
            // Row 1 is BID because dt is ordered by DICT_ID.
            Assert.Equal("每日两次", dgv.Rows[1].Cells["colValue"].FormattedValue);
            Assert.Equal("N", dgv.Rows[1].Cells["colActi"].Value);
            Assert.Equal("BID", dgv.Rows[1].Cells["colCde"].Value);
            // The combo column's DataSource is the very table passed in, not a copy.
            Assert.Same(dt, ((DataGridViewComboBoxColumn)dgv.Columns["colCde"]).DataSource);

            Sybase.DataWindow.DataWindowControl dw = new Sybase.DataWindow.DataWindowControl();
            // The child's SQL takes one argument, :flg.
            dw.GetChild("dddw_freq").SetSqlSelect("select DICT_CDE,DICT_VALUE from SYS_DICT where ACTI_FLG=:flg");
            inv_share.SetDwChild(dw, "dddw_freq", "Y");
            // SetDwChild retrieved with "Y", so only the active QD row is in the child. The
            // upper-case child name reaches the same child.
            Assert.Equal("QD", dw.GetChild("DDDW_FREQ").Data.Rows.Cast<DataRow>().Single()["DICT_CDE"]);
        }
            [Fact]
        public void DrugGetters_ReturnTheDrugsValues()
        {
            Drugs();
            Clear("SYS_DICT");
            // Only D1 gets these extra columns and new prices, so the getters below are checked
            // against D1 while D2 keeps its empty values.
            Sql("update INV_DRUG_DICT set STOR_COND='阴凉处',SPEC_DRUG='MZ',FILE_NO='F1',BIG_PKG_QTY=20,BIG_PKG_UNIT='箱',DLVY_PKG_UNIT='板',"
                + "OUTP_PACK_EXEC='Y',INP_DOSE_EXEC='N',DLVY_PKG_QTY=5,PRICE=1.6,PKG_PRC=16 where PRC_CDE='D1'");
            Sql("insert into SYS_DICT(DICT_ID,DICT_CDE) values(1,'SPEC_DRUG')");
            Sql("insert into SYS_DICT(DICT_ID,PARENT_ID,DICT_CDE,DICT_VALUE) values(2,1,'MZ','麻醉药品')");
            Assert.Equal("阴凉处", Omd.GetStorCond("D1"));
            Assert.Equal("MZ", Omd.GetSpecDrug("D1"));
            // SPEC_DRUG 'MZ' is turned into its SYS_DICT text; D2 has no SPEC_DRUG and gives "".
            Assert.Equal("麻醉药品", Omd.GetSpecDrugNm("D1"));
            Assert.Equal("", Omd.GetSpecDrugNm("D2"));
            Assert.Equal("商D1", Omd.GetBus_Nm("D1"));
            // GetGen_Nm takes an item code: I2 belongs only to D4.
            Assert.Equal("阿司匹林", Omd.GetGen_Nm("I2"));
            Assert.Equal("阿莫西林胶囊", Omd.GenNmByPrc("D1"));
            Assert.Equal("0.25g", Omd.GetSpec("D1"));
            Assert.Equal("华北", Omd.GetProd("D1"));
            Assert.Equal(@"阿莫西林胶囊\0.25g\华北", Omd.GetPrc_Nm("D1"));
            // The big-pack form puts "*" plus BIG_PKG_QTY and BIG_PKG_UNIT after the spec.
            Assert.Equal(@"阿莫西林胶囊\0.25g*20箱\华北", Omd.GetPrc_Nm_Big("D1"));
            Assert.Equal("板", Omd.GetUnit("D1", "DLVY_PKG_UNIT"));
            Assert.Equal("I1", Omd.GetItem("D2"));
            Assert.Equal("2", Omd.GetPrcType("D3"));
            Assert.Equal("F1", Omd.GetPrcFileNo("D1"));
            // Selectors 0, 1 and 2 return PRICE, PKG_PRC and TRAD_PRC, here 1.6, 16 and 12.
            Assert.Equal("1.6|16|12", Imd_Class.GetPrc("D1", "0") + "|" + Imd_Class.GetPrc("D1", "1") + "|" + Imd_Class.GetPrc("D1", "2"));
            // Outpatient with "0" gives OUTP_PACK_EXEC, and inpatient with "1" gives
            // INP_DOSE_EXEC.
            Assert.Equal("Y|N", Imd_Class.GetDrugExec("O", "D1", "0") + "|" + Imd_Class.GetDrugExec("I", "D1", "1"));
            // "1" gives DLVY_PKG_QTY (5) and "2" gives PKG_QTY (10).
            Assert.Equal("5|10", Imd_Class.GetDrugQty("D1", "1") + "|" + Imd_Class.GetDrugQty("D1", "2"));
            // An unknown drug code yields "".
            Assert.Equal("", Omd.GetPrc_Nm("D9"));
        }

        [Fact]
        public void StockAndDictionaryGetters_ReturnTheInsertedValues()
        {
            Drugs();
            Clear("SYS_DICT", "INV_STOCK", "INV_INS", "INV_VENDOR", "IPM_DEPT");
            // LOC_NO2 is nulled for D1, so its location reads "AD1," instead of the "…,B,," form.
            Sql("update INV_STK_QTY set N_STK_FLAG='Y',GM_FLG='Y',CQ_FLG='Y',LATEST_IN_PRC=1.23456,LOC_NO2=null where PRC_CDE='D1'");
            Sql("insert into SYS_DICT(DICT_ID,DICT_CDE) values(1,'INSU_TYPE')");
            Sql("insert into SYS_DICT(DICT_ID,PARENT_ID,DICT_CDE,DICT_VALUE) values(2,1,'01','自费')");
            Sql("insert into INV_STOCK(STK_NO,STK_NM,PRC_TYPE,N_STK_FLAG) values('S1','西药房','1','N')");
            Sql("insert into INV_INS(DEP_CDE,DEP_NM,STK_TYPE) values('S1','西药房','2')");
            Sql("insert into INV_VENDOR(VNDR_CDE,VNDR_NM) values('V1','华北制药')");
            Sql("insert into IPM_DEPT(DEPT_CDE,DEPT_NM) values('W1','一病区')");
            Assert.Equal("自费", Omd.GetDictValue("INSU_TYPE", "01"));
            Assert.Equal("1|2|N", Omd.GetStkPrcType("S1") + "|" + Omd.GetStkType("S1") + "|" + Omd.GetStk_Flg("S1"));
            Assert.Equal("Y", Omd.GetPrcN_Stk_Flg("S1", "D1"));
            Assert.Equal("西药房|华北制药|一病区", Omd.GetDepNm("S1") + "|" + Omd.GetVndrNm("V1") + "|" + Imd_Class.GetDeptNm("W1"));
            // The latest in-price 1.23456 comes back rounded to four decimals, 1.2346.
            Assert.Equal(1.2346, Omd.GetLateInPrc("D1", "S1"));
            Assert.Equal("AD1,", Imd_Class.GetLoc_No("S1", "D1"));
            // D9 has no stock row and reads as "N".
            Assert.Equal("Y|Y|N", Imd_Class.GetGm_Flg("D1", "S1") + "|" + Imd_Class.GetCQ_Flg("D1", "S1") + "|" + Imd_Class.GetGm_Flg("D9", "S1"));
            Assert.Equal("IMD1", Imd_Class.GetImdStk());
            // Unknown dictionary, stock and department keys all yield "".
            Assert.Equal("", Omd.GetDictValue("INSU_TYPE", "02") + Omd.GetStkPrcType("S9") + Omd.GetDepNm("S9"));
        }

        [Fact]
        public void PrescriptionGetters_ReturnTheInsertedValues()
        {
            Clear("IPM_BED", "MDO_OPD_PD_HIST", "REG_TICKET", "FEE_LIST", "OPD_PAT_DIS", "OPD_PRESC", "SKIN_TEST_REC", "INV_DRUG_DICT");
            Sql("insert into IPM_BED(BED_CDE,DATESEQ,IN_NO,USE_STAT,BED_STAT) values('05','P1','IN1','1','2')");
            Sql("insert into MDO_OPD_PD_HIST(MED_NO,STK_NO,IN_NO) values('M1','S1','IN2')");
            Sql("insert into REG_TICKET(REG_TICKET_ID,INSU_TYPE) values('R1','01')");
            Sql("insert into FEE_LIST(REG_SEQ,PS_SEQ,PRC_CDE,QTY,TOT_AMT) values('R1',1,'JMSY1',2,10)");
            Sql("insert into FEE_LIST(REG_SEQ,PS_SEQ,PRC_CDE,QTY,TOT_AMT) values('R1',1,'JMSY2',1,5)");
            Sql("insert into FEE_LIST(REG_SEQ,PS_SEQ,PRC_CDE,QTY,TOT_AMT) values('R1',1,'DECOCT1',3,12.5)");
            Sql("insert into INV_DRUG_DICT(PRC_CDE,PRICE) values('DECOCT1',4.5)");
            Sql("insert into OPD_PAT_DIS(REG_SEQ,DIG_TYPE,DIG_NM) values('R1','1','感冒')");
            Sql("insert into OPD_PRESC(REG_SEQ,PS_SEQ,ORD_SEQ,DIG_NM,CLN_DT,ORD_DOC_CDE,ORD_DIV_CDE,NOTE) values('R1',1,1,'上感',to_date('20260301 0930','yyyymmdd hh24mi'),'DOC1','DIV1','饭后')");
            Sql("insert into SKIN_TEST_REC(DATESEQ,PS_SEQ,ORD_SEQ,STATUS,CNL_FLAG,REC_STAFF1) values('R1',1,1,'N','N','NUR1')");
            // "I" finds the IN_NO through the bed's DATESEQ; "O" finds it through stock and
            // dispensing number in the history table.
            Assert.Equal("IN1|IN2", Omd.GetInvNo("", "", "P1", "I") + "|" + Omd.GetInvNo("S1", "M1", "", "O"));
            Assert.Equal("01", Omd.GetInsuType("R1"));
            // The result 3 equals the QTY of the two JMSY lines, 2 plus 1.
            Assert.Equal("3", Omd.GetJmsy("R1", "1"));
            // The decoction amount is the TOT_AMT of the DECOCT1 line, 12.5; the price is
            // DECOCT1's PRICE, 4.5.
            Assert.Equal(12.5, Omd.GetHblDecoctAmt("R1", "1"));
            Assert.Equal(4.5, Omd.GetDecoctPrc());
            // Diagnosis names come back each followed by a comma, even when there is only one.
            Assert.Equal("感冒,", Omd.GetOpdDigNm("R1", "1"));
            // "%" lets any prescription number match.
            Assert.Equal("上感", Omd.GetPsDigNm("R1", "%"));
            // Without a format the date comes as yyyy-MM-dd; with "hh24:mi" it gives the time of
            // day.
            Assert.Equal("2026-03-01|09:30", Omd.GetClnDt("R1", "1") + "|" + Omd.GetClnDt("R1", "1", "hh24:mi"));
            Assert.Equal("DOC1|DIV1|饭后", Omd.GetOrdDoc("R1", "1") + "|" + Omd.GetOrdDiv("R1", "1") + "|" + Omd.GetNote("R1", "1", "1"));
            Assert.Equal("NUR1", Omd.GetSkinTestStaf("R1", "1", "1"));
            Assert.Equal("05", Imd_Class.GetBed("P1"));
            // An unknown registration or dispensing number gives "" for both.
            Assert.Equal("", Omd.GetClnDt("R2", "1") + Omd.GetInvNo("S1", "M2", "", "O"));
        }

        [Fact]
        public void PatientStaffAndMethodGetters_ReturnTheInsertedValues()
        {
            Clear("REG_CHT_PAT", "MST_STAF", "MST_FREQUENCY", "MST_MOTHOD");
            // The birth date is 35 years and one day before today, so the age reads "35岁" whatever
            // day the test runs.
            Sql("insert into REG_CHT_PAT(CHT_ID,PAT_NM,BIRT_DT,SEX,CALL_TEL,PAT_ADDR) values('C1','王五',date '" + DateTime.Today.AddYears(-35).AddDays(-1).ToString("yyyy-MM-dd") + "','2','139','北京')");
            Sql("insert into MST_STAF(USR_ID,STAFF_NAME,DIV_CODE) values('U1','张三','D01')");
            Sql("insert into MST_FREQUENCY(FREQ_CDE,FREQ_NM,FREQ_TIMES) values('TID','每日三次',3)");
            Sql("insert into MST_MOTHOD(MTHD_CDE,MTHD_NM,PRN_FLG,CURE_FLG,UP_MTHD_CDE) values('IV','静滴','Y','Y','INJ')");
            Assert.Equal("王五|北京|139", Omd.GetPatNm("C1") + "|" + Imd_Class.GetPatNm("C1", "PAT_ADDR") + "|" + Imd_Class.GetPatNm("C1", "CALL_TEL"));
            Assert.Equal("35岁|女", Imd_Class.GetAge("C1") + "|" + Imd_Class.GetSex("C1"));
            Assert.Equal("张三|D01", Omd.GetUsr_Info("U1", "STAFF_NAME") + "|" + Omd.GetUsr_Info("U1", "DIV_CODE"));
            Assert.Equal("每日三次|3", Imd_Class.GetFreq_Nm("TID") + "|" + Imd_Class.GetFreq_Times("TID"));
            Assert.Equal("Y|Y|INJ|静滴", Omd.GetMthdPrnFlg("IV") + "|" + Omd.GetCureFlg("IV") + "|" + Omd.GetUpMeth("IV") + "|" + Omd.GetMethod_Nm("IV"));
            // A method or frequency with no row gives "N" for the flags and "0" for the times.
            Assert.Equal("N|N|0", Omd.GetMthdPrnFlg("PO") + "|" + Omd.GetCureFlg("PO") + "|" + Imd_Class.GetFreq_Times("QD"));
            Assert.Equal("", Omd.GetPatNm("C9") + Imd_Class.GetSex("C9") + Omd.GetUsr_Info("U9", "STAFF_NAME"));
        }
            [Fact]
        public void DispensingDocumentGetters_ReturnTheDispensingNumbersRows()
        {
            Drugs();
            Clear("MDO_OPD_PD", "MDO_OPD_PD_HIST", "MDO_OPD_DTL", "MDO_OPD_DTL_BACH", "SYS_DICT");
            Sql("insert into SYS_DICT(DICT_ID,DICT_CDE) values(1,'INSU_TYPE')");
            Sql("insert into SYS_DICT(DICT_ID,PARENT_ID,DICT_CDE,DICT_VALUE) values(2,1,'01','自费')");
            // The current row and the history row differ in name and sex, so each read shows which
            // table was used.
            Sql("insert into MDO_OPD_PD(MED_NO,STK_NO,DT_SEQ,PAT_NM,SEX,FEE_TYPE,PRN_FLG,PREP_DT) values('M1','S1','R1','王五','2','01','Y',to_date('20260301 083005','yyyymmdd hh24miss'))");
            Sql("insert into MDO_OPD_PD_HIST(MED_NO,STK_NO,DT_SEQ,PAT_NM,SEX) values('M1','S1','R1','王六','1')");
            Sql("insert into MDO_OPD_DTL(MED_NO,STK_NO,DT_SEQ,PS_SEQ,ORD_SEQ,PRC_CDE,DLVY_QTY) values('M1','S1','R1',2,1,'D2',3)");
            Sql("insert into MDO_OPD_DTL(MED_NO,STK_NO,DT_SEQ,PS_SEQ,ORD_SEQ,PRC_CDE,DLVY_QTY) values('M1','S1','R1',1,1,'D1',2)");
            Sql("insert into MDO_OPD_DTL_BACH(MED_NO,STK_NO,PS_SEQ,PRC_CDE,BATCH_NO) values('M1','S1',1,'D1','B1')");
            DataRow r = Omd.GetOpd_Pd("S1", "R1", "M1", "0").Tables[0].Rows.Cast<DataRow>().Single();
            // Codes are turned into text: SEX via fixed text, FEE_TYPE via the INSU_TYPE
            // dictionary, PRN_FLG 'Y' as 已打印, and PREP_DT is formatted with backslashes.
            Assert.Equal("王五|女|自费|已打印|2026\\03\\01 08:30:05", r["PAT_NM"] + "|" + r["SEX"] + "|" + r["FEE_TYPE"] + "|" + r["PRN_FLG"] + "|" + r["PREP_DT"]);
            // The last argument "1" reads the history table.
            Assert.Equal("王六", Omd.GetOpd_Pd("S1", "R1", "M1", "1").Tables[0].Rows[0]["PAT_NM"]);
            DataTable dt = Omd.GetOpd_Dtl("S1", "R1", "M1", "", "0").Tables[0];
            // With an empty prescription number, all lines are listed. D1 comes first even though
            // it was inserted second, and each line carries its location built from LOC_NO1 and
            // LOC_NO2.
            Assert.Equal("D1:AD1,B,,;D2:AD2,B,,", string.Join(";", dt.Rows.Cast<DataRow>().Select(d => d["PRC_CDE"] + ":" + d["LOC_NO"])));
            Assert.Equal("D2", Omd.GetOpd_Dtl("S1", "R1", "M1", "2", "0").Tables[0].Rows.Cast<DataRow>().Single()["PRC_CDE"]);
            // No detail rows were put in a history table, so "1" returns an empty table.
            Assert.Equal(0, Omd.GetOpd_Dtl("S1", "R1", "M1", "", "1").Tables[0].Rows.Count);
            Assert.Equal("B1", Omd.GetOpd_Dtl_Bach("S1", "M1", "1").Tables[0].Rows.Cast<DataRow>().Single()["BATCH_NO"]);
            // The batch rows are filtered by PS_SEQ; only PS_SEQ 1 has one.
            Assert.Equal(0, Omd.GetOpd_Dtl_Bach("S1", "M1", "2").Tables[0].Rows.Count);
        }
    }
}
