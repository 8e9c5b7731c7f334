/*
 * Calls Imd_Class's inpatient dispensing methods against seeded rows and checks the results as
 * concatenated strings. Seed empties and refills the shared tables, so every test calls it first,
 * either directly or through Prescription. Line, Prescription and Returned then add the rows a
 * case needs. Qty, Fees and Txn read back stock per lot, net charges and stock movements, so each
 * case follows one quantity through charge, stock and flags.
 */
using Xunit;

namespace Omd_Class.Tests
{
    //住院发药、取消发药、整张处方发药、退药、停嘱、记帐
    public class InpatientTests : TestBase
    {
        //药房S2；D1两个批号（L1效期晚、L2效期早）；FT静脉输液费；住院号Z1，医嘱1、2同组观摩（GM_SEQ 7），医嘱3
        private static void Seed()
        {
            // U1 is the staff code that the asserts on DLVY_STAF_CDE and CONF_STAF_CDE expect.
            Share.Global.g_UserId = "U1";
            Share.Global.g_DivCde = "DV1";
            // Every table the cases touch is emptied, so each test starts from the same rows
            // whatever ran before it.
            Clear("INV_STOCK", "INV_DRUG_DICT", "INV_STK_QTY", "INV_STK_QTY_DTL", "INV_TXN_DTL", "MED_RACNT", "OPD_PRESC_PRICE", "IPM_BED", "MDI_ORDER", "OPD_DRUG",
                "MDI_DLVY", "MDI_DLVY_HIST", "MDI_PIVA_DLVY", "MDI_PIVA_DLVY_HIST", "MST_MOTHOD", "MDO_IPD_PD", "MDO_IPD_DTL", "IPN_MED_RTN", "MDI_DLVY_REC", "OPD_PRESC");
            Sql("insert into INV_STOCK(STK_NO,STK_NM,PRC_TYPE,N_STK_FLAG) values('S2','住院药房','1','N')");
            Sql("insert into INV_DRUG_DICT(PRC_CDE,ITEM_CDE,PRC_TYPE,PRC_NM,GEN_NM,SPEC,PROD_AREA,PRICE,PKG_PRC,PRC_UNIT,PKG_QTY,DLVY_PKG_QTY) values"
                + "('D1','I1','1','氯化钠','氯化钠','100ml','四川',2,2,'袋',1,1),('FT','FT','9','静脉输液费','静脉输液费','','',10,10,'次',1,1)");
            Sql("insert into INV_STK_QTY(STK_NO,PRC_CDE,ON_HAND_QTY,ACTU_QTY,IN_QTY,IN_SUM,OUT_QTY,OUT_SUM,LOAN_QTY,N_STK_FLAG,DC_FLG,GM_FLG,CQ_FLG) values('S2','D1',9,9,0,0,0,0,0,'N','N','Y','Y')");
            // D1 in S2 holds 9 in all: lot L1 has 5 with the later VLD_DT and lot L2 has 4 with
            // the earlier one. The cases show L2 drawn down first.
            Sql("insert into INV_STK_QTY_DTL(STK_NO,PRC_CDE,BATCH_NO,IN_PRC,ON_HAND_QTY,ACTU_QTY,IN_QTY,IN_SUM,OUT_QTY,OUT_SUM,VLD_DT) values"
                + "('S2','D1','L1',1.5,5,5,0,0,0,0,date '2028-06-30'),('S2','D1','L2',1.4,4,4,0,0,0,0,date '2027-06-30')");
            Sql("insert into IPM_BED(BED_CDE,DATESEQ,USE_STAT,BED_STAT) values('08','Z1','1','2')");
            Sql("insert into MDI_ORDER(CHT_ID,DT_SEQ,ORD_SEQ,PRC_CDE,DIV_CDE,ORD_DOC_CDE,GM_FLG,GM_SEQ,DC_FLG) values"
                + "('P9','Z1',1,'D1','DIV1','DOC1','Y',7,'N'),('P9','Z1',2,'D1','DIV1','DOC1','Y',7,'N'),('P9','Z1',3,'D1','DIV1','DOC1','N',8,'N')");
            Sql("insert into OPD_DRUG(REG_SEQ,PS_SEQ,ORD_SEQ,RTNAB_QTY,ORDER_TYPE) values('Z1',1,1,0,'1'),('Z1',2,2,0,'1'),('Z1',3,3,0,'1')");
            // IVGTT has parent route HL, fee item FT and free dept W9. PO has none of these, so
            // oral lines add no infusion fee.
            Sql("insert into MST_MOTHOD(MTHD_CDE,MTHD_NM,UP_MTHD_CDE,ITEM_CDE,NON_PRC_DIV) values('IVGTT','静滴','HL','FT','W9'),('PO','口服',null,null,null)");
        }

