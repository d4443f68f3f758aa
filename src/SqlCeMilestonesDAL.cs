/*
 * Stores one gross-motor milestones record per child in SQL Server Compact. GetMilestonesByChildId
 * reads through the base SelectTable. AddMilestones and UpdateMilestones instead use the
 * Connection object inherited from the base class, load the table schema with a data adapter, set
 * the row's columns and let a SqlCeCommandBuilder generate the INSERT or UPDATE when Update runs.
 * UpdateMilestones falls back to AddMilestones when the child has no row yet, so it also works as
 * an insert-or-update. Both write methods open and close that one shared Connection, so calls on
 * one instance must not overlap.
 */
using System;
using System.Data.SqlServerCe;
using System.Data;

namespace Cyriza.WinApp.GrowthCurve
{
    /// <summary>
    /// 针对Microsoft SQL Server Ce的IMilestonesDAL接口实现类。
    /// </summary>
    public class SqlCeMilestonesDAL : SqlCeBaseDAL, IMilestonesDAL
    {
        #region Constructors
        /// <summary>
        /// 无参数的构造函数。
        /// </summary>
        public SqlCeMilestonesDAL()
        {

        }

        /// <summary>
        /// 包含一个连接数据库参数的构造函数。
        /// </summary>
        /// <param name="connectionString">连接数据库的参数。</param>
        public SqlCeMilestonesDAL(string connectionString)
            : base(connectionString)
        {
        }
        #endregion

        #region IMilestonesDAL Members
        /// <summary>
        /// 获取指定儿童的运动里程碑。
        /// </summary>
        /// <param name="id">儿童Id</param>
        /// <returns>全部运动里程碑</returns>
        public DataSet GetMilestonesByChildId(Guid id)
        {
            // The child id is written into the SQL as a quoted GUID in its default hyphenated
            // form.
            string selectSql = "Select * From GrossMotorMilestones Where chi_uId='" + id.ToString() + "'";

            // No paging: every matching row is loaded into a table named GrossMotorMilestones.
            return SelectTable(selectSql, "GrossMotorMilestones");
        }

