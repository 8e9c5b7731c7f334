/*
 * Takes a pricing code and an optional user from the command line, sets the global user (admin by
 * default), prints the ini printer setting and the drug name, then runs frmDrugInfo for that code.
 */
using System;
using System.Windows.Forms;
using Lib = Omd_Class;

//宿主程序示例：读Omd.ini，设置当前用户，显示药品名称和说明书
static class Program
{
    [STAThread]
    static int Main(string[] args)
    {
        // Without a pricing code, prints usage and exits with 1.
        if (args.Length < 1)
        {
            Console.WriteLine("用法: Omd_Example.exe 计价代码 [用户]");
            return 1;
        }
        Share.Global.g_UserId = args.Length > 1 ? args[1] : "admin";
        Console.WriteLine("打印机: " + Share.Global.ReadIniData("Printer", "Omd_Obgsm", "", Lib.Omd_Class.iniFilePath));
        Console.WriteLine("药品: " + Lib.Omd_Class.GetPrc_Nm(args[0]));
        Lib.frmDrugInfo frm = new Lib.frmDrugInfo();
        frm._prc_cde = args[0];
        Application.Run(frm);
        return 0;
    }
}