        //发药表的一行
        private static void Line(string sTable, string sMed_Seq, int iOrd, double dQty, string sMthd = "IVGTT", string sDept = "W1", string sGm = "N", string sSelf = "N")
        {
            // Every line is for Z1, drug D1 and stock S2, with DAYS 1, QD and GM_SEQ 7, pending
            // and not discontinued. Only the table, ids, quantity, route, dept, group flag and
            // self flag vary.
            Sql("insert into " + sTable + "(MED_SEQ,DT_SEQ,ORD_SEQ,CHT_ID,PRC_CDE,PRC_UNIT,PRC_QTY,SELF_FLG,DC_FLG,DLVY_FLG,STK_NO,PRE_STK_NO,MTHD_CDE,DEPT_CDE,DIV_CDE,ORD_DOC_CDE,"
                + "DAYS,FREQ_CDE,ORD_TYPE,GM_FLG,GM_SEQ) values('" + sMed_Seq + "','Z1'," + iOrd + ",'P9','D1','袋'," + dQty + ",'"
                + sSelf + "','N','N','S2','S2','" + sMthd + "','" + sDept + "','DIV1','DOC1',1,'QD','1','" + sGm + "',7)");
        }

        /// <summary>
        /// With no lot it reads the drug's total ON_HAND_QTY; with a lot it reads that lot's
        /// INV_STK_QTY_DTL row.
        /// </summary>
        private static string Qty(string sBatch = null)
        {
            return Value("select ON_HAND_QTY from " + (sBatch == null ? "INV_STK_QTY" : "INV_STK_QTY_DTL") + " where STK_NO='S2' and PRC_CDE='D1'" + (sBatch == null ? "" : " and BATCH_NO='" + sBatch + "'"));
        }

        private static string Fees()
        {
            // QTY is summed per code and PS_SEQ before joining, so a cancel or return shows as the
            // net amount, for example 6 and then 0. Entries read code:PS_SEQ:qty, sorted by code
            // and then PS_SEQ.
            return Value("select group_concat(PRC_CDE||':'||PS_SEQ||':'||QTY order by PRC_CDE,PS_SEQ separator ',') from (select PRC_CDE,PS_SEQ,sum(QTY) QTY from OPD_PRESC_PRICE where REG_SEQ='Z1' and SOURCE='I' group by PRC_CDE,PS_SEQ) t");
        }

        private static string Txn(string sType)
        {
            // Lists lot:qty for one TXN_TYPE in TXN_ID order, which shows which lot moved first.
            // The cases use 12 for dispensing, 03 for its cancel, 04 for returns and 13 for their
            // cancel.
            return Value("select group_concat(BATCH_NO||':'||TXN_QTY order by TXN_ID separator ',') from INV_TXN_DTL where TXN_TYPE='" + sType + "'");
        }

