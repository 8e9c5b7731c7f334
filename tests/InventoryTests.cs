/*
 * Tests the inventory helpers against the shared database: generated stock-in and purchase-order
 * documents, their numbers, id allocation across application domains, reconnection, name lookups,
 * and the BaseDataTable and DataTableUpdate write paths. Each test empties its tables with Clear,
 * seeds rows with Sql, calls the code, and reads results back through Value as one concatenated
 * string, so a single assertion checks many columns at once. Drugs seeds the drug dictionary and
 * sets the global user whose id the generated documents record.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

namespace Omd_Class.Tests
{
    //库存单据自动生成、单号、BaseDataTable与DataTableUpdate
    public class InventoryTests : TestBase
    {
        /// <summary>
        /// Date part of every document number, e.g. ST + this + 0001; assertions built from it
        /// expect the calls and the check to fall on the same day.
        /// </summary>
        private static string Today { get { return DateTime.Today.ToString("yyyyMMdd"); } }

        /// <summary>
        /// D1 has a trade price of 12 and class A01; D2 has trade price 0 and no class, which gives
        /// the zero-rate and empty-name cases below. U1 is what AutoStor writes to STAF_CDE and
        /// AutoApvm to USR_ID.
        /// </summary>
        private static void Drugs()
        {
            Clear("INV_DRUG_DICT");
            Sql("insert into INV_DRUG_DICT(PRC_CDE,PRC_TYPE,TRAD_PRC,FILE_NO,MED_CLAS_CDE) values('D1','1',12,'F1','A01')");
            Sql("insert into INV_DRUG_DICT(PRC_CDE,PRC_TYPE,TRAD_PRC,FILE_NO) values('D2','1',0,'F2')");
            Share.Global.g_UserId = "U1";
        }

        [Fact]
        public void AutoStor_WritesAStockInFromThePurchaseOrder()
        {
            Drugs();
            Clear("INV_PO_MSTR", "INV_PO_DTL", "INV_STOR_MSTR", "INV_STOR_DTL");
            Sql("insert into INV_PO_MSTR(PO_NO,STK_NO,VNDR_CDE,PRC_TYPE) values('PO1','S1','V1','1')");
            Sql("insert into INV_PO_DTL(PO_NO,LINE,PRC_CDE,PO_QTY,RTL_PRC,IN_PRC,UNIT,FILE_NO,UNIT_TYPE) values('PO1',1,'D1',10,15,9,'盒','F1','1')");
            Sql("insert into INV_PO_DTL(PO_NO,LINE,PRC_CDE,PO_QTY,RTL_PRC,IN_PRC,UNIT,FILE_NO,UNIT_TYPE) values('PO1',2,'D2',3,5,4,'瓶','F2','1')");
            string sMess;
            // Mode "0" builds a stock-in from purchase order PO1; on success it returns 0 and puts
            // the new stock-in number in sMess.
            Assert.Equal(0, inv_share.AutoStor("0", "PO1", out sMess));
            Assert.Matches("^ST" + Today + "[0-9]{4}$", sMess);
            // The master copies stock, vendor and price type from the order, with state T and
            // today's date.
            Assert.Equal("S1|V1|T|U1|1|" + Today, Value("select STOR_STK_NO||'|'||VNDR_CDE||'|'||STATE||'|'||STAF_CDE||'|'||PRC_TYPE||'|'||to_char(STOR_DT,'yyyymmdd') from INV_STOR_MSTR where STOR_NO='" + sMess + "'"));
            // Detail lines keep the order's line numbers and prices and get fixed package and exam
            // results. DISC_RATE is the in price over the drug's trade price: D1 gives 9 / 12 =
            // 0.75, and D2, whose trade price is 0, gets 0.
            Assert.Equal("1|D1|10|15|9|完好|合格|F1|0.75|12;2|D2|3|5|4|完好|合格|F2|0|0", Value("select group_concat(LINE||'|'||PRC_CDE||'|'||STOR_QTY||'|'||RTL_PRC||'|'||IN_PRC||'|'||PKG_DESC||'|'||EXAM_RSLT||'|'||FILE_NO||'|'||DISC_RATE||'|'||TRAD_PRC order by LINE separator ';') from INV_STOR_DTL where STOR_NO='" + sMess + "'"));

            // An order number with no rows returns -1 and a not-found message instead of an empty
            // document.
            Assert.Equal(-1, inv_share.AutoStor("0", "PO9", out sMess));
            Assert.Equal("未找到单号信息！", sMess);
        }

        [Fact]
        public void AutoApvm_WritesAPurchaseOrderFromAClaimOrAStockIn()
        {
            Drugs();
            Clear("INV_PO_MSTR", "INV_PO_DTL", "INV_CLAM_MSTR", "INV_CLAM_DTL", "INV_STOR_MSTR", "INV_STOR_DTL");
            Sql("insert into INV_CLAM_MSTR(CLAM_NO,CLAM_DT,OUT_STK_NO,PRC_TYPE) values('CL1',to_date('20260301 083000','yyyymmdd hh24miss'),'S2','1')");
            Sql("insert into INV_CLAM_DTL(CLAM_NO,LINE,PRC_CDE,CLAM_ATUL_QTY,RTL_PRC,IN_PRC,UNIT,UNIT_TYPE) values('CL1',1,'D1',6,15,9,'盒','1')");
            Sql("insert into INV_CLAM_DTL(CLAM_NO,LINE,PRC_CDE,CLAM_ATUL_QTY,RTL_PRC,IN_PRC,UNIT,UNIT_TYPE) values('CL1',2,'D2',0,5,4,'瓶','1')");
            string sMess;
            Assert.Equal(0, inv_share.AutoApvm("0", "CL1", out sMess));
            Assert.Matches("^PO" + Today + "[0-9]{4}$", sMess);
            // From a claim, STK_NO takes the claim's OUT_STK_NO and PO_DT keeps the claim's full
            // date and time.
            Assert.Equal("S2|T|U1|1|20260301 083000", Value("select STK_NO||'|'||STATE||'|'||USR_ID||'|'||PRC_TYPE||'|'||to_char(PO_DT,'yyyymmdd hh24miss') from INV_PO_MSTR where PO_NO='" + sMess + "'"));
            Assert.Equal("1|D1|6|15|9|F1", Value("select group_concat(LINE||'|'||PRC_CDE||'|'||PO_QTY||'|'||RTL_PRC||'|'||IN_PRC||'|'||FILE_NO separator ';') from INV_PO_DTL where PO_NO='" + sMess + "'"));

            Sql("insert into INV_STOR_MSTR(STOR_NO,STOR_STK_NO,VNDR_CDE,PRC_TYPE) values('ST1','S1','V1','1')");
            Sql("insert into INV_STOR_DTL(STOR_NO,LINE,PRC_CDE,STOR_QTY,RTL_PRC,IN_PRC,UNIT,UNIT_TYPE) values('ST1',1,'D2',3,5,4,'瓶','1')");
            // Mode "1" builds the order from a stock-in. INV_PO_MSTR was emptied at the start and
            // the claim-based order took the day's first sequence, so this one must be 0002.
            Assert.Equal(0, inv_share.AutoApvm("1", "ST1", out sMess));
            Assert.Equal("PO" + Today + "0002", sMess);
            // From a stock-in, the order takes the stock and vendor, but its date is today rather
            // than a copied one.
            Assert.Equal("S1|V1|" + Today, Value("select STK_NO||'|'||VNDR_CDE||'|'||to_char(PO_DT,'yyyymmdd') from INV_PO_MSTR where PO_NO='" + sMess + "'"));
            Assert.Equal("1|D2|3|F2", Value("select group_concat(LINE||'|'||PRC_CDE||'|'||PO_QTY||'|'||FILE_NO) from INV_PO_DTL where PO_NO='" + sMess + "'"));

            // Both source kinds report a missing number the same way.
            Assert.Equal(-1, inv_share.AutoApvm("0", "CL9", out sMess));
            Assert.Equal("未找到单号信息！", sMess);
            Assert.Equal(-1, inv_share.AutoApvm("1", "ST9", out sMess));
            Assert.Equal("未找到单号信息！", sMess);
        }

        [Fact]
        public void GetTxnNo_IsTypeDayAndFourDigitSequence()
        {
            // The number is type + yyyyMMdd + a four-digit sequence.
            string sNo = inv_share.GetTxnNo("ST", "INV_STOR_MSTR", "STOR_NO");
            Assert.Matches("^ST" + Today + "[0-9]{4}$", sNo);
            // Substring(10) skips the 2-letter type and the 8-digit date. A second call, with no
            // row inserted in between, must give the next sequence, e.g. 0007 then 0008.
            Assert.Equal("ST" + Today + (int.Parse(sNo.Substring(10)) + 1).ToString("0000"), inv_share.GetTxnNo("ST", "INV_STOR_MSTR", "STOR_NO"));
        }

        //另一台工作站：另一个应用程序域，有它自己的Global.conn
        public class Workstation : MarshalByRefObject
        {
            /// <summary>
            /// Runs inside the workstation's own domain, so each GetMaxId uses that domain's
            /// Share.Global state.
            /// </summary>
            public long[] TakeIds(int iCount)
            {
                return Enumerable.Range(0, iCount).Select(i => Share.Global.GetMaxId("INV_TXN_DTL", "TXN_ID")).ToArray();
            }

            /// <summary>
            /// Returns the state, or the exception's type name, as a string, so a connection
            /// failure comes back through the proxy as a value instead of an exception.
            /// </summary>
            public string Connect()
            {
                try { return Share.Global.conn.State.ToString(); }
                catch (Exception ex) { return ex.GetType().Name; }
            }

            /// <summary>
            /// The new domain reuses this domain's setup, so it loads the same assemblies and
            /// configuration but has its own statics. The returned object is a proxy, and calls on
            /// it run in that domain.
            /// </summary>
            public static Workstation Start()
            {
                AppDomain domain = AppDomain.CreateDomain("ws" + Guid.NewGuid(), null, AppDomain.CurrentDomain.SetupInformation);
                return (Workstation)domain.CreateInstanceAndUnwrap(typeof(Workstation).Assembly.FullName, typeof(Workstation).FullName);
            }
        }

        [Fact]
        public void GetMaxId_TwoWorkstationsAtOnce_NeverGetTheSameId()
        {
            Share.Global.GetMaxId("INV_TXN_DTL", "TXN_ID");
            Workstation ws1 = Workstation.Start(), ws2 = Workstation.Start();
            long[] a2 = null;
            // ws2 takes ids on a second thread while ws1 takes them on this one, so the two
            // domains' allocations overlap in time.
            Thread t = new Thread(() => a2 = ws2.TakeIds(200));
            t.Start();
            long[] a1 = ws1.TakeIds(200);
            t.Join();
            // 400 distinct values from 2 × 200 calls means no duplicate, either within one
            // workstation or across the two.
            Assert.Equal(400, a1.Concat(a2).Distinct().Count());
        }

        [Fact]
        public void Conn_DatabaseUnreachableAtFirst_ConnectsOnceItIsBack()
        {
            // The configured path uses backslashes and is converted for the running platform. The
            // original text is kept so the finally block can restore it.
            string sIni = Omd_Class.iniFilePath.Replace('\\', Path.DirectorySeparatorChar), sOld = File.ReadAllText(sIni);
            Workstation ws = Workstation.Start();
            try
            {
                // Port 1 makes the new domain's first connection attempt fail.
                File.WriteAllText(sIni, sOld.Replace("DataSource=127.0.0.1:3306", "DataSource=127.0.0.1:1"));
                Assert.NotEqual("Open", ws.Connect());
            }
            finally { File.WriteAllText(sIni, sOld); }
            // Same domain, after the file is restored: a later access to conn must now give an
            // open connection, so one failed first attempt is not fatal.
            Assert.Equal("Open", ws.Connect());
        }

        [Fact]
        public void NameGetters_ReturnTheInsertedRowsValue()
        {
            Drugs();
            Clear("INV_MED_CLASS", "SYS_DICT", "INV_STOCK");
            Sql("insert into INV_MED_CLASS(MED_CLAS_CDE,MED_CLAS_NM) values('A01','青霉素类')");
            Sql("insert into SYS_DICT(DICT_ID,DICT_CDE) values(1,'TIC_STAT')");
            // Entries hang under the TIC_STAT row through PARENT_ID, and GetSysDictNm looks up a
            // value code within that parent.
            Sql("insert into SYS_DICT(DICT_ID,PARENT_ID,DICT_CDE,DICT_VALUE) values(2,1,'T','暂存')");
            Sql("insert into INV_STOCK(STK_NO,PRC_TYPE) values('S1','2')");
            Assert.Equal("青霉素类", inv_share.GetMedClassNm("D1"));
            // A drug with no class, an unknown dictionary value or an unknown stock gives an empty
            // string rather than null.
            Assert.Equal("", inv_share.GetMedClassNm("D2"));
            Assert.Equal("青霉素类", inv_share.GetMedClasNmByCde("A01"));
            Assert.Equal("暂存", inv_share.GetSysDictNm("TIC_STAT", "T"));
            Assert.Equal("", inv_share.GetSysDictNm("TIC_STAT", "X"));
            Assert.Equal("2", inv_share.sGet_Prc_Type("S1"));
            Assert.Equal("", inv_share.sGet_Prc_Type("S9"));
        }

        //宿主的表类：用受保护的取值函数读当前行
        private class FreqTable : BaseDataTable
        {
            /// <summary>
            /// The select fixes column and row order, so row positions below refer to A to E by
            /// code.
            /// </summary>
            public FreqTable() : base("select FREQ_CDE,FREQ_NM,FREQ_TIMES from MST_FREQUENCY order by FREQ_CDE") { }
            public string Nm { get { return GetItemValueS("FREQ_NM"); } }
            public int Times { get { return GetItemValueI("FREQ_TIMES"); } }
            public double TimesD { get { return GetItemValueD("FREQ_TIMES"); } }
            /// <summary>
            /// Reads FREQ_NM as a date; only row E holds date text in that column.
            /// </summary>
            public DateTime Dt { get { return GetItemValueDT("FREQ_NM"); } }
        }

        [Fact]
        public void BaseDataTable_RetrievesEditsAddsDeletesAndSaves()
        {
            Clear("MST_FREQUENCY");
            foreach (string s in new[] { "A,a,1", "B,b,2", "C,c,3", "D,d,4", "E,2026-03-01,5" })
                Sql("insert into MST_FREQUENCY(FREQ_CDE,FREQ_NM,FREQ_TIMES) values('" + s.Replace(",", "','") + "')");
            FreqTable t = new FreqTable();
            Assert.True(t.Retrieve());
            Assert.Equal(5, t.BindDataTable.Rows.Count);
            DataRow[] ayDr;
            Assert.True(t.Find("FREQ_TIMES>3", out ayDr));
            Assert.Equal("D,E", string.Join(",", ayDr.Select(r => r["FREQ_CDE"])));

            // SetRow counts from 1: row 5 is E, and row 2 below is B.
            t.SetRow(5);
            Assert.Equal(new DateTime(2026, 3, 1), t.Dt);
            t.SetRow(2);
            Assert.Equal("b", t.Nm);
            Assert.Equal(2, t.Times);
            Assert.Equal(2.0, t.TimesD);
            t.SetItemValue("FREQ_NM", "每日两次");

            t.AddNew();
            t.SetItemValue("FREQ_CDE", "F");
            t.SetItemValue("FREQ_TIMES", 6);
            t.Add("G", "g", 7);
            DataRow dr = t.NewRow();
            dr["FREQ_CDE"] = "H";
            t.Add(dr);
            dr = t.NewRow();
            dr["FREQ_CDE"] = "I";
            t.InsertAt(dr, 0);
            t.Insert(1);
            t.SetItemValue("FREQ_CDE", "J");

            t.SetRow(5);
            t.Delete();                      //I,J,A,B之后的C
            // Deleting C only marks it, and it stays in the row list, so index 2 from zero is
            // still A.
            t.Delete(2);                     //A
            t.Delete(t.BindDataTable.Select("FREQ_CDE='D'")[0]);
            // One Save writes the inserts, B's new name and the three deletions together.
            Assert.True(t.Save());

            // Rows whose name was never set still appear with an empty name, and only F's saved
            // count is shown.
            Assert.Equal("B:每日两次,E:2026-03-01,F::6,G:g,H:,I:,J:", Value("select group_concat(FREQ_CDE||':'||FREQ_NM||case when FREQ_CDE='F' then ':'||FREQ_TIMES end order by FREQ_CDE) from MST_FREQUENCY"));
        }

        [Fact]
        public void DataTableUpdate_ReturnsTheRowsWritten_AndHonoursTheCaseOption()
        {
            Clear("INV_TXN_RSN", "MST_FREQUENCY");
            string sSql = "select TXN_TYPE_CDE,RESN_CDE,RESN_NM from INV_TXN_RSN";
            DataTable dt = Rows(sSql);
            // With case-sensitive keys the table accepts both a1 and A1 under the primary key.
            dt.CaseSensitive = true;
            dt.PrimaryKey = new[] { dt.Columns["RESN_CDE"] };
            dt.Rows.Add("RT", "a1", "过敏");
            dt.Rows.Add("RT", "A1", "不良反应");
            // The false option fails on the two keys that differ only in case, and the count check
            // shows nothing was written.
            Assert.ThrowsAny<Exception>(() => Ipn_Funs.DataTableUpdate(sSql, dt, false));
            Assert.Equal("0", Value("select count(*) from INV_TXN_RSN"));
            // With the true option both rows are written, and the return value is the number of
            // rows written.
            Assert.Equal(2, Ipn_Funs.DataTableUpdate(sSql, dt, true));
            // ascii() orders A1 (65) before a1 (97).
            Assert.Equal("A1,a1", Value("select group_concat(RESN_CDE order by ascii(RESN_CDE)) from INV_TXN_RSN"));

            sSql = "select FREQ_CDE,FREQ_NM from MST_FREQUENCY";
            dt = Rows(sSql);
            dt.Rows.Add("QD", "每日一次");
            dt.Rows.Add("BID", "每日两次");
            Assert.Equal(2, Ipn_Funs.DataTableUpdate(sSql, dt, Share.Global.conn));
            // AcceptChanges between calls leaves only the next change pending, so the later
            // overloads return 1 for one update and then 1 for one delete.
            dt.AcceptChanges();
            dt.Rows[0]["FREQ_NM"] = "一日一次";
            Assert.Equal(1, Ipn_Funs.DataTableUpdate(sSql, dt, 30));
            dt.AcceptChanges();
            dt.Rows[1].Delete();
            Assert.Equal(1, Ipn_Funs.DataTableUpdate(sSql, dt));
            Assert.Equal("QD:一日一次", Value("select group_concat(FREQ_CDE||':'||FREQ_NM) from MST_FREQUENCY"));
        }
    }
}
