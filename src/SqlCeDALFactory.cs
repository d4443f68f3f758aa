using System.Data.Common;
using System.Data.SqlClient;

namespace Cyriza.WinApp.GrowthCurve
{
    /// <summary>
    /// The SqlCeDALFactory class.
    /// <para>DAL factory for SQL Server Compact.</para>
    /// </summary>
    public class SqlCeDALFactory : AbstractDALFactory
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the SqlCeDALFactory class.
        /// </summary>
        public SqlCeDALFactory()
        {
        }

        #endregion
    }
}