        [Fact]
        public void DispenseMedication_Charges_DeductsByLot_AndSetsTheFlags()
        {
            Seed();
            Line("MDI_DLVY", "M1", 3, 6);
            string sMess;
            Assert.Equal(0, Imd_Class.DispenseMedication("S2", "DL1", "M1", "MDI_DLVY", "I", out sMess));
            Assert.Equal("D1:3:6,FT:3:1", Fees());   //HL途径另收静脉输液费
            // Taking 6 from 9 leaves 3: all 4 of L2 go first, leaving 0, and then 2 of L1's 5,
            // leaving 3. Txn shows this as L2:-4,L1:-2.
            Assert.Equal("3", Qty());
            Assert.Equal("0|3", Qty("L2") + "|" + Qty("L1"));
            Assert.Equal("L2:-4,L1:-2", Txn("12"));
            // Both lot rows carry TXN_NO M1, TXN_SEQ DL1, TXN_LINE 3 (the ORD_SEQ) and dept W1, so
            // distinct folds them into one row.
            Assert.Equal("M1|DL1|3|W1", Value("select distinct TXN_NO||'|'||TXN_SEQ||'|'||TXN_LINE||'|'||DEPT_CDE from INV_TXN_DTL"));
            Assert.Equal("6", Value("select sum(QTY) from MED_RACNT where TXN_TYPE='12' and MED_NO='M1'"));
            Assert.Equal("6", Value("select RTNAB_QTY from OPD_DRUG where PS_SEQ=3"));
            Assert.Equal("Y|DL1|2|U1", Value("select DLVY_FLG||'|'||DLVY_SEQ||'|'||RTL_PRC||'|'||DLVY_STAF_CDE from MDI_DLVY where DLVY_DT is not null"));
            // Dispensing the same line again returns -1 with a message.
            Assert.Equal(-1, Imd_Class.DispenseMedication("S2", "DL2", "M1", "MDI_DLVY", "I", out sMess));
            Assert.Equal("已记帐！", sMess);
        }

        [Fact]
        public void CancelDispensing_TakesBackChargeStockAndFlags()
        {
            Seed();
            Line("MDI_DLVY", "M1", 3, 6);
            string sMess;
            Assert.Equal(0, Imd_Class.DispenseMedication("S2", "DL1", "M1", "MDI_DLVY", "I", out sMess));
            Assert.Equal(0, Imd_Class.CancelDispensing("S2", "M1", "MDI_DLVY", out sMess));
            // Charges net to 0, stock goes back to 9|4|5, and type 03 returns the same lots and
            // amounts that type 12 took.
            Assert.Equal("D1:3:0,FT:3:0", Fees());
            Assert.Equal("9|4|5", Qty() + "|" + Qty("L2") + "|" + Qty("L1"));
            Assert.Equal("L2:4,L1:2", Txn("03"));
            Assert.Equal("-6", Value("select QTY from MED_RACNT where TXN_TYPE='03'"));
            Assert.Equal("0", Value("select RTNAB_QTY from OPD_DRUG where PS_SEQ=3"));
            Assert.Equal("N|S2|", Value("select DLVY_FLG||'|'||STK_NO||'|'||DLVY_SEQ from MDI_DLVY"));
            Assert.Equal(-1, Imd_Class.CancelDispensing("S2", "M1", "MDI_DLVY", out sMess));
            Assert.Equal("未发药！", sMess);
        }

        [Fact]
        public void DispenseMedicine_ThroughMdoUdSend_FlagsTheTableItNames_AndCancelsThere()
        {
            Seed();
            Line("MDI_PIVA_DLVY", "M2", 3, 2, "PO");
            string sMess;
            // Although it is called with MDO_UD_SEND, the flag lands on MDI_PIVA_DLVY, the table
            // that holds M2.
            Assert.Equal(0, Imd_Class.DispenseMedicine("S2", "DL2", "M2", "MDO_UD_SEND", out sMess));
            Assert.Equal("Y|DL2", Value("select DLVY_FLG||'|'||DLVY_SEQ from MDI_PIVA_DLVY"));
            // A PO line adds no FT fee; its 2 come out of L2, which leaves 2.
            Assert.Equal("D1:3:2", Fees());
            Assert.Equal("2", Qty("L2"));
            Assert.Equal(-1, Imd_Class.DispenseMedicine("S2", "DL3", "M2", "MDO_UD_SEND", out sMess));
            Assert.Equal("已记帐！", sMess);
            Assert.Equal(0, Imd_Class.CancelDispensing("S2", "M2", "MDO_UD_SEND", "I", out sMess));
            Assert.Equal("N", Value("select DLVY_FLG from MDI_PIVA_DLVY"));
            Assert.Equal("D1:3:0", Fees());
            Assert.Equal("9|4", Qty() + "|" + Qty("L2"));
        }

