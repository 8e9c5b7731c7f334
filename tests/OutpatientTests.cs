/*
 * Tests the outpatient dispensing functions of Omd_Class against data that Seed rebuilds before
 * each test: dispensing and cancelling, automatic discontinuing, preparation, window queues, list
 * filling and low-level stock updates, plus a few inv_share stock readers. Seed sets the user,
 * clears every table the tests touch, and inserts pharmacy S1, drugs D1–D3, stock cards and
 * batches, one current and one history dispensing header with two lines each, price lines and
 * window 1. Qty and Value read the results back as text, so numbers are compared as strings such
 * as "3" or "-9".
 */
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace Omd_Class.Tests
{
    //门诊发药、配药、未发药提醒、处方明细列表、库存
    public class OutpatientTests : TestBase
    {
        //药房S1；D1阿莫西林两个批号（L1效期晚、L2效期早），D2一个批号；领药号0001（历史表202612100001）
        private static void Seed(double dD1_Qty = 9)
        {
            // The user is set first, because dispensing writes it as the staff code checked in the
            // header rows.
            Share.Global.g_UserId = "U1";
            Clear("INV_STOCK", "INV_DRUG_DICT", "INV_STK_QTY", "INV_STK_QTY_DTL", "INV_TXN_DTL", "MED_RACNT", "MDO_OPD_PD", "MDO_OPD_PD_HIST",
                "MDO_OPD_DTL", "MDO_OPD_DTL_HIST", "MDO_OPD_DTL_BACH", "OPD_PRESC_PRICE", "MED_PD_CNTR", "XS_LED", "INV_STOR_DTL");
            Sql("insert into INV_STOCK(STK_NO,STK_NM,PRC_TYPE,N_STK_FLAG) values('S1','西药房','1','N')");
            // D1 and D2 have packs of 10 and prices 2 and 5 per unit; D3 gets no stock card, so
            // later tests can create one.
            Sql("insert into INV_DRUG_DICT(PRC_CDE,ITEM_CDE,PRC_TYPE,GEN_NM,SPEC,PROD_AREA,PRICE,PKG_PRC,TRAD_PRC,PRC_UNIT,PKG_UNIT,PKG_QTY,DLVY_PKG_QTY,DC_FLG,OUTP_PACK_EXEC) values"
                + "('D1','I1','1','阿莫西林','0.25g','广州',2,20,1.5,'粒','盒',10,5,'N','Y'),('D2','I2','1','布洛芬','0.1g','天津',5,50,4,'片','盒',10,10,'N','N'),"
                + "('D3','I3','1','维生素C','0.1g','上海',1,10,0.5,'片','瓶',10,5,'N','Y')");
            // D1's card holds dD1_Qty (9 by default) and D2's holds 20; the location of D2 is
            // 'B2'.
            Sql("insert into INV_STK_QTY(STK_NO,PRC_CDE,ON_HAND_QTY,ACTU_QTY,IN_QTY,IN_SUM,OUT_QTY,OUT_SUM,LOAN_QTY,N_STK_FLAG,DC_FLG,LATEST_IN_PRC,LOC_NO1) values"
                + "('S1','D1'," + dD1_Qty + "," + dD1_Qty + ",0,0,0,0,0,'N','N',1.5,'A1'),('S1','D2',20,20,0,0,0,0,0,'N','N',4,'B2')");
            // D1's batches split the card: L1 holds dD1_Qty − 4 (5 by default), and L2 holds 4
            // with the earlier expiry.
            Sql("insert into INV_STK_QTY_DTL(STK_NO,PRC_CDE,BATCH_NO,IN_PRC,ON_HAND_QTY,ACTU_QTY,IN_QTY,IN_SUM,OUT_QTY,OUT_SUM,VLD_DT) values"
                + "('S1','D1','L1',1.5," + (dD1_Qty - 4) + "," + (dD1_Qty - 4) + ",0,0,0,0,date '2028-06-30'),('S1','D1','L2',1.4,4,4,0,0,0,0,date '2027-06-30'),"
                + "('S1','D2','M1',4,20,20,0,0,0,0,date '2028-01-31')");
            // Replacing "(" turns "MDO_OPD_PD('0001'" into "MDO_OPD_PD(MED_NO,…) values('0001'",
            // so both headers share the rest of the values.
            foreach (string s in new[] { "MDO_OPD_PD('0001'", "MDO_OPD_PD_HIST('202612100001'" })
                Sql("insert into " + s.Replace("(", "(MED_NO,STK_NO,DT_SEQ,CHT_ID,PAT_NM,SEX,FEE_DT,FEE_TM,OEI_FLG,PRN_FLG,PREP_FLG,DLVY_FLG,CNL_FLG,PD_CNTR_NO) values(")
                    + ",'S1','R1','P1','张三','1','20261210',sysdate,'O','N','N','N','N','1')");
            foreach (string s in new[] { "MDO_OPD_DTL','0001", "MDO_OPD_DTL_HIST','202612100001" })
            {
                // Splitting "MDO_OPD_DTL','0001" on quotes gives {"MDO_OPD_DTL", ",", "0001"}:
                // item 0 is the table and item 2 the MED_NO.
                string sCols = "insert into " + s.Split('\'')[0] + "(MED_NO,STK_NO,DT_SEQ,PS_SEQ,ORD_SEQ,GM_SEQ,CHT_ID,FEE_ID,PRC_CDE,DOSAGE,PRES_UNIT,MTHD_CDE,MTHD_NM,FREQ_CDE,DAYS,"
                    + "RTL_PRC,PRC_UNIT,SELF_TQTY,DLVY_UINT,DLVY_QTY,TOT_PRC,ORD_DT,ORD_DOC_CDE,ORD_DIV_CDE,SELF_FLG,EXCEP_QUANTITY,SPEC_DRUG) values('" + s.Split('\'')[2] + "'";
                // D1 needs 6 units at 2 (total 12) and D2 needs 3 at 5 (total 15), so the
                // dispensing number is worth 27.
                Sql(sCols + ",'S1','R1',1,1,1,'P1','F1','D1',0.5,'g','PO','口服','TID',2,2,'粒',6,'粒',6,12,sysdate,'DOC1','DIV1','N','1粒','N')");
                Sql(sCols + ",'S1','R1',1,2,2,'P1','F1','D2',0.1,'g','PO','口服','BID',3,5,'片',3,'片',3,15,sysdate,'DOC1','DIV1','N','1片','N')");
            }
            // Both price lines start with EXEC_FLG 'N', so dispensing and cancelling can be seen
            // flipping them.
            Sql("insert into OPD_PRESC_PRICE(REG_SEQ,PS_SEQ,PRC_CDE,QTY,ORD_TYPE,SOURCE,EXEC_FLG) values('R1',1,'D1',6,'O','O','N'),('R1',1,'D2',3,'O','O','N')");
            Sql("insert into MED_PD_CNTR(STK_NO,PD_CNTR_NO,PD_CNTR_NM,USE_FLG,QUE_PREP_QTY,QUE_PD_QTY,LOC) values('S1','1','1号窗口','0',0,0,'L1')");
        }

        private static string Qty(string sTable, string sPrc, string sBatch = null)
        {
            // With no batch the stock card is read; with a batch, the batch row.
            return Value("select ON_HAND_QTY from " + sTable + " where STK_NO='S1' and PRC_CDE='" + sPrc + "'" + (sBatch == null ? "" : " and BATCH_NO='" + sBatch + "'"));
        }

        [Fact]
        public void Omd_Dlvy_DeductsStockByExpiry_WritesTheRows_AndSetsTheFlags()
        {
            Seed();
            string sMess;
            // The last argument "0" looks 0001 up in the current tables.
            Assert.Equal(0, Omd_Class.Omd_Dlvy("S1", "R1", "0001", "U1", "0", out sMess));
            Assert.Equal("3", Qty("INV_STK_QTY", "D1"));
            Assert.Equal("17", Qty("INV_STK_QTY", "D2"));
            //效期早的L2先出完，再从L1出2
            Assert.Equal("0", Qty("INV_STK_QTY_DTL", "D1", "L2"));
            Assert.Equal("3", Qty("INV_STK_QTY_DTL", "D1", "L1"));
            Assert.Equal("17", Qty("INV_STK_QTY_DTL", "D2", "M1"));
            // Transaction rows carry the FEE_ID F1 as TXN_NO and negative quantities, in the order
            // the batches were used.
            Assert.Equal("L2:-4,L1:-2,M1:-3", Value("select group_concat(BATCH_NO||':'||TXN_QTY order by TXN_ID separator ',') from INV_TXN_DTL where TXN_TYPE='11' and TXN_NO='F1'"));
            // The ledger rows use the history number 202612100001, not 0001.
            Assert.Equal("D1:6:202612100001,D2:3:202612100001", Value("select group_concat(PRC_CDE||':'||QTY||':'||MED_NO order by PRC_CDE separator ',') from MED_RACNT where TXN_TYPE='11'"));
            Assert.Equal("L1:2,L2:4,M1:3", Value("select group_concat(BATCH_NO||':'||SELF_TQTY order by BATCH_NO separator ',') from MDO_OPD_DTL_BACH where MED_NO='0001'"));
            Assert.Equal("0", Value("select count(*) from OPD_PRESC_PRICE where EXEC_FLG<>'Y'"));
            Assert.Equal("YU1", Value("select DLVY_FLG||DLVY_STAF_CDE from MDO_OPD_PD where MED_NO='0001' and DLVY_DT is not null"));
            Assert.Equal("YU1", Value("select DLVY_FLG||DLVY_STAF_CDE from MDO_OPD_PD_HIST where MED_NO='202612100001'"));
        }

        [Fact]
        public void Omd_Cnl_Dlvy_PutsTheStockAndTheFlagsBack()
        {
            Seed();
            string sMess;
            Assert.Equal(0, Omd_Class.Omd_Dlvy("S1", "R1", "0001", "U1", "0", out sMess));
            // An empty fee line cancels the whole number, putting every batch back to its seeded
            // quantity.
            Assert.Equal(0, Omd_Class.Omd_Cnl_Dlvy("S1", "R1", "0001", "", "U1", out sMess));
            Assert.Equal("9", Qty("INV_STK_QTY", "D1"));
            Assert.Equal("20", Qty("INV_STK_QTY", "D2"));
            Assert.Equal("4", Qty("INV_STK_QTY_DTL", "D1", "L2"));
            Assert.Equal("5", Qty("INV_STK_QTY_DTL", "D1", "L1"));
            Assert.Equal("3", Value("select count(*) from INV_TXN_DTL where TXN_TYPE='01' and TXN_QTY>0"));
            // The cancel ledger totals −9, the negative of the 6 + 3 that was dispensed.
            Assert.Equal("-9", Value("select sum(QTY) from MED_RACNT where TXN_TYPE='01'"));
            Assert.Equal("0", Value("select count(*) from MDO_OPD_DTL_BACH"));
            Assert.Equal("N", Value("select max(EXEC_FLG) from OPD_PRESC_PRICE"));
            Assert.Equal("NN", Value("select a.DLVY_FLG||b.DLVY_FLG from MDO_OPD_PD a,MDO_OPD_PD_HIST b"));
        }

        [Fact]
        public void Omd_Cnl_Dlvy_OneFeeLineKeepsTheOtherLinesLots_SelfSuppliedResetsTheHistoryFlag()
        {
            Seed();
            Sql("update MDO_OPD_DTL set PS_SEQ=2 where PRC_CDE='D2'");
            string sMess;
            Assert.Equal(0, Omd_Class.Omd_Dlvy("S1", "R1", "0001", "U1", "0", out sMess));
            Assert.Equal(0, Omd_Class.Omd_Cnl_Dlvy("S1", "R1", "0001", "1", "U1", out sMess));
            Assert.Equal("9|17", Qty("INV_STK_QTY", "D1") + "|" + Qty("INV_STK_QTY", "D2"));
            Assert.Equal("M1", Value("select group_concat(BATCH_NO) from MDO_OPD_DTL_BACH"));
            //领药号下都是自备药（不计价）：历史表的发药标志也要改回
            Sql("update MDO_OPD_DTL set SELF_FLG='Y'");
            Sql("update MDO_OPD_PD set DLVY_FLG='Y'");
            Sql("update MDO_OPD_PD_HIST set DLVY_FLG='Y'");
            Assert.Equal(0, Omd_Class.Omd_Cnl_Dlvy("S1", "R1", "0001", "", "U1", out sMess));
            Assert.Equal("NN", Value("select a.DLVY_FLG||b.DLVY_FLG from MDO_OPD_PD a,MDO_OPD_PD_HIST b"));
        }

        [Fact]
        public void Omd_Dlvy_TooLittleStock_GivesTheMessage_AndLeavesTheStock()
        {
            // D1 gets 5 on hand, one short of the 6 needed.
            Seed(5);
            string sMess;
            Assert.Equal(-1, Omd_Class.Omd_Dlvy("S1", "R1", "0001", "U1", "0", out sMess));
            // The message names the drug as name\spec\origin, and nothing is written: stock,
            // transactions and the flag are unchanged.
            Assert.Equal("阿莫西林\\0.25g\\广州\r\n库存不足！", sMess);
            Assert.Equal("5", Qty("INV_STK_QTY", "D1"));
            Assert.Equal("0", Value("select count(*) from INV_TXN_DTL"));
            Assert.Equal("N", Value("select DLVY_FLG from MDO_OPD_PD"));
        }

        [Fact]
        public void Omd_Dlvy_FromTheHistoryTables_SetsBothTables_AndIsNotRepeated()
        {
            Seed();
            // With the current detail lines gone, dispensing must read the history lines.
            Sql("delete from MDO_OPD_DTL");
            string sMess;
            Assert.Equal(0, Omd_Class.Omd_Dlvy("S1", "R1", "202612100001", "U1", "1", out sMess));
            Assert.Equal("3", Qty("INV_STK_QTY", "D1"));
            Assert.Equal("YY", Value("select a.DLVY_FLG||b.DLVY_FLG from MDO_OPD_PD a,MDO_OPD_PD_HIST b"));
            // The batch rows are still written under the current number 0001.
            Assert.Equal("3", Value("select count(*) from MDO_OPD_DTL_BACH where MED_NO='0001'"));
            //历史表已发药的跳过（0），当前表已发药的报错
            Assert.Equal(0, Omd_Class.Omd_Dlvy("S1", "R1", "202612100001", "U1", "1", out sMess));
            Assert.Equal("3", Qty("INV_STK_QTY", "D1"));
            Assert.Equal(-1, Omd_Class.Omd_Dlvy("S1", "R1", "0001", "U1", "0", out sMess));
            Assert.Equal("该领药号已发药！", sMess);
        }

        [Fact]
        public void AutoDC_DiscontinuesADrugWhoseStockIsUnderItsLimit()
        {
            Seed();
            // A limit of 18 on D2 means that after dispensing 3 it has 17, below the limit.
            Sql("update INV_STK_QTY set LOW_LIM=18 where PRC_CDE='D2'");
            string sMess;
            //InstStk_Qty建的卡（不写LOAN_QTY）库存为0也停用
            Assert.Equal(0, Omd_Class.InstStk_Qty("S1", "D3", 0));
            // D3's card, made by InstStk_Qty with 0 on hand, is discontinued right away.
            Assert.Equal(0, Omd_Class.AutoDC("S1", "D3", out sMess));
            Assert.Equal("Y", Omd_Class.Stk_Dc("S1", "D3"));
            Assert.Equal(0, Omd_Class.Omd_Dlvy("S1", "R1", "0001", "U1", "0", out sMess));
            // D1 has no limit set, so it stays active after dispensing, while D2 is discontinued.
            Assert.Equal("N", Omd_Class.Stk_Dc("S1", "D1"));
            Assert.Equal("Y", Omd_Class.Stk_Dc("S1", "D2"));
            //库存为0的停用；药房和药品都允许负库存时不停用
            Sql("update INV_STK_QTY set ON_HAND_QTY=0");
            Sql("update INV_STK_QTY set N_STK_FLAG='Y' where PRC_CDE='D2'");
            Sql("update INV_STOCK set N_STK_FLAG='Y'");
            Sql("update INV_STK_QTY set DC_FLG='N'");
            // With both the stock and D2's card allowing negative stock, 0 on hand leaves D2
            // active; D1's card does not allow it, so D1 is discontinued with the message.
            Assert.Equal(0, Omd_Class.AutoDC("S1", "D2", out sMess));
            Assert.Equal("N", Omd_Class.Stk_Dc("S1", "D2"));
            Assert.Equal(0, Omd_Class.AutoDC("S1", "D1", out sMess));
            Assert.Equal("药品：阿莫西林\\0.25g\\广州\r\n库存小于等于0，已自动禁用！", sMess);
            Assert.Equal("Y", Omd_Class.Stk_Dc("S1", "D1"));
        }

        [Fact]
        public void Prep_SetsThePreparationFlags_AndWritesTheQueueScreen()
        {
            Seed();
            // A second number 0002 is already prepared for window 1 and appears next to 0001 on
            // the screen.
            Sql("insert into MDO_OPD_PD(MED_NO,STK_NO,DT_SEQ,CHT_ID,PAT_NM,PREP_FLG,DLVY_FLG,CNL_FLG,PD_CNTR_NO) values('0002','S1','R2','P2','李四','Y','N','N','1')");
            Sql("insert into XS_LED(LOC,SEQ,INFO) values('L1',1,'请到1号窗口取药'),('L1',3,'旧')");
            string sMess;
            Assert.Equal(0, Omd_Class.Prep("S1", "R1", "0001", "U2", "0", out sMess));
            Assert.Equal("YU2", Value("select PREP_FLG||PREP_STAF_CDE from MDO_OPD_PD where MED_NO='0001' and PREP_DT is not null"));
            Assert.Equal("YU2", Value("select PREP_FLG||PREP_STAF_CDE from MDO_OPD_PD_HIST where MED_NO='202612100001'"));
            // A history number with no row still returns 0.
            Assert.Equal(0, Omd_Class.Prep("S1", "R9", "202612109999", "U2", "1", out sMess));   //历史表里没有的领药号
            // Row 1 of the screen is kept and the old row 3 is gone. Row 2 lists the prepared
            // numbers, each "number name" padded to 16 characters.
            Assert.Equal("1:请到1号窗口取药|2:" + "0001 张三".PadRight(16) + "0002 李四", Value("select group_concat(SEQ||':'||INFO order by SEQ separator '|') from XS_LED where LOC='L1'"));
        }

        [Fact]
        public void Windows_QueueCounts_NamesAndTheRemindOfUndispensedWindows()
        {
            Seed();
            Assert.Equal(0, Omd_Class.UpdOn_Flg("S1", "1", "1"));
            Assert.Equal(0, Omd_Class.Upd_Cntr_Qty("S1", "1", "P", "+"));
            Assert.Equal(0, Omd_Class.Upd_Cntr_Qty("S1", "1", "D", "-"));
            // USE_FLG becomes 1; "P" with "+" raises the prepare queue to 1; "D" with "−" lowers
            // the dispense queue from 0 to −1.
            Assert.Equal("1|1|-1", Value("select USE_FLG||'|'||QUE_PREP_QTY||'|'||QUE_PD_QTY from MED_PD_CNTR"));
            Assert.Equal("1号窗口", Omd_Class.GetCntr_Nm("S1", "1"));
            Assert.Equal("L1", Omd_Class.GetLoc("S1", "1"));
            Assert.Equal("", Omd_Class.GetLoc("S1", "9"));
            // The reminder shows a message box; CloseMessages returns its text, which names the
            // window of the undispensed number.
            Assert.Equal("该病人在：  1号窗口\r\n还有药品未发！", CloseMessages(() => Omd_Class.Dlvy_Remind("S1", "P1")));
        }

        [Fact]
        public void Fill_lvOpd_Pd_Dtl_ShowsTheLinesAndTheAmount()
        {
            Seed();
            ListView lv = new ListView();
            // Fourteen columns are added so the list can fill every subitem read below.
            for (int i = 0; i < 14; i++)
                lv.Columns.Add("c" + i);
            double dAmt;
            Omd_Class.Fill_lvOpd_Pd_Dtl(lv, "S1", "R1", "0001", "0", out dAmt);
            // The amount is 12 + 15 = 27, the totals of the two lines.
            Assert.Equal(27, dAmt);
            Assert.Equal(2, lv.Items.Count);
            Assert.Equal("阿莫西林\\0.25g\\广州", lv.Items[0].Text);
            Assert.Equal("6粒", lv.Items[0].SubItems[5].Text);
            Assert.Equal("2.00", lv.Items[0].SubItems[6].Text);
            Assert.Equal("50.00", lv.Items[1].SubItems[6].Text);   //按包装出售的药显示包装价
            // D2's location is LOC_NO1 'B2' followed by empty location fields.
            Assert.Equal("B2,,,", lv.Items[1].SubItems[8].Text);
            // The Zy variant refills the same list from the history number with another layout:
            // name in subitem 2 and quantity in subitem 6.
            Omd_Class.Fill_lvOpd_Pd_Dtl_Zy(lv, "S1", "R1", "202612100001", "1");
            Assert.Equal(2, lv.Items.Count);
            Assert.Equal("布洛芬\\0.1g\\天津", lv.Items[1].SubItems[2].Text);
            Assert.Equal("3片", lv.Items[1].SubItems[6].Text);
            Assert.Equal(27, Omd_Class.GetMedAmt("S1", "0001", "0"));
            // The quoted dates bound the fee date 20261210; with the second argument 'Y' nothing
            // matches and 0 comes back.
            Assert.Equal(27, Omd_Class.GetTotAmt("S1", "%", "%", "N", "'20261201'", "'20261231'", "1"));
            Assert.Equal(0, Omd_Class.GetTotAmt("S1", "Y", "%", "N", "'20261201'", "'20261231'", "0"));
        }

        [Fact]
        public void StockPrimitives_CardsLotsPricesAndFlags()
        {
            Seed();
            //没有库存卡的药入库时建卡、建批号
            Assert.Equal(0, Omd_Class.UpdStk_Qty("S1", "D3", "", -5, 0, "", "", "IN"));
            // After both calls D3 has a card with 5 on hand and ITEM_CDE copied from the
            // dictionary. Its batch N1 holds 5, with PKG_IN_PRC = 0.5 × pack 10 = 5.
            Assert.Equal(0, Omd_Class.UpdStk_Qty("S1", "D3", "N1", -5, 0.5, "20260101", "20280101", "IN"));
            Assert.Equal("5|I3", Value("select ON_HAND_QTY||'|'||ITEM_CDE from INV_STK_QTY where PRC_CDE='D3'"));
            Assert.Equal("5|5|20280101", Value("select ON_HAND_QTY||'|'||PKG_IN_PRC||'|'||to_char(VLD_DT,'yyyymmdd') from INV_STK_QTY_DTL where PRC_CDE='D3'"));
            // Creating the card writes a line to Omd.log in the application folder, naming the
            // price code.
            Assert.Contains("计价代码：D3", File.ReadAllText(Path.Combine(Application.StartupPath, "Omd.log")));
            Assert.Equal(0, Omd_Class.UpdStk_Qty_1("S1", "D3", "", 2, 0, 0, "", "", "OUT"));
            // Taking 2 out leaves 3 and records −2 in both OUT_QTY and OUT_SUM.
            Assert.Equal("3|-2|-2", Value("select ON_HAND_QTY||'|'||OUT_QTY||'|'||OUT_SUM from INV_STK_QTY where PRC_CDE='D3'"));
            // The check passes when the wanted amount is at most what is on hand: 3 passes, 4
            // fails, and an unknown drug fails.
            Assert.True(Omd_Class.JudgeStk_Qty("S1", "D3", 3));
            Assert.False(Omd_Class.JudgeStk_Qty("S1", "D3", 4));
            Assert.False(Omd_Class.JudgeStk_Qty("S1", "D9", 1));
            Assert.True(Omd_Class.JudgeStk_Qty_Dtl("S1", "D3", "N1", 0.5, 5));
            // The batch check also matches the in-price: N1 at 0.6 fails.
            Assert.False(Omd_Class.JudgeStk_Qty_Dtl("S1", "D3", "N1", 0.6, 1));
            Assert.Equal("N", Omd_Class.Dict_Dc("D3"));
            // An unknown drug reads as discontinued in the dictionary ("Y") but as active in the
            // stock ("N").
            Assert.Equal("Y", Omd_Class.Dict_Dc("D9"));
            Assert.Equal("N", Omd_Class.Stk_Dc("S1", "D9"));
            Assert.Equal(0, Omd_Class.UpdPrescChrg("R1", "1", "20261210"));
            Assert.Equal("20261210", Value("select max(ACNT_DT) from OPD_PRESC_PRICE"));
            // Passing the text "null" clears ACNT_DT on the price lines.
            Assert.Equal(0, Omd_Class.UpdPrescChrg("R1", "1", "null"));
            Assert.Equal("0", Value("select count(ACNT_DT) from OPD_PRESC_PRICE"));
            Assert.Equal(0, Omd_Class.UpdLateInPrc("S1", "D1", 1.6));
            Assert.Equal(1.6, Omd_Class.GetLateInPrc("D1", "S1"));
            Assert.Equal(0.5, Omd_Class.GetLateInPrc("D3", "S1"));   //无最近进价时取最新批号的进价
            //inv_share
            Assert.Equal(9, inv_share.GetStkQty("S1", "D1"));
            // An empty stock sums over all stocks: D1's 9 plus D2's 20 is 29.
            Assert.Equal(29, inv_share.GetStkQty("", "D1") + inv_share.GetStkQty("", "D2"));
            // 9 on hand with a pack of 10 gives 0.9 packs; the pack in-price is 1.6 × 10 = 16.
            Assert.Equal(0.9, inv_share.GetStkPkgQty("S1", "D1"), 6);
            Assert.Equal(1.6, inv_share.GetInPrc("S1", "D1"));
            Assert.Equal(16, inv_share.GetPkgInPrc("S1", "D1"));
            Assert.True(inv_share.IsStkQty("D1"));
            Assert.False(inv_share.IsStkQty("D9"));
            // 23 units with a pack of 10 read as 2 packs and 3 units.
            Assert.Equal("2盒3粒", inv_share.GET_TWO_UNIT_QTY_C("D1", 23));
        }
    }
}
