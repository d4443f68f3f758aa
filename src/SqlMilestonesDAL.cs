/*
 * The SQL Server implementation of the milestones DAL, stored in GrossMotorMilestones as rows
 * keyed by child id. Each row holds six milestones, each with an assessed byte, an observed byte
 * and an optional observed date. Reads build a query and pass it to SelectTable in the base class.
 * Writes open the base class's Connection, let a SqlDataAdapter with a SqlCommandBuilder generate
 * an INSERT or UPDATE from the table schema, and close the connection in finally. UpdateMilestones
 * falls back to AddMilestones when the child has no row. Errors go to the console and return 0.
 */
using System;
using System.Linq;
using System.Data.SqlClient;
using System.Data;
using Microsoft.Win32;

namespace Cyriza.WinApp.GrowthCurve
{
    public class SqlMilestonesDAL : SqlBaseDAL, IMilestonesDAL
    {
        /// <summary>
        /// The constructors only pass connection settings to SqlBaseDAL, which supplies the
        /// Connection and ConnectionString used below.
        /// </summary>
        public SqlMilestonesDAL()
            : base()
        {
        }

        public SqlMilestonesDAL(string connectionString)
            : base(connectionString)
        {
        }

        public SqlMilestonesDAL(string serverName, string databaseName,
            string userName, string userPassword)
            : base(serverName, databaseName, userName, userPassword)
        {
        }

        #region IMilestonesDAL Members
        public DataSet GetMilestonesByChildId(Guid id)
        {
            // Selects every milestone row for one child and returns it in a table named
            // GrossMotorMilestones.
            string sqlCondition = "Select * From GrossMotorMilestones Where chi_uId='" + id.ToString() + "'";
            return SelectTable(sqlCondition, "GrossMotorMilestones");
        }

        public int AddMilestones(byte sittingwsAssessed, byte sittingwsObserved, DateTime? sittingwsObservedDate,
            byte crawlinghkAssessed, byte crawlinghkObserved, DateTime? crawlinghkObservedDate,
            byte standingwaAssessed, byte standingwaObserved, DateTime? standingwaObservedDate,
            byte walkingwaAssessed, byte walkingwaObserved, DateTime? walkingwaObservedDate,
            byte standingAssessed, byte standingObserved, DateTime? standingObservedDate,
            byte walkingAssessed, byte walkingObserved, DateTime? walkingObservedDate,
            Guid childId)
        {
            int isExcueted = 0;
            // This is the base class's connection object. Its ConnectionString is set again on
            // every call before Open.
            SqlConnection sqlConnection = (SqlConnection)this.Connection;
            try
            {
                sqlConnection.ConnectionString = this.ConnectionString;
                sqlConnection.Open();

                DataTable dt = new DataTable("GrossMotorMilestones");
                SqlCommand sqlCommand = sqlConnection.CreateCommand();
                // This select only supplies the schema and lets the command builder derive an
                // INSERT. No rows are filled, so dt holds just the new row.
                sqlCommand.CommandText = "Select * From GrossMotorMilestones";
                SqlDataAdapter sqlAdapter = new SqlDataAdapter(sqlCommand);
                sqlAdapter.FillSchema(dt, SchemaType.Mapped);
                SqlCommandBuilder cb = new SqlCommandBuilder();
                // Assigning the adapter registers the builder, so Update generates the INSERT when
                // it needs it.
                cb.DataAdapter = sqlAdapter;

                // Each new row gets its own id, as the local DAL gives it.
                Guid uId = Guid.NewGuid();
                DataRow dr = dt.NewRow();
                dr["mm_uId"] = uId;
                dr["chi_uId"] = childId;
                dr["mm_iSitwsAssessed"] = sittingwsAssessed;
                dr["mm_iSitwsObserved"] = sittingwsObserved;
                // A null date is stored as DBNull; a date that is present is stored as its
                // DateTime.
                dr["mm_dSitwsObserved"] = (sittingwsObservedDate != null) ? sittingwsObservedDate : Convert.DBNull;
                dr["mm_iCrawlhkAssessed"] = crawlinghkAssessed;
                dr["mm_iCrawlhkObserved"] = crawlinghkObserved;
                dr["mm_dCrawlhkObserved"] = (crawlinghkObservedDate != null) ? crawlinghkObservedDate : Convert.DBNull;
                dr["mm_iStandwaAssessed"] = standingwaAssessed;
                dr["mm_iStandwaObserved"] = standingwaObserved;
                dr["mm_dStandwaObserved"] = (standingwaObservedDate != null) ? standingwaObservedDate : Convert.DBNull;
                dr["mm_iWalkwaAssessed"] = walkingwaAssessed;
                dr["mm_iWalkwaObserved"] = walkingwaObserved;
                dr["mm_dWalkwaObserved"] = (walkingwaObservedDate != null) ? walkingwaObservedDate : Convert.DBNull;
                dr["mm_iStandAssessed"] = standingAssessed;
                dr["mm_iStandObserved"] = standingObserved;
                dr["mm_dStandObserved"] = (standingObservedDate != null) ? standingObservedDate : Convert.DBNull;
                dr["mm_iWalkAssessed"] = walkingAssessed;
                dr["mm_iWalkObserved"] = walkingObserved;
                dr["mm_dWalkObserved"] = (walkingObservedDate != null) ? walkingObservedDate : Convert.DBNull;
                // The row is in the Added state, so Update sends one INSERT and returns 1 on
                // success.
                dt.Rows.Add(dr);
                isExcueted = sqlAdapter.Update(dt);
            }
            catch (Exception ex)
            {
                // On any exception the method returns 0, because isExcueted is assigned only by a
                // completed Update.
                Console.Write("Add GrossMotorMilestones to database occurred error: {0}", ex.Message);
            }
            finally
            {
                sqlConnection.Close();
            }
            return isExcueted;
        }