        [Fact]
        public void InfusionFee_OnlyOutsideTheFreeDept_AndOncePerGroup_SelfSuppliedNotCharged()
        {
            Seed();
            Line("MDI_DLVY", "M1", 3, 1, "IVGTT", "W9");      //免收输液费的病区
            Line("MDI_DLVY", "M2", 2, 1, "IVGTT", "W1", "Y");  //同组非第一条
            Line("MDI_DLVY", "M3", 1, 1, "IVGTT", "W1", "Y");  //同组第一条
            Line("MDI_DLVY", "M4", 3, 1, "PO", "W1", "N", "Y"); //自备药
            string sMess;
            foreach (string s in new[] { "M1", "M2", "M3", "M4" })
                Assert.Equal(0, Imd_Class.DispenseMedication("S2", "D" + s, s, "MDI_DLVY", "I", out sMess));
            // M1 is in the free dept W9 and M2 is not the first order of its group, so neither
            // adds FT. M3 is order 1, the first of group 7, so FT is charged once on PS_SEQ 1. M4
            // is self-supplied and adds no D1 charge, so M1 alone gives D1:3:1.
            Assert.Equal("D1:1:1,D1:2:1,D1:3:1,FT:1:1", Fees());
            // Stock falls only by the three charged lines, 9 - 3 = 6, yet all four lines are
            // flagged dispensed.
            Assert.Equal("6", Qty());
            Assert.Equal("4", Value("select count(*) from MDI_DLVY where DLVY_FLG='Y'"));
        }

        [Fact]
        public void FailingProcedures_HandTheirTextToTheCaller()
        {
            Seed();
            Line("MDI_DLVY", "M1", 4, 1, "PO");   //没有医嘱4：记帐过程失败
            string sMess;
            Assert.Equal(-1, Imd_Class.DispenseMedication("S2", "DL1", "M1", "MDI_DLVY", "I", out sMess));
            Assert.Equal("未找到医嘱或药品价格,调记帐过程失败！", sMess);
            Line("MDI_DLVY", "M2", 3, 1);
            // With FT gone from the dictionary, the IVGTT line fails in the route fee step, and
            // the text naming FT is passed back.
            Sql("delete from INV_DRUG_DICT where PRC_CDE='FT'");
            Assert.Equal(-1, Imd_Class.DispenseMedication("S2", "DL2", "M2", "MDI_DLVY", "I", out sMess));
            Assert.Equal("未找到收费项目：FT,调途径用法连带过程失败！", sMess);
            Sql("insert into MDO_IPD_PD(PS_SEQ,STK_NO,DT_SEQ,DC_FLG,DLVY_FLG) values(5,'S2','Z1','N','Y')");
            Sql("insert into MDO_IPD_DTL(PS_SEQ,STK_NO,DT_SEQ,MED_SEQ,PRC_CDE,SELF_TQTY) values(5,'S2','Z1','P1','D1',1)");
            // The prescription is flagged dispensed but has no charge rows, so the cancel fails
            // and DLVY_FLG stays Y.
            Assert.Equal(-1, Imd_Class.CancelInpatientDispense("S2", "Z1", "5", out sMess));
            Assert.Equal("未找到记帐记录,调取消记帐过程失败！", sMess);
            Assert.Equal("Y", Value("select DLVY_FLG from MDO_IPD_PD"));
        }