        /// <summary>
        ///  添加指定的运动里程碑。
        /// </summary>
        /// <param name="sittingwsAssessed">无支撑坐评估</param>
        /// <param name="sittingwsObserved">无支撑坐观察</param>
        /// <param name="sittingwsObservedDate">无支撑坐观察日期</param>
        /// <param name="crawlinghkAssessed">手足爬行评估</param>
        /// <param name="crawlinghkObserved">手足爬行观察</param>
        /// <param name="crawlinghkObservedDate">手足爬行观察日期</param>
        /// <param name="standingwaAssessed">扶物站立评估</param>
        /// <param name="standingwaObserved">扶物站立观察</param>
        /// <param name="standingwaObservedDate">扶物站立观察日期</param>
        /// <param name="walkingwaAssessed">扶物走评估</param>
        /// <param name="walkingwaObserved">扶物走观察</param>
        /// <param name="walkingwaObservedDate">扶物走观察日期</param>
        /// <param name="standingAssessed">独自站评估</param>
        /// <param name="standingObserved">独自站观察</param>
        /// <param name="standingObservedDate">独自站观察日期</param>
        /// <param name="walkingAssessed">独自走评估</param>
        /// <param name="walkingObserved">独自走观察</param>
        /// <param name="walkingObservedDate">独自走观察日期</param>
        /// <param name="childId">儿童Id</param>
        /// <returns>影响记录数</returns>
        public int AddMilestones(byte sittingwsAssessed, byte sittingwsObserved, DateTime? sittingwsObservedDate,
            byte crawlinghkAssessed, byte crawlinghkObserved, DateTime? crawlinghkObservedDate, byte standingwaAssessed,
            byte standingwaObserved, DateTime? standingwaObservedDate, byte walkingwaAssessed, byte walkingwaObserved,
            DateTime? walkingwaObservedDate, byte standingAssessed, byte standingObserved, DateTime? standingObservedDate,
            byte walkingAssessed, byte walkingObserved, DateTime? walkingObservedDate, Guid childId)
        {
            int affectedCount = 0;

            // Connection comes from the base class and is cast to SqlCeConnection, so its concrete
            // type must be SqlCeConnection; it is opened here with the current ConnectionString
            // and closed in finally.
            SqlCeConnection conn = (SqlCeConnection)this.Connection;
            try
            {
                conn.ConnectionString = this.ConnectionString;
                conn.Open();

                DataTable table = new DataTable("GrossMotorMilestones");

                // A fresh Guid becomes the mm_uId key of the new record.
                Guid id = Guid.NewGuid();

                SqlCeCommand cmd = conn.CreateCommand();
                // This unfiltered SELECT is used only by FillSchema to learn the columns and key;
                // no rows are read, and the command builder derives the INSERT from it.
                cmd.CommandText = "Select * From GrossMotorMilestones";
                SqlCeDataAdapter da = new SqlCeDataAdapter(cmd);
                da.FillSchema(table, SchemaType.Mapped);

                // Attaching the builder to the adapter is what gives da.Update an insert command;
                // without it, Update would throw for the added row.
                SqlCeCommandBuilder cb = new SqlCeCommandBuilder();
                cb.DataAdapter = da;

                DataRow row = table.NewRow();
                row["mm_uId"] = id;
                row["chi_uId"] = childId;
                row["mm_iSitwsAssessed"] = sittingwsAssessed;
                row["mm_iSitwsObserved"] = sittingwsObserved;
                // A missing date is written as DBNull, the value ADO.NET uses for database NULL;
                // the (object) cast gives both branches of the conditional one type.
                row["mm_dSitwsObserved"] = sittingwsObservedDate == null ? (object)DBNull.Value : sittingwsObservedDate.Value;
                row["mm_iCrawlhkAssessed"] = crawlinghkAssessed;
                row["mm_iCrawlhkObserved"] = crawlinghkObserved;
                row["mm_dCrawlhkObserved"] = crawlinghkObservedDate == null ? (object)DBNull.Value : crawlinghkObservedDate.Value;
                row["mm_iStandwaAssessed"] = standingwaAssessed;
                row["mm_iStandwaObserved"] = standingwaObserved;
                row["mm_dStandwaObserved"] = standingwaObservedDate == null ? (object)DBNull.Value : standingwaObservedDate.Value;
                row["mm_iWalkwaAssessed"] = walkingwaAssessed;
                row["mm_iWalkwaObserved"] = walkingwaObserved;
                row["mm_dWalkwaObserved"] = walkingwaObservedDate == null ? (object)DBNull.Value : walkingwaObservedDate.Value;
                row["mm_iStandAssessed"] = standingAssessed;
                row["mm_iStandObserved"] = standingObserved;
                row["mm_dStandObserved"] = standingObservedDate == null ? (object)DBNull.Value : standingObservedDate.Value;
                row["mm_iWalkAssessed"] = walkingAssessed;
                row["mm_iWalkObserved"] = walkingObserved;
                row["mm_dWalkObserved"] = walkingObservedDate == null ? (object)DBNull.Value : walkingObservedDate.Value;
                // Adding the row marks it Added, so Update sends an INSERT for it.
                table.Rows.Add(row);

                // Update returns the number of rows written, 1 for this single insert; after an
                // exception the method returns 0.
                affectedCount = da.Update(table);
            }
            catch (Exception ex)
            {
                Console.Write("Add GrossMotorMilestones to database occurred error: {0}", ex.Message);
            }
            finally
            {
                conn.Close();
            }
            return affectedCount;
        }