        public int UpdateMilestones(byte sittingwsAssessed, byte sittingwsObserved, DateTime? sittingwsObservedDate,
            byte crawlinghkAssessed, byte crawlinghkObserved, DateTime? crawlinghkObservedDate,
            byte standingwaAssessed, byte standingwaObserved, DateTime? standingwaObservedDate,
            byte walkingwaAssessed, byte walkingwaObserved, DateTime? walkingwaObservedDate,
            byte standingAssessed, byte standingObserved, DateTime? standingObservedDate,
            byte walkingAssessed, byte walkingObserved, DateTime? walkingObservedDate,
            Guid childId)
        {
            int isExcueted = 0;
            SqlConnection sqlConnection = (SqlConnection)this.Connection;
            try
            {
                sqlConnection.ConnectionString = this.ConnectionString;
                sqlConnection.Open();

                DataTable dt = new DataTable("GrossMotorMilestones");
                SqlCommand sqlCommand = sqlConnection.CreateCommand();
                // A parameterised lookup of the child's existing row. Its parameter is mapped to
                // the chi_uId source column.
                sqlCommand.CommandText = "Select * From GrossMotorMilestones Where chi_uId = @original_chi_uId";
                sqlCommand.Parameters.Add(new SqlParameter("@original_chi_uId", SqlDbType.UniqueIdentifier, 0, ParameterDirection.Input,
                    false, (byte)0, (byte)0, "chi_uId", DataRowVersion.Current, null));
                sqlCommand.Parameters[0].Value = childId;
                SqlDataAdapter sqlAdapter = new SqlDataAdapter(sqlCommand);
                sqlAdapter.FillSchema(dt, SchemaType.Mapped);
                // Filled rows start as Unchanged, and the assignments below mark the first one
                // Modified.
                sqlAdapter.Fill(dt);

                if (dt.Rows.Count == 0)
                {
                    // The connection is closed before AddMilestones because that method opens the
                    // same connection object again, and opening a SqlConnection that is already
                    // open throws. The finally block closes it again, which is harmless.
                    sqlConnection.Close();
                    isExcueted = this.AddMilestones(sittingwsAssessed, sittingwsObserved, sittingwsObservedDate,
                        crawlinghkAssessed, crawlinghkObserved, crawlinghkObservedDate,
                        standingwaAssessed, standingwaObserved, standingwaObservedDate,
                        walkingwaAssessed, walkingwaObserved, walkingwaObservedDate,
                        standingAssessed, standingObserved, standingObservedDate,
                        walkingAssessed, walkingObserved, walkingObservedDate,
                        childId);
                    // The finally block still runs after this return.
                    return isExcueted;
                }

                // To build an UPDATE, SqlCommandBuilder needs the primary key that FillSchema
                // loaded; without a key column, Update throws on the modified row.
                SqlCommandBuilder cb = new SqlCommandBuilder();
                cb.DataAdapter = sqlAdapter;

                // If several rows share the child id, only the first one returned is changed.
                DataRow dr = dt.Rows[0];
                // Writes back the same child id the select matched on.
                dr["chi_uId"] = childId;
                dr["mm_iSitwsAssessed"] = sittingwsAssessed;
                dr["mm_iSitwsObserved"] = sittingwsObserved;
                dr["mm_dSitwsObserved"] = (sittingwsObservedDate != null) ? sittingwsObservedDate : Convert.DBNull;
                dr["mm_iCrawlhkAssessed"] = crawlinghkAssessed;
                dr["mm_iCrawlhkObserved"] = crawlinghkObserved;
                dr["mm_dCrawlhkObserved"] = (crawlinghkObservedDate != null) ? crawlinghkObservedDate : Convert.DBNull;
                dr["mm_iStandwaAssessed"] = standingwaAssessed;
                dr["mm_iStandwaObserved"] = standingwaObserved;
                dr["mm_dStandwaObserved"] = (standingwaObservedDate != null) ? standingwaObservedDate : Convert.DBNull;
                dr["mm_iWalkwaAssessed"] = walkingwaAssessed;
                dr["mm_iWalkwaObserved"] = walkingwaObserved;
                dr["mm_dWalkwaObserved"] = (walkingwaObservedDate != null) ? walkingwaObservedDate : Convert.DBNull;
                dr["mm_iStandAssessed"] = standingAssessed;
                dr["mm_iStandObserved"] = standingObserved;
                dr["mm_dStandObserved"] = (standingObservedDate != null) ? standingObservedDate : Convert.DBNull;
                dr["mm_iWalkAssessed"] = walkingAssessed;
                dr["mm_iWalkObserved"] = walkingObserved;
                dr["mm_dWalkObserved"] = (walkingObservedDate != null) ? walkingObservedDate : Convert.DBNull;

                // Sends one UPDATE for the modified row and returns the number of rows affected.
                isExcueted = sqlAdapter.Update(dt);
            }
            catch (Exception ex)
            {
                Console.Write("Update GrossMotorMilestones from database occurred error: {0}", ex.Message);
            }
            finally
            {
                sqlConnection.Close();
            }
            return isExcueted;
        }
        #endregion
    }
}