        private static void Prescription()
        {
            Seed();
            // Prescription 5 for Z1 is oral with PRN_FLG Y and has one detail line of D1 with
            // SELF_TQTY 6.
            Sql("insert into MDO_IPD_PD(PS_SEQ,STK_NO,DT_SEQ,BED_CDE,DC_FLG,DLVY_FLG,DIV_CDE,ORD_DOC_CDE,CHT_ID,DEPT_CDE,DAYS,MTHD_CDE,PRN_FLG) values(5,'S2','Z1','08','N','N','DIV1','DOC1','P9','W1',1,'PO','Y')");
            Sql("insert into MDO_IPD_DTL(PS_SEQ,STK_NO,DT_SEQ,MED_SEQ,PRC_CDE,SELF_TQTY) values(5,'S2','Z1','P1','D1',6)");
        }

        [Fact]
        public void DispenseInpatientPrescription_ChargesTheWholePrescription_AndDeductsByLot()
        {
            Prescription();
            string sMess;
            Assert.Equal(0, Imd_Class.DispenseInpatientPrescription("S2", "Z1", "5", out sMess));
            Assert.Equal("D1:5:6", Fees());
            Assert.Equal("3|0|3", Qty() + "|" + Qty("L2") + "|" + Qty("L1"));
            Assert.Equal("L2:-4,L1:-2", Txn("12"));
            // The detail line's DLVY_SEQ equals the TXN_SEQ of its stock rows.
            Assert.Equal(Value("select max(TXN_SEQ) from INV_TXN_DTL"), Value("select DLVY_SEQ from MDO_IPD_DTL"));
            // DLVY_DT_C must hold today's date as yyyymmdd text, and the staff code must be U1
            // from Seed.
            Assert.Equal("YU1", Value("select DLVY_FLG||DLVY_STAF_CDE from MDO_IPD_PD where DLVY_DT_C=to_char(sysdate,'yyyymmdd')"));
            Assert.Equal(-1, Imd_Class.DispenseInpatientPrescription("S2", "Z1", "5", out sMess));
            Assert.Equal("处方已记帐！", sMess);
        }

        [Fact]
        public void CancelInpatientDispense_TakesItAllBack()
        {
            Prescription();
            string sMess;
            Assert.Equal(0, Imd_Class.DispenseInpatientPrescription("S2", "Z1", "5", out sMess));
            Assert.Equal(0, Imd_Class.CancelInpatientDispense("S2", "Z1", "5", out sMess));
            Assert.Equal("D1:5:0", Fees());
            Assert.Equal("9|4|5", Qty() + "|" + Qty("L2") + "|" + Qty("L1"));
            Assert.Equal("L2:4,L1:2", Txn("03"));
            // Cancelling resets PRN_FLG to N as well as DLVY_FLG.
            Assert.Equal("NN", Value("select DLVY_FLG||PRN_FLG from MDO_IPD_PD"));
        }

        [Fact]
        public void CancelInpatientDispense_StopsOnceTheLinesQuantityIsBack()
        {
            Prescription();
            Sql("update MDO_IPD_PD set DLVY_FLG='Y'");
            Sql("update MDO_IPD_DTL set SELF_TQTY=2,DLVY_SEQ='7'");
            Sql("insert into OPD_PRESC_PRICE(REG_SEQ,PS_SEQ,PRC_CDE,QTY,SOURCE,PRC_TYPE) values('Z1',5,'D1',2,'I','1')");
            //同一发药编号下多于本行数量的出库记录：只回退本行的2
            Sql("insert into INV_TXN_DTL(TXN_ID,STK_NO,TXN_TYPE,TXN_NO,TXN_SEQ,PRC_CDE,BATCH_NO,TXN_QTY,OLD_PRC,IN_PRC) values(1,'S2','12','P1','7','D1','L2',-2,2,1.4),(2,'S2','12','P1','7','D1','L1',-3,2,1.5)");
            string sMess;
            Assert.Equal(0, Imd_Class.CancelInpatientDispense("S2", "Z1", "5", out sMess));
            // The line is flagged dispensed with SELF_TQTY 2, but its stock rows under P1/7 took 2
            // from L2 and 3 from L1. Working in TXN_ID order, the cancel returns L2's 2 and stops
            // there, so L2 goes from 4 to 6 and L1 stays at 5.
            Assert.Equal("6|5", Qty("L2") + "|" + Qty("L1"));
            Assert.Equal("L2:2", Txn("03"));
        }