        /// <summary>
        /// 更新指定的运动里程碑。
        /// </summary>
        /// <param name="sittingwsAssessed">无支撑坐评估</param>
        /// <param name="sittingwsObserved">无支撑坐观察</param>
        /// <param name="sittingwsObservedDate">无支撑坐观察日期</param>
        /// <param name="crawlinghkAssessed">手足爬行评估</param>
        /// <param name="crawlinghkObserved">手足爬行观察</param>
        /// <param name="crawlinghkObservedDate">手足爬行观察日期</param>
        /// <param name="standingwaAssessed">扶物站立评估</param>
        /// <param name="standingwaObserved">扶物站立观察</param>
        /// <param name="standingwaObservedDate">扶物站立观察日期</param>
        /// <param name="walkingwaAssessed">扶物走评估</param>
        /// <param name="walkingwaObserved">扶物走观察</param>
        /// <param name="walkingwaObservedDate">扶物走观察日期</param>
        /// <param name="standingAssessed">独自站评估</param>
        /// <param name="standingObserved">独自站观察</param>
        /// <param name="standingObservedDate">独自站观察日期</param>
        /// <param name="walkingAssessed">独自走评估</param>
        /// <param name="walkingObserved">独自走观察</param>
        /// <param name="walkingObservedDate">独自走观察日期</param>
        /// <param name="childId">儿童Id</param>
        /// <returns>影响记录数</returns>
        public int UpdateMilestones(byte sittingwsAssessed, byte sittingwsObserved, DateTime? sittingwsObservedDate,
            byte crawlinghkAssessed, byte crawlinghkObserved, DateTime? crawlinghkObservedDate, byte standingwaAssessed,
            byte standingwaObserved, DateTime? standingwaObservedDate, byte walkingwaAssessed, byte walkingwaObserved,
            DateTime? walkingwaObservedDate, byte standingAssessed, byte standingObserved, DateTime? standingObservedDate,
            byte walkingAssessed, byte walkingObserved, DateTime? walkingObservedDate, Guid childId)
        {
            int affectedCount = 0;

            SqlCeConnection conn = (SqlCeConnection)this.Connection;
            try
            {
                conn.ConnectionString = this.ConnectionString;
                conn.Open();

                DataTable table = new DataTable("GrossMotorMilestones");

                SqlCeCommand cmd = conn.CreateCommand();
                // The child id goes in as a typed uniqueidentifier parameter; only the first
                // matching row is changed below.
                cmd.CommandText = "Select * From GrossMotorMilestones Where chi_uId = @original_chi_uId";
                cmd.Parameters.Add(new SqlCeParameter("@original_chi_uId", SqlDbType.UniqueIdentifier, 0, ParameterDirection.Input, false, ((byte)(0)), ((byte)(0)), "chi_uId", DataRowVersion.Current, null));
                cmd.Parameters[0].Value = childId;

                SqlCeDataAdapter da = new SqlCeDataAdapter(cmd);
                da.FillSchema(table, SchemaType.Mapped);
                // FillSchema before Fill sets up the columns and key, so the command builder can
                // generate an UPDATE keyed on the row's primary key.
                da.Fill(table);
                if (table.Rows.Count == 0)
                {
                    // The shared Connection is closed before AddMilestones reopens it, because
                    // opening a connection that is already open throws; the finally block then
                    // closes it again, which does nothing.
                    conn.Close();
                    return AddMilestones(sittingwsAssessed, sittingwsObserved, sittingwsObservedDate, crawlinghkAssessed
                        , crawlinghkObserved, crawlinghkObservedDate, standingwaAssessed, standingwaObserved, standingwaObservedDate,
                        walkingwaAssessed, walkingwaObserved, walkingwaObservedDate, standingAssessed, standingObserved,
                        standingObservedDate, walkingAssessed, walkingObserved, walkingObservedDate, childId);
                }

                SqlCeCommandBuilder cb = new SqlCeCommandBuilder();
                cb.DataAdapter = da;

                // Only Rows[0] is changed; if the child had more than one row, the others stay as
                // they are.
                DataRow row = table.Rows[0];
                row["chi_uId"] = childId;
                row["mm_iSitwsAssessed"] = sittingwsAssessed;
                row["mm_iSitwsObserved"] = sittingwsObserved;
                row["mm_dSitwsObserved"] = sittingwsObservedDate == null ? (object)DBNull.Value : sittingwsObservedDate.Value;
                row["mm_iCrawlhkAssessed"] = crawlinghkAssessed;
                row["mm_iCrawlhkObserved"] = crawlinghkObserved;
                row["mm_dCrawlhkObserved"] = crawlinghkObservedDate == null ? (object)DBNull.Value : crawlinghkObservedDate.Value;
                row["mm_iStandwaAssessed"] = standingwaAssessed;
                row["mm_iStandwaObserved"] = standingwaObserved;
                row["mm_dStandwaObserved"] = standingwaObservedDate == null ? (object)DBNull.Value : standingwaObservedDate.Value;
                row["mm_iWalkwaAssessed"] = walkingwaAssessed;
                row["mm_iWalkwaObserved"] = walkingwaObserved;
                row["mm_dWalkwaObserved"] = walkingwaObservedDate == null ? (object)DBNull.Value : walkingwaObservedDate.Value;
                row["mm_iStandAssessed"] = standingAssessed;
                row["mm_iStandObserved"] = standingObserved;
                row["mm_dStandObserved"] = standingObservedDate == null ? (object)DBNull.Value : standingObservedDate.Value;
                row["mm_iWalkAssessed"] = walkingAssessed;
                row["mm_iWalkObserved"] = walkingObserved;
                row["mm_dWalkObserved"] = walkingObservedDate == null ? (object)DBNull.Value : walkingObservedDate.Value;

                // Update sends an UPDATE for the modified row and returns the count of rows
                // changed; after an exception the method returns 0.
                affectedCount = da.Update(table);

            }
            catch (Exception ex)
            {
                Console.Write("Update GrossMotorMilestones from database occurred error: {0}", ex.Message);
            }
            finally
            {
                conn.Close();
            }
            return affectedCount;
        }
        #endregion
    }
}
