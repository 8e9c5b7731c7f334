// Stand-in for Sybase DataWindow.NET's Sybase.DataWindow.Transaction: here it only holds the
// (stand-in ODP.NET) connection that a DataWindowChild retrieves over.
using Oracle.DataAccess.Client;

namespace Sybase.DataWindow
{
    public class Transaction
    {
        public OracleConnection Connection { get; set; }
    }
}