        private static void Returned(double dRtn_Qty)
        {
            // Dispenses 6 of D1 on order 1 as M1 (4 from L2, 2 from L1), then files return RT1 for
            // dRtn_Qty on that order. Callers run Seed first.
            Line("MDI_DLVY", "M1", 1, 6, "PO");
            string sMess;
            Assert.Equal(0, Imd_Class.DispenseMedication("S2", "DL1", "M1", "MDI_DLVY", "I", out sMess));
            Sql("insert into IPN_MED_RTN(RTN_CODE,REG_SEQ,CHT_ID,PS_SEQ,ORD_SEQ,STK_NO,RTN_FLG,PRC_CDE,RTN_QTY,PRC_UNIT,RTN_NOTE,DEPT_CDE,ORD_DOC_CDE) values('RT1','Z1','P9',1,1,'S2','N','D1'," + dRtn_Qty + ",'袋','01','W1','DOC1')");
        }

        [Fact]
        public void Med_Return_CreditsStockAndCharge_AndMarksTheReturn()
        {
            Seed();
            Returned(2);
            string sMess;
            Assert.Equal(0, Imd_Class.Med_Return("S2", "RT1", "RS1", out sMess));
            // The 2 go back into L2, the lot drawn first: the total is 3 + 2 = 5 and L2 is 0 + 2 =
            // 2. The net charge on PS_SEQ 1 drops from 6 to 4.
            Assert.Equal("5|2", Qty() + "|" + Qty("L2"));
            Assert.Equal("D1:1:4", Fees());
            Assert.Equal("L2:2", Txn("04"));
            Assert.Equal("-2", Value("select QTY from MED_RACNT where TXN_TYPE='04'"));
            Assert.Equal("Y|RS1|U1", Value("select RTN_FLG||'|'||RTN_SEQ||'|'||CONF_STAF_CDE from IPN_MED_RTN where CONF_DT is not null"));
            Assert.Equal("RS1", Value("select RTN_SEQ from MDI_DLVY"));
            Assert.Equal(-1, Imd_Class.Med_Return("S2", "RT1", "RS2", out sMess));
            Assert.Equal(" 该医嘱已退药！", sMess);
        }

        [Fact]
        public void Cnl_Med_Return_UndoesTheReturn()
        {
            Seed();
            Returned(2);
            string sMess;
            Assert.Equal(0, Imd_Class.Med_Return("S2", "RT1", "RS1", out sMess));
            //退药的第一条出入库记录数量为0：记帐和消耗照样冲回
            Sql("insert into INV_TXN_DTL(TXN_ID,STK_NO,TXN_TYPE,TXN_NO,TXN_SEQ,PRC_CDE,BATCH_NO,TXN_QTY,OLD_PRC,IN_PRC) values(0,'S2','04','RT1','RS1','D1','L1',0,2,1.5)");
            Assert.Equal(0, Imd_Class.Cnl_Med_Return("S2", "RT1", out sMess));
            // Stock returns to 3 with L2 at 0, and the charge returns to 6. The zero-quantity 04
            // row, first by TXN_ID, produces no type 13 row, so Txn shows only L2:-2.
            Assert.Equal("3|0", Qty() + "|" + Qty("L2"));
            Assert.Equal("D1:1:6", Fees());
            Assert.Equal("2", Value("select QTY from MED_RACNT where TXN_TYPE='13'"));
            Assert.Equal("L2:-2", Txn("13"));
            Assert.Equal("N|", Value("select RTN_FLG||'|'||RTN_SEQ from IPN_MED_RTN"));
            Assert.Equal(-1, Imd_Class.Cnl_Med_Return("S2", "RT1", out sMess));
            Assert.Equal(" 该医嘱还未退药！", sMess);
        }

