using System.Configuration;
using System.Data.SqlClient;

namespace ZaldaVia
{
    /// <summary>
    /// Makes the connection to the shop database from the "SqlCon" connection string of the
    /// program's config file.
    /// </summary>
    class DataLAccess
    {
        public SqlConnection SqlCon { get; private set; }

        public void CreateConnection()
        {
            SqlCon = new SqlConnection(ConfigurationManager.ConnectionStrings["SqlCon"].ConnectionString);
        }
    }
}