        [Fact]
        public void Med_Return_TakesTheRestFromTheHistoryTable()
        {
            Seed();
            // Returning 8 is more than the 6 that M1 dispensed, so 2 must come from older
            // dispensings of the same order.
            Returned(8);
            //更早的一次发药已转入历史表，其批号L0的出库记录按历史表的发药编号DH查
            Sql("insert into MDI_DLVY_HIST(MED_SEQ,DT_SEQ,ORD_SEQ,DLVY_FLG,DLVY_DT,RTL_PRC,DIV_CDE,ORD_DOC_CDE,DLVY_SEQ) values('MH','Z1',1,'Y',sysdate-3,2,'DIV1','DOC1','DH')");
            Sql("insert into INV_TXN_DTL(TXN_ID,STK_NO,TXN_TYPE,TXN_NO,TXN_SEQ,PRC_CDE,BATCH_NO,TXN_QTY,OLD_PRC,IN_PRC) values(100,'S2','12','MH','DH','D1','L0',-4,2,1.2)");
            Sql("insert into INV_STK_QTY_DTL(STK_NO,PRC_CDE,BATCH_NO,IN_PRC,ON_HAND_QTY,ACTU_QTY,IN_QTY,IN_SUM,OUT_QTY,OUT_SUM) values('S2','D1','L0',1.2,0,0,0,0,0,0)");
            //再早一次发药MH2：数量已在MH退够，不再动它
            Sql("insert into MDI_DLVY_HIST(MED_SEQ,DT_SEQ,ORD_SEQ,DLVY_FLG,DLVY_DT,RTL_PRC,DIV_CDE,ORD_DOC_CDE,DLVY_SEQ) values('MH2','Z1',1,'Y',sysdate-5,2,'DIV1','DOC1','DH2')");
            Sql("insert into INV_TXN_DTL(TXN_ID,STK_NO,TXN_TYPE,TXN_NO,TXN_SEQ,PRC_CDE,BATCH_NO,TXN_QTY,OLD_PRC,IN_PRC) values(101,'S2','12','MH2','DH2','D1','L0',-3,2,1.2)");
            string sMess;
            Assert.Equal(0, Imd_Class.Med_Return("S2", "RT1", "RS1", out sMess));
            // M1's rows give back 4 to L2 and 2 to L1. The other 2 come from MH's L0 row, found
            // through its history DLVY_SEQ DH. The totals are 3 + 8 = 11, L2 4, L1 5 and L0 0 + 2
            // = 2.
            Assert.Equal("11|4|5|2", Qty() + "|" + Qty("L2") + "|" + Qty("L1") + "|" + Qty("L0"));
            Assert.Equal("L2:4,L1:2,L0:2", Txn("04"));
            // MDI_DLVY and MH get RTN_SEQ RS1, while MH2 is not needed and gets none.
            Assert.Equal("RS1|MH:RS1,MH2:", Value("select a.RTN_SEQ||'|'||group_concat(b.MED_SEQ||':'||b.RTN_SEQ order by b.MED_SEQ) from MDI_DLVY a,MDI_DLVY_HIST b group by a.RTN_SEQ"));
        }

        [Fact]
        public void DiscontinueOrder_FlagsEveryUndispensedLine()
        {
            Seed();
            Line("MDI_DLVY", "M1", 1, 1);
            Line("MDI_DLVY", "M2", 1, 1);
            Line("MDI_PIVA_DLVY", "M3", 1, 1);
            Line("MDI_DLVY", "M9", 2, 1);
            Sql("update MDI_DLVY set DLVY_FLG='Y' where MED_SEQ='M2'");
            Sql("insert into MDI_DLVY_HIST(MED_SEQ,DT_SEQ,ORD_SEQ,DC_FLG,DLVY_FLG) values('H1','Z1',1,'N','N')");
            Sql("insert into MDI_PIVA_DLVY_HIST(MED_SEQ,DT_SEQ,ORD_SEQ,DC_FLG,DLVY_FLG) values('H2','Z1',1,'N','N')");
            // Order 1 is flagged in MDI_ORDER, and DC_FLG and DC_DT are set on its undispensed
            // lines across all four tables: M1, M3, H1 and H2. M2 (already dispensed) and M9 (on
            // order 2) are not flagged.
            Assert.Equal(0, Imd_Class.DiscontinueOrder("Z1", "1"));
            Assert.Equal("1:Y,2:N,3:N", Value("select group_concat(ORD_SEQ||':'||DC_FLG order by ORD_SEQ separator ',') from MDI_ORDER"));
            Assert.Equal("H1,H2,M1,M3", Value("select group_concat(MED_SEQ order by MED_SEQ separator ',') from (select MED_SEQ,DC_FLG,DC_DT from MDI_DLVY union all select MED_SEQ,DC_FLG,DC_DT from MDI_PIVA_DLVY"
                + " union all select MED_SEQ,DC_FLG,DC_DT from MDI_DLVY_HIST union all select MED_SEQ,DC_FLG,DC_DT from MDI_PIVA_DLVY_HIST) t where DC_FLG='Y' and DC_DT is not null"));
        }

        [Fact]
        public void OrderPrimitives_StatusRecordsGroupsAndFlags()
        {
            Seed();
            Sql("insert into OPD_PRESC(REG_SEQ,PS_SEQ,OPD_STATUS) values('Z1',1,'0')");
            Assert.Equal(0, Imd_Class.UpdPrescStatus("Z1", "1", "", "2"));
            Assert.Equal("2", Value("select OPD_STATUS from OPD_PRESC"));
            Assert.Equal(0, Imd_Class.InstMdi_Dlvy_Rec("DL1", "1", "U1"));
            Assert.Equal("DL1|1|U1", Value("select DLVY_SEQ||'|'||DLVY_KIND||'|'||DLVY_STAF_CDE from MDI_DLVY_REC where DLVY_DT is not null"));
            string sMess;
            Assert.Equal(0, Imd_Class.UpdRtnab_Qty("Z1", "2", 3, out sMess));
            Assert.Equal("3", Value("select RTNAB_QTY from OPD_DRUG where PS_SEQ=2"));
            Assert.True(Imd_Class.IsFirstGmOrder("Z1", "1", "7"));
            Assert.False(Imd_Class.IsFirstGmOrder("Z1", "2", "7"));
            // The GM and CQ flags read Y from the seeded INV_STK_QTY row and N when no row matches
            // the drug and stock, as for D9 or S9.
            Assert.Equal("Y", Imd_Class.GetGm_Flg("D1", "S2"));
            Assert.Equal("N", Imd_Class.GetGm_Flg("D9", "S2"));
            Assert.Equal("Y", Imd_Class.GetCQ_Flg("D1", "S2"));
            Assert.Equal("N", Imd_Class.GetCQ_Flg("D1", "S9"));
            Assert.Equal("DOC1", Imd_Class.GetMdi_Order("Z1", "3").Tables[0].Rows[0]["ORD_DOC_CDE"]);
            Line("MDI_PIVA_DLVY", "M5", 3, 1);
            // TABLE_NM gives the dispensing table that holds the line; naming MDI_DLVY limits the
            // search to that table, which finds nothing.
            Assert.Equal("MDI_PIVA_DLVY", Imd_Class.GetDlvyDtl("M5").Tables[0].Rows[0]["TABLE_NM"]);
            Assert.Equal(0, Imd_Class.GetDlvyDtl("M5", "MDI_DLVY").Tables[0].Rows.Count);
        }
    }
}
