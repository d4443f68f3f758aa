/*
 * Reads and writes the growth-curve app's food data in a SQL Server Compact database: the
 * population-group, food-category and food dictionaries, a child's food arrangements and their
 * food-list items, and the FoodNutrition rows that hold nutrient values. Read methods build a SQL
 * string and pass it to the inherited SelectTable with a Table name, and some of them fill a
 * DataSet the caller passes in. Add and update methods load the target table's schema into an
 * empty DataTable and set one row; a SqlCeCommandBuilder then supplies the INSERT or UPDATE that
 * SqlCeDataAdapter.Update runs, while deletes run a parameterized DELETE directly. Arrangement and
 * food-list writes use the inherited Connection, but the Food writes open their own connection
 * from ConnectionString and close it in finally. Every write returns the number of affected rows,
 * which is 0 when nothing matched or when an exception was caught and written to the console.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SqlServerCe;
using System.Data;
using Cyriza.WinApp.GrowthCurve.DomainModel;
using System.Data.SqlTypes;

namespace Cyriza.WinApp.GrowthCurve
{
    /// <summary>
    /// ISqlCeFoodDAL
    /// </summary>
    public class SqlCeFoodDAL : SqlCeBaseDAL, IFoodDAL
    {
        #region Constructor

        /// <summary>
        ///Constructor
        /// </summary>
        public SqlCeFoodDAL()
            : base()
        {

        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="connectionString"></param>
        public SqlCeFoodDAL(string connectionString)
            : base(connectionString)
        {

        }

        #endregion

        #region Get Dictionary

        /// <summary>
        /// Get Dictionary of PopulationGroup
        /// </summary>
        /// <returns></returns>
        public System.Data.DataSet GetPopulationGroupDictionary()
        {
            // Passing null makes the overload create a fresh DataSet, so this call is the same as
            // loading into a new, empty target.
            return GetPopulationGroupDictionary(null);
        }

        /// <summary>
        /// Get Dictionary of PopulationGroup
        /// </summary>
        /// <param name="ds"></param>
        /// <returns></returns>
        public System.Data.DataSet GetPopulationGroupDictionary(System.Data.DataSet ds)
        {
            //set ds
            if (ds == null)
            {
                // A DataSet supplied by the caller is kept as it is, so several dictionary loads
                // can collect their tables in one DataSet; only a missing one is replaced with a
                // new instance.
                ds = new System.Data.DataSet();
            }

            string sql;
            sql = "Select * From PopulationGroup";

            // ds is handed to SelectTable as the target, together with the PopulationGroup table
            // name, and SelectTable's result is returned unchanged.
            return this.SelectTable(sql, DomainModel.Table.PopulationGroup, ds);
        }

        /// <summary>
        /// Get Dictionary of FoodCategory
        /// </summary>
        /// <returns></returns>
        public System.Data.DataSet GetFoodCategoryDictionary()
        {
            return GetFoodCategoryDictionary(null);
        }

        /// <summary>
        /// Get Dictionary of FoodCategory
        /// </summary>
        /// <param name="ds"></param>
        /// <returns></returns>
        public System.Data.DataSet GetFoodCategoryDictionary(System.Data.DataSet ds)
        {
            //set ds
            if (ds == null)
            {
                // As with the population groups, only a null target is replaced; a caller's
                // DataSet receives the FoodCategory table.
                ds = new System.Data.DataSet();
            }

            string sql;
            sql = "Select * From FoodCategory";

            // All FoodCategory rows are read, including the parent categories that the food
            // queries later join through FoodCategory_iParentId.
            return this.SelectTable(sql, DomainModel.Table.FoodCategory, ds);
        }

        /// <summary>
        /// Get Dictionary of Food
        /// </summary>
        /// <returns></returns>
        public System.Data.DataSet GetFoodDictionary()
        {
            return GetFoodDictionary(null);
        }

        /// <summary>
        /// Get Dictionary of Food
        /// </summary>
        /// <param name="ds"></param>
        /// <returns></returns>
        public System.Data.DataSet GetFoodDictionary(System.Data.DataSet ds)
        {
            //set ds
            if (ds == null)
            {
                // Only a null target is replaced, so the food dictionary can be added to a DataSet
                // that already holds the other dictionaries.
                ds = new System.Data.DataSet();
            }

            string sql;
            // Only the key, category, position, name and portion columns are read from
            // FoodNutrition, not the nutrient values, and they are stored under the Food table
            // name rather than FoodNutrition.
            sql = "Select food_uId, FoodCategory_iId, food_iIndex, food_sName, food_nPart From FoodNutrition";


            return this.SelectTable(sql, DomainModel.Table.Food, ds);
        }

        #endregion

        #region Food Arrangement

        /// <summary>
        /// Get DataSet of Food Arrangement By ChildID
        /// </summary>
        /// <param name="childId"></param>
        /// <returns></returns>
        public System.Data.DataSet GetFoodArrangementByChildId(Guid childId)
        {

            string sql;
            // The child filter runs in a derived table before the left join, so every arrangement
            // of the child is returned even when its popg_iId has no PopulationGroup row, in which
            // case popg_sName is null. Guid.ToString gives the plain hyphenated form, which holds
            // no quote characters.
            sql = "Select FA.*, PG.popg_sName " +
            "From (Select * From FoodArrangement Where Chi_uId='" + childId.ToString() + "') FA " +
            "Left Outer Join PopulationGroup PG On FA.popg_iId = PG.popg_iId";
            // This first call creates the DataSet holding the FoodArrangement rows; the food-list
            // query below is given that DataSet as its target.
            DataSet ds = SelectTable(sql, Table.FoodArrangement);

            // FoodCategory is joined twice: FC1 is the food's own category and FC2 is FC1's parent
            // through FoodCategory_iParentId, which gives the subcategory and main-category names.
            // Left joins keep list items whose food or categories are missing, with those names
            // null.
            sql = "Select FL.*, F.FoodCategory_iId, F.food_iIndex, F.food_sName, FC1.FoodCategory_sName As subcategory_sName, FC2.FoodCategory_sName As maincategory_sName " +
            "From (Select * From FoodList Where chi_uId='" + childId.ToString() + "') FL " +
            "Left Outer Join FoodNutrition F On FL.food_uId = F.food_uId " +
            "Left Outer Join FoodCategory FC1 On F.FoodCategory_iId = FC1.FoodCategory_iId " +
            "Left Outer Join FoodCategory FC2 On FC1.FoodCategory_iParentId = FC2.FoodCategory_iId";

            // The food-list rows are loaded under the FoodList table name into the DataSet that
            // already carries the arrangements, and the result is returned.
            return SelectTable(sql, Table.FoodList, ds);
        }

        /// <summary>
        /// Add FoodArrangement
        /// </summary>
        /// <param name="inputDate"></param>
        /// <param name="populationId"></param>
        /// <param name="age"></param>
        /// <param name="childId"></param>
        /// <param name="height"></param>
        /// <param name="weight"></param>
        /// <param name="pal"></param>
        /// <param name="days"></param>
        /// <param name="remark"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public int AddFoodArrangement(DateTime inputDate, Int32 populationId, Int32 age, Guid childId, double? height, double? weight, byte? pal, byte days, string remark, out Guid id)
        {
            ///foodagt_uId
            ///chi_uId
            ///popg_iId
            ///foodagt_iAge
            ///foodagt_dInputDate
            ///foodagt_nHeight
            ///foodagt_nWeight
            ///foodagt_iPal
            ///foodagt_iDays
            ///foodagt_sRemark
            ///foodagt_dCreateDate

            int affect = 0;
            // id is set to a new Guid before the insert runs, so a failure inside Update leaves
            // that Guid in id even though 0 is returned; callers must check the return value, not
            // id.
            id = Guid.Empty;
            try
            {
                //1. Create anonymous data table                
                DataTable dt = new DataTable("FoodArrangement");
                SqlCeCommand selectCmd = (SqlCeCommand)Connection.CreateCommand();
                // The select only supplies the schema: FillSchema reads the columns and primary
                // key without fetching any rows, so the table starts empty and holds just the new
                // row.
                selectCmd.CommandText = "Select * From FoodArrangement";

                SqlCeDataAdapter da = new SqlCeDataAdapter(selectCmd);

                //2. Load schema into anonymous data table
                da.FillSchema(dt, SchemaType.Mapped);

                //3. Create command builder
                SqlCeCommandBuilder cb = new SqlCeCommandBuilder();
                // Attaching the builder lets the adapter derive its INSERT command from this
                // select and schema when Update runs; without it Update has no command for the
                // added row.
                cb.DataAdapter = da;

                //4. Set data to table
                id = Guid.NewGuid();

                // NewRow gives a row shaped by the loaded schema; it stays detached, and would not
                // be written, until Rows.Add.
                DataRow row = dt.NewRow();
                row["foodagt_uId"] = id;
                row["chi_uId"] = childId;
                row["popg_iId"] = populationId;
                row["foodagt_iAge"] = age;
                row["foodagt_dInputDate"] = inputDate;
                // A nullable without a value is stored as DBNull so the column becomes SQL NULL;
                // with a value, the boxed double is stored.
                row["foodagt_nHeight"] = height.HasValue ? height : Convert.DBNull;
                row["foodagt_nWeight"] = weight.HasValue ? weight : Convert.DBNull;
                // pal follows the same rule: null becomes SQL NULL, otherwise the byte value is
                // stored.
                row["foodagt_iPal"] = pal.HasValue ? pal : Convert.DBNull;
                row["foodagt_iDays"] = days;
                // A null remark is stored as NULL, while an empty string is written as an empty
                // string.
                row["foodagt_sRemark"] = remark != null ? remark : Convert.DBNull;
                // The creation timestamp comes from this machine's local clock, not from the
                // database.
                row["foodagt_dCreateDate"] = DateTime.Now;
                dt.Rows.Add(row);

                //5. Update database
                affect = da.Update(dt);
            }
            catch (Exception ex)
            {
                // Any exception, from schema loading through the insert, ends here with affect
                // still 0, so the caller learns of the failure only through the return value.
                Console.Write("Add FoodArrangement to database occurred error: {0}", ex.Message);
            }

            // Update returns 1 when the single added row was inserted, otherwise the method
            // returns 0.
            return affect;
        }

        /// <summary>
        /// Update FoodArrangement
        /// </summary>
        /// <param name="inputDate"></param>
        /// <param name="populationId"></param>
        /// <param name="age"></param>
        /// <param name="childId"></param>
        /// <param name="height"></param>
        /// <param name="weight"></param>
        /// <param name="pal"></param>
        /// <param name="days"></param>
        /// <param name="remark"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public int UpdateFoodArrangement(DateTime inputDate, Int32 populationId, Int32 age, Guid childId, double? height, double? weight, byte? pal, byte days, string remark, Guid id)
        {
            int affect = 0;
            try
            {
                //1. Create anonymous data table
                DataTable dt = new DataTable("FoodArrangement");
                SqlCeCommand selectCmd = (SqlCeCommand)Connection.CreateCommand();
                // Unlike the add path, the select is filtered by key, so Fill loads only the row
                // being edited and the builder's UPDATE matches on that key.
                selectCmd.CommandText = "Select * From FoodArrangement Where foodagt_uId = @original_foodagt_uId";
                // The parameter is declared against the foodagt_uId source column, but its value
                // is set explicitly on the next line before the select runs.
                selectCmd.Parameters.Add(new SqlCeParameter("@original_foodagt_uId", System.Data.SqlDbType.UniqueIdentifier, 0, System.Data.ParameterDirection.Input, false, 0, 0, "foodagt_uId", System.Data.DataRowVersion.Current, null));
                selectCmd.Parameters[0].Value = id;
                SqlCeDataAdapter da = new SqlCeDataAdapter(selectCmd);

                //2. Load schema into anonymous data table
                da.FillSchema(dt, SchemaType.Mapped);
                // FillSchema runs first so the primary key is known; Fill then loads the row as
                // Unchanged, and the column assignments below mark it Modified for the UPDATE.
                da.Fill(dt);
                // An id with no matching row returns 0 without writing anything.
                if (dt.Rows.Count == 0)
                {
                    return affect;
                }

                //3. Create command builder
                SqlCeCommandBuilder cb = new SqlCeCommandBuilder();
                // The builder needs the primary key loaded by FillSchema to form the WHERE clause
                // of the UPDATE it generates.
                cb.DataAdapter = da;

                //4. Set data to table
                DataRow row = dt.Rows[0];
                // Every column except the key is overwritten, so callers must pass the full set of
                // values, not only the ones that changed.
                row["chi_uId"] = childId;
                row["popg_iId"] = populationId;
                row["foodagt_iAge"] = age;
                row["foodagt_dInputDate"] = inputDate;
                // Absent nullable values clear the stored value to NULL rather than keeping the
                // old one.
                row["foodagt_nHeight"] = height.HasValue ? height : Convert.DBNull;
                row["foodagt_nWeight"] = weight.HasValue ? weight : Convert.DBNull;
                row["foodagt_iPal"] = pal.HasValue ? pal : Convert.DBNull;
                row["foodagt_iDays"] = days;
                row["foodagt_sRemark"] = remark != null ? remark : Convert.DBNull;
                // The create-date column is set to the current time here as well, so after an
                // update it holds the time of the last edit.
                row["foodagt_dCreateDate"] = DateTime.Now;

                //5. Update database
                affect = da.Update(dt);
            }
            catch (Exception ex)
            {
                // Errors are written to the console and 0 is returned, the same result as an
                // unknown id.
                Console.Write("Update FoodArrangement to database occurred error: {0}", ex.Message);
            }

            return affect;
        }

        /// <summary>
        /// Delete FoodArrangement
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public int DeleteFoodArrangement(Guid id)
        {
            int affect = 0;
            try
            {
                // The adapter only holds the command; ExecuteNonQuery runs the DELETE directly,
                // with no DataTable involved.
                SqlCeDataAdapter adapter = new SqlCeDataAdapter();
                adapter.DeleteCommand = (SqlCeCommand)Connection.CreateCommand();
                adapter.DeleteCommand.CommandText = "Delete From FoodArrangement Where foodagt_uId = @original_foodagt_uId";
                // The id travels as a UniqueIdentifier parameter; its source-column mapping plays
                // no part because Value is set explicitly.
                adapter.DeleteCommand.Parameters.Add(new SqlCeParameter("@original_foodagt_uId", System.Data.SqlDbType.UniqueIdentifier, 0, System.Data.ParameterDirection.Input, false, 0, 0, "foodagt_uId", System.Data.DataRowVersion.Current, null));
                adapter.DeleteCommand.Parameters[0].Value = id;
                // ExecuteNonQuery returns the number of deleted rows, 0 when no arrangement has
                // this id; this statement touches only FoodArrangement, not FoodList rows that
                // refer to it.
                affect = adapter.DeleteCommand.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                Console.Write("Delete FoodArrangement from database occurred error: {0}", ex.Message);
            }

            return affect;
        }

        #endregion

        #region FoodList

        /// <summary>
        /// Add FoodListItem
        /// </summary>
        /// <param name="foodArrangementId"></param>
        /// <param name="foodId"></param>
        /// <param name="childId"></param>
        /// <param name="foodPart"></param>
        /// <param name="foodGram"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public int AddFoodListItem(Guid foodArrangementId, Guid foodId, Guid childId, double? foodPart, double? foodGram, out Guid id)
        {
            int affect = 0;
            // As in the arrangement insert, id receives the new Guid before the insert runs, so
            // only the return value shows success.
            id = Guid.Empty;
            try
            {
                //1. Create anonymous data table                
                DataTable dt = new DataTable("FoodList");
                SqlCeCommand selectCmd = (SqlCeCommand)Connection.CreateCommand();
                // The unfiltered select is used only for the FoodList schema; FillSchema loads no
                // rows.
                selectCmd.CommandText = "Select * From FoodList";

                SqlCeDataAdapter da = new SqlCeDataAdapter(selectCmd);

                //2. Load schema into anonymous data table
                da.FillSchema(dt, SchemaType.Mapped);

                //3. Create command builder
                SqlCeCommandBuilder cb = new SqlCeCommandBuilder();
                // The builder derives the INSERT for the single added row when Update runs.
                cb.DataAdapter = da;

                //4. Set data to table
                id = Guid.NewGuid();

                DataRow row = dt.NewRow();
                row["foodlst_uId"] = id;
                // The item is linked to its arrangement, food and child by the three Guids as
                // given; none of them is checked here against existing rows.
                row["foodagt_uId"] = foodArrangementId;
                row["food_uId"] = foodId;
                row["chi_uId"] = childId;
                // Part and gram are both optional, and either one may be stored as NULL.
                row["foodlst_nPart"] = foodPart.HasValue ? foodPart : Convert.DBNull;
                row["foodlst_nGram"] = foodGram.HasValue ? foodGram : Convert.DBNull;
                dt.Rows.Add(row);

                //5. Update database
                affect = da.Update(dt);
            }
            catch (Exception ex)
            {
                // Any failure is written to the console and reported to the caller only as a
                // return of 0.
                Console.Write("Add FoodListItem to database occurred error: {0}", ex.Message);
            }

            return affect;
        }

        /// <summary>
        /// Update FoodListItem
        /// </summary>
        /// <param name="foodArrangementId"></param>
        /// <param name="foodId"></param>
        /// <param name="childId"></param>
        /// <param name="foodPart"></param>
        /// <param name="foodGram"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public int UpdateFoodListItem(Guid foodArrangementId, Guid foodId, Guid childId, double? foodPart, double? foodGram, Guid id)
        {
            int affect = 0;
            try
            {
                //1. Create anonymous data table
                DataTable dt = new DataTable("FoodList");
                SqlCeCommand selectCmd = (SqlCeCommand)Connection.CreateCommand();
                // The select is filtered by the list item's key so only that row is loaded and the
                // generated UPDATE targets it alone.
                selectCmd.CommandText = "Select * From FoodList Where foodlst_uId = @original_foodlst_uId";
                selectCmd.Parameters.Add(new SqlCeParameter("@original_foodlst_uId", System.Data.SqlDbType.UniqueIdentifier, 0, System.Data.ParameterDirection.Input, false, 0, 0, "foodlst_uId", System.Data.DataRowVersion.Current, null));
                selectCmd.Parameters[0].Value = id;
                SqlCeDataAdapter da = new SqlCeDataAdapter(selectCmd);

                //2. Load schema into anonymous data table
                da.FillSchema(dt, SchemaType.Mapped);
                // Fill after FillSchema loads the row as Unchanged, so the assignments below turn
                // it into an UPDATE rather than an INSERT.
                da.Fill(dt);
                // An unknown list-item id returns 0 without writing.
                if (dt.Rows.Count == 0)
                {
                    return affect;
                }

                //3. Create command builder
                SqlCeCommandBuilder cb = new SqlCeCommandBuilder();
                cb.DataAdapter = da;

                //4. Set data to table
                DataRow row = dt.Rows[0];
                
                // All link columns and both amounts are overwritten; a null part or gram clears
                // the stored value.
                row["foodagt_uId"] = foodArrangementId;
                row["food_uId"] = foodId;
                row["chi_uId"] = childId;
                row["foodlst_nPart"] = foodPart.HasValue ? foodPart : Convert.DBNull;
                row["foodlst_nGram"] = foodGram.HasValue ? foodGram : Convert.DBNull;
               
                //5. Update database
                affect = da.Update(dt);
            }
            catch (Exception ex)
            {
                // Errors end here with affect still 0.
                Console.Write("Update FoodListItem to database occurred error: {0}", ex.Message);
            }

            return affect;
        }

        /// <summary>
        /// Delete FoodListItem
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public int DeleteFoodListItem(Guid id)
        {
            int affect = 0;
            try
            {
                SqlCeDataAdapter adapter = new SqlCeDataAdapter();
                adapter.DeleteCommand = (SqlCeCommand)Connection.CreateCommand();
                adapter.DeleteCommand.CommandText = "Delete From FoodList Where foodlst_uId = @original_foodlst_uId";
                adapter.DeleteCommand.Parameters.Add(new SqlCeParameter("@original_foodlst_uId", System.Data.SqlDbType.UniqueIdentifier, 0, System.Data.ParameterDirection.Input, false, 0, 0, "foodlst_uId", System.Data.DataRowVersion.Current, null));
                adapter.DeleteCommand.Parameters[0].Value = id;
                // Returns the number of deleted rows, 0 when no list item has this id.
                affect = adapter.DeleteCommand.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                Console.Write("Delete FoodListItem from database occurred error: {0}", ex.Message);
            }

            return affect;
        }

        #endregion

        #region Food Convert Reference

        /// <summary>
        /// Get food nutrition table by food array info
        /// </summary>
        /// <param name="foodArrangementId"></param>
        /// <returns></returns>
        public System.Data.DataSet GetFoodNutrientsByFoodArrangementId(Guid foodArrangementId)
        {           
            string sql;          
            // The subquery picks the foods listed under this arrangement, so each food appears
            // once even if several list items refer to it; an arrangement with no items yields an
            // empty FoodNutrition table.
            sql = "Select * From FoodNutrition Where food_uId in (Select food_uId From FoodList Where foodagt_uId = '" + foodArrangementId.ToString() + "')";
            return SelectTable(sql, Table.FoodNutrition);      
        }


        /// <summary>
        /// Get food nutrition table by food coode
        /// </summary>
        /// <param name="codeGroupString"></param>
        /// <returns></returns>
        public DataSet GetFoodConvertReferenceByFoodCode(string codeGroupString)
        {    
            string sql;          
            // QuoteCodeList rebuilds the code list as quoted literals before it is placed inside
            // IN.
            sql = "Select * From FoodNutrition Where food_sCode in (" + QuoteCodeList(codeGroupString) + ")";
           
            return SelectTable(sql, Table.FoodNutrition);          
        }

        /// <summary>
        /// Turns a comma-separated code list into comma-separated SQL string literals. Each entry
        /// is trimmed, and one already wrapped in single quotes is unwrapped with its doubled
        /// quotes undone, so quoted and unquoted input give the same result; for example "A01,
        /// 'B''2'" becomes 'A01','B''2'.
        /// </summary>
        private static string QuoteCodeList(string codeGroupString)
        {
            List<string> literals = new List<string>();
            if (codeGroupString != null)
            {
                foreach (string part in codeGroupString.Split(','))
                {
                    string code = part.Trim();
                    if (code.Length >= 2 && code[0] == '\'' && code[code.Length - 1] == '\'')
                    {
                        // Unwrapping before re-quoting keeps an entry such as 'X' from becoming
                        // '''X''', which would search for a code that includes the quote marks.
                        code = code.Substring(1, code.Length - 2).Replace("''", "'");
                    }
                    // Entries that are empty after trimming and unwrapping, such as the gap in
                    // "A,,B" or a bare '' pair, are dropped.
                    if (code.Length > 0)
                    {
                        // Every quote inside the code is doubled so the literal ends only at its
                        // closing quote.
                        literals.Add("'" + code.Replace("'", "''") + "'");
                    }
                }
            }
            // A null or all-empty input returns NULL, so the query reads IN (NULL), which matches
            // no row instead of forming an empty list.
            return literals.Count > 0 ? string.Join(",", literals) : "NULL";
        }

        #endregion

        #region Food

        /// <summary>
        /// Get DataSet of Food from FoodNutrition By NutrientType
        /// </summary>
        /// <param name="fieldName"></param>
        /// <param name="sortDirection"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        public System.Data.DataSet GetFoodsByNutrient(string fieldName, string sortDirection, Int32 count)
        {
           string sql;
            // The field name is trimmed and wrapped in square brackets with any ] doubled, so it
            // is read as a single column identifier; a null name gives [].
            string orderColumn = "[" + (fieldName ?? string.Empty).Trim().Replace("]", "]]") + "]";
            // Only Desc, compared case-insensitively after trimming, sorts descending; any other
            // value, including null, sorts ascending.
            string orderDirection = (sortDirection != null && sortDirection.Trim().Equals("Desc", StringComparison.OrdinalIgnoreCase)) ? "Desc" : "Asc";
            // Top and Order By sit in the inner query, so the first count rows by the chosen
            // column are picked before the category joins; count is written as its decimal text.
            // The outer query has no Order By of its own.
            sql = "Select FN.*, FC1.FoodCategory_sName As SubCategory_sName, FC2.FoodCategory_sName As MainCategory_sName " +
            " From (Select Top (" + count.ToString() + ") * From FoodNutrition Order By " + orderColumn + " " + orderDirection + ") FN " +
            " Left Outer Join FoodCategory FC1 On FN.FoodCategory_iId = FC1.FoodCategory_iId " +
            "Left Outer Join FoodCategory FC2 On FC1.FoodCategory_iParentId = FC2.FoodCategory_iId";

            return SelectTable(sql, Table.FoodNutrition);
            
        }


        /// <summary>
        /// Get DataSet of FoodNutrition By CategoryId
        /// </summary>
        /// <param name="foodCategoryId"></param>
        /// <returns></returns>
        public System.Data.DataSet GetFoodsByFoodCategoryId(Int32 foodCategoryId)
        {
           string sql;
            // The category id is an Int32 placed as its number; the outer Order By lists foods by
            // their position within the category.
            sql = "Select FN.*, FC1.FoodCategory_sName As SubCategory_sName, FC2.FoodCategory_sName As MainCategory_sName " +
            " From (Select * From FoodNutrition Where FoodCategory_iId = " + foodCategoryId + ") FN " +
            "Left Outer Join FoodCategory FC1 On FN.FoodCategory_iId = FC1.FoodCategory_iId " +
            "Left Outer Join FoodCategory FC2 On FC1.FoodCategory_iParentId = FC2.FoodCategory_iId Order By FN.Food_iIndex";

            return SelectTable(sql, Table.FoodNutrition);
            
        }

        /// <summary>
        /// Get DataSet of FoodNutrition By FoodName
        /// </summary>
        /// <param name="foodName"></param>
        /// <returns></returns>
        public System.Data.DataSet GetFoodsByFoodName(string foodName)
        {
            // Single quotes are doubled so the name stays inside the LIKE literal; % and _ in the
            // name are not escaped and still act as wildcards. foodName must not be null.
            foodName = foodName.Replace("'", "''");
            string sql;
            // Matches names that contain the text anywhere, sorted by category and then by
            // position within it.
            sql = "Select FN.*, FC1.FoodCategory_sName As SubCategory_sName, FC2.FoodCategory_sName As MainCategory_sName " +
            " From (Select * From FoodNutrition Where food_sName Like '%" + foodName + "%') FN " +
            "Left Outer Join FoodCategory FC1 On FN.FoodCategory_iId = FC1.FoodCategory_iId " +
            "Left Outer Join FoodCategory FC2 On FC1.FoodCategory_iParentId = FC2.FoodCategory_iId Order By FN.FoodCategory_iId, FN.food_iIndex";


            return SelectTable(sql, Table.FoodNutrition);
        }

        /// <summary>
        /// Add Food
        /// </summary>
        /// <returns></returns>
        public int AddFood(
            string foodName,
            Int32 foodCategoryId,
            byte foodIsSystem,
            double? foodPart,
            double? water,
            double? energy,
            double? energy_kj,
            double? protein,
            double? fat,
            double? carbohydra,
            double? fiber,
            double? cholesterol,
            double? ash,
            double? vita,
            double? carotene,
            double? thiamin,
            double? riboflavin,
            double? niacin,
            double? vitc,
            double? vite,
            double? ca,
            double? p,
            double? k,
            double? na,
            double? mg,
            double? fe,
            double? zn,
            double? se,
            double? cu,
            double? mn,
            string remark,
            out Guid id,
            out Int32 index)
        {
            #region
            /*
              food_uId
              FoodCategory_iId
              food_iIndex
              food_iSystem
              food_sName
              food_nPart
              Water
              Energy
              Energy_KJ
              Protein
              Fat
              Carbohydra
              Fiber
              Cholesterol
              Ash
              Vita
              Carotene
              Thiamin
              Riboflavin
              Niacin
              Vitc
              Vite
              Ca
              P
              K
              Na
              Mg
              Fe
              Zn
              Se
              Cu
              Mn   
              food_dLastModifyDate             
              */
            #endregion

            int affect = 0;
            // id stays Guid.Empty and index stays 1 if the method fails before those values are
            // generated or read.
            id = Guid.Empty;
            index = 1;

            // This method uses its own connection built from ConnectionString rather than the
            // inherited Connection, and closes it in finally on every path.
            SqlCeConnection conn = new SqlCeConnection();            

            try
            {
                //open database
                conn.ConnectionString = this.ConnectionString;
                conn.Open();

                //get index
                string sql = "Select Max(food_iIndex) From FoodNutrition Where FoodCategory_iId=" + foodCategoryId.ToString();
                SqlCeCommand cmd = conn.CreateCommand();
                cmd.CommandText = sql;
                // Max over a category with no foods returns DBNull and leaves index at 1;
                // otherwise the new food goes after the highest index, so a category whose highest
                // food_iIndex is 7 gives the new food 8.
                object obj = cmd.ExecuteScalar();
                if (obj != System.Convert.DBNull)
                {
                    // The unboxing cast requires food_iIndex to come back as a 32-bit integer.
                    index = (int)obj + 1;
                }

                //1. Create anonymous data table
                DataTable dt = new DataTable("FoodNutrition");
                SqlCeCommand selectCmd = conn.CreateCommand();
                selectCmd.CommandText = "Select * From FoodNutrition";

                // The unfiltered select only supplies the FoodNutrition schema for the empty
                // table; no rows are fetched.
                SqlCeDataAdapter da = new SqlCeDataAdapter(selectCmd);

                //2. Load schema into anonymous data table
                da.FillSchema(dt, SchemaType.Mapped);

                //3. Create command builder
                SqlCeCommandBuilder cb = new SqlCeCommandBuilder();
                // The builder derives the INSERT from this select once Update runs on the added
                // row.
                cb.DataAdapter = da;

                //4. Set data to table
                id = Guid.NewGuid();

                DataRow row = dt.NewRow();
                row["food_uId"] = id;
                row["FoodCategory_iId"] = foodCategoryId;
                // The computed index is written here and also returned to the caller through the
                // out parameter.
                row["food_iIndex"] = index;
                // foodIsSystem is written unchanged as a byte into food_iSystem.
                row["food_iSystem"] = foodIsSystem;
                row["food_sName"] = foodName;
                // Each nutrient parameter without a value is stored as NULL, so an unknown amount
                // is kept apart from an amount of zero.
                row["food_nPart"] = foodPart.HasValue ? foodPart : Convert.DBNull;
                row["Water"] = water.HasValue ? water : Convert.DBNull;
                row["Energy"] = energy.HasValue ? energy : Convert.DBNull;
                row["Energy_KJ"] = energy_kj.HasValue ? energy_kj : Convert.DBNull;
                row["Protein"] = protein.HasValue ? protein : Convert.DBNull;
                row["Fat"] = fat.HasValue ? fat : Convert.DBNull;
                row["Carbohydra"] = carbohydra.HasValue ? carbohydra : Convert.DBNull;
                row["Fiber"] = fiber.HasValue ? fiber : Convert.DBNull;
                row["Cholesterol"] = cholesterol.HasValue ? cholesterol : Convert.DBNull;
                row["Ash"] = ash.HasValue ? ash : Convert.DBNull;
                row["Vita"] = vita.HasValue ? vita : Convert.DBNull;
                row["Carotene"] = carotene.HasValue ? carotene : Convert.DBNull;
                row["Thiamin"] = thiamin.HasValue ? thiamin : Convert.DBNull;
                row["Riboflavin"] = riboflavin.HasValue ? riboflavin : Convert.DBNull;
                row["Niacin"] = niacin.HasValue ? niacin : Convert.DBNull;
                row["Vitc"] = vitc.HasValue ? vitc : Convert.DBNull;
                row["Vite"] = vite.HasValue ? vite : Convert.DBNull;
                row["Ca"] = ca.HasValue ? ca : Convert.DBNull;
                row["P"] = p.HasValue ? p : Convert.DBNull;
                row["K"] = k.HasValue ? k : Convert.DBNull;
                row["Na"] = na.HasValue ? na : Convert.DBNull;
                row["Mg"] = mg.HasValue ? mg : Convert.DBNull;
                row["Fe"] = fe.HasValue ? fe : Convert.DBNull;
                row["Zn"] = zn.HasValue ? zn : Convert.DBNull;
                row["Se"] = se.HasValue ? se : Convert.DBNull;
                row["Cu"] = cu.HasValue ? cu : Convert.DBNull;
                row["Mn"] = mn.HasValue ? mn : Convert.DBNull;
                // The last-modify date is the local time of the insert.
                row["food_dLastModifyDate"] = DateTime.Now;                
                dt.Rows.Add(row);

                //5. Update database
                affect = da.Update(dt);
            }
            catch (Exception ex)
            {
                // Errors are written to the console; affect stays 0 and id may already hold the
                // generated Guid.
                Console.Write("Add Food to database occurred error: {0}", ex.Message);
            }
            finally
            {
                // Close runs whether the insert succeeded or failed.
                conn.Close();
            }

            return affect;
        }

        /// <summary>
        /// Update Food
        /// </summary>
        /// <returns></returns>
        public int UpdateFood(
            string foodName,
            Int32 foodCategoryId,
            byte foodIsSystem,
            double? foodPart,
            double? water,
            double? energy,
            double? energy_kj,
            double? protein,
            double? fat,
            double? carbohydra,
            double? fiber,
            double? cholesterol,
            double? ash,
            double? vita,
            double? carotene,
            double? thiamin,
            double? riboflavin,
            double? niacin,
            double? vitc,
            double? vite,
            double? ca,
            double? p,
            double? k,
            double? na,
            double? mg,
            double? fe,
            double? zn,
            double? se,
            double? cu,
            double? mn,
            string remark,
            Guid id,
            out Int32 index)
        {
            #region
            /*
              food_uId
              FoodCategory_iId
              food_iIndex
              food_iSystem
              food_sName
              food_nPart
              Water
              Energy
              Energy_KJ
              Protein
              Fat
              Carbohydra
              Fiber
              Cholesterol
              Ash
              Vita
              Carotene
              Thiamin
              Riboflavin
              Niacin
              Vitc
              Vite
              Ca
              P
              K
              Na
              Mg
              Fe
              Zn
              Se
              Cu
              Mn   
              food_dLastModifyDate             
              */
            #endregion

            int affect = 0;
            // needChangeIndex starts true and is cleared only when the food already sits in the
            // requested category.
            bool needChangeIndex = true;
            index = 1;

            SqlCeConnection conn = new SqlCeConnection();

            try
            {
                //open database
                conn.ConnectionString = this.ConnectionString;
                conn.Open();

                //get old category and index
                string sql = "Select food_iIndex From FoodNutrition Where food_uId='" + id.ToString() + "' And FoodCategory_iId=" + foodCategoryId.ToString();
                SqlCeCommand cmd = conn.CreateCommand();
                cmd.CommandText = sql;
                // The lookup matches id and the new category together, so it returns a value only
                // when the category is unchanged; an unknown id or a different category gives
                // null.
                object obj = cmd.ExecuteScalar();
                //if same with old
                if (obj != null && obj != System.Convert.DBNull)
                {
                    needChangeIndex = false;
                    // The food keeps its current position, so an edit that leaves a food at index
                    // 4 in its category writes 4 again.
                    index = (int)obj;
                }

                //get index
                if (needChangeIndex)
                {
                    sql = "Select Max(food_iIndex) From FoodNutrition Where FoodCategory_iId=" + foodCategoryId.ToString();
                    cmd.CommandText = sql;
                    obj = cmd.ExecuteScalar();
                    if (obj != System.Convert.DBNull)
                    {
                        // A move to another category appends the food after that category's
                        // highest index, or at 1 if it is empty; a highest index of 12 gives 13,
                        // and the old category's indexes are not renumbered.
                        index = (int)obj + 1;
                    }
                }

                DataTable dt = new DataTable("FoodNutrition");
                SqlCeCommand selectCmd = conn.CreateCommand();
                // The row is then reloaded by id alone, so the category change is applied to the
                // loaded row below.
                selectCmd.CommandText = "Select * From FoodNutrition Where food_uId = @original_food_uId";
                selectCmd.Parameters.Add(new SqlCeParameter("@original_food_uId", System.Data.SqlDbType.UniqueIdentifier, 0, System.Data.ParameterDirection.Input, false, 0, 0, "food_uId", System.Data.DataRowVersion.Current, null));
                selectCmd.Parameters[0].Value = id;
                SqlCeDataAdapter da = new SqlCeDataAdapter(selectCmd);

                //2. Load schema into anonymous data table
                da.FillSchema(dt, SchemaType.Mapped);
                // FillSchema has set the primary key, so Fill loads the row as Unchanged and the
                // assignments below make it an UPDATE.
                da.Fill(dt);
                // An unknown id returns 0 here, and the connection is still closed by finally;
                // index may already hold a value computed for the new category.
                if (dt.Rows.Count == 0)
                {
                    return affect;
                }

                //3. Create command builder
                SqlCeCommandBuilder cb = new SqlCeCommandBuilder();
                cb.DataAdapter = da;

                //4. Set data to table
                DataRow row = dt.Rows[0];               
                // Category and index are written together so the pair worked out above stays
                // consistent.
                row["FoodCategory_iId"] = foodCategoryId;
                row["food_iIndex"] = index;
                row["food_iSystem"] = foodIsSystem;
                row["food_sName"] = foodName;
                // Nutrients without a value overwrite the stored amount with NULL rather than
                // keeping the old one.
                row["food_nPart"] = foodPart.HasValue ? foodPart : Convert.DBNull;
                row["Water"] = water.HasValue ? water : Convert.DBNull;
                row["Energy"] = energy.HasValue ? energy : Convert.DBNull;
                row["Energy_KJ"] = energy_kj.HasValue ? energy_kj : Convert.DBNull;
                row["Protein"] = protein.HasValue ? protein : Convert.DBNull;
                row["Fat"] = fat.HasValue ? fat : Convert.DBNull;
                row["Carbohydra"] = carbohydra.HasValue ? carbohydra : Convert.DBNull;
                row["Fiber"] = fiber.HasValue ? fiber : Convert.DBNull;
                row["Cholesterol"] = cholesterol.HasValue ? cholesterol : Convert.DBNull;
                row["Ash"] = ash.HasValue ? ash : Convert.DBNull;
                row["Vita"] = vita.HasValue ? vita : Convert.DBNull;
                row["Carotene"] = carotene.HasValue ? carotene : Convert.DBNull;
                row["Thiamin"] = thiamin.HasValue ? thiamin : Convert.DBNull;
                row["Riboflavin"] = riboflavin.HasValue ? riboflavin : Convert.DBNull;
                row["Niacin"] = niacin.HasValue ? niacin : Convert.DBNull;
                row["Vitc"] = vitc.HasValue ? vitc : Convert.DBNull;
                row["Vite"] = vite.HasValue ? vite : Convert.DBNull;
                row["Ca"] = ca.HasValue ? ca : Convert.DBNull;
                row["P"] = p.HasValue ? p : Convert.DBNull;
                row["K"] = k.HasValue ? k : Convert.DBNull;
                row["Na"] = na.HasValue ? na : Convert.DBNull;
                row["Mg"] = mg.HasValue ? mg : Convert.DBNull;
                row["Fe"] = fe.HasValue ? fe : Convert.DBNull;
                row["Zn"] = zn.HasValue ? zn : Convert.DBNull;
                row["Se"] = se.HasValue ? se : Convert.DBNull;
                row["Cu"] = cu.HasValue ? cu : Convert.DBNull;
                row["Mn"] = mn.HasValue ? mn : Convert.DBNull;
                // The last-modify date records the local time of this update.
                row["food_dLastModifyDate"] = DateTime.Now;

                //5. Update database
                affect = da.Update(dt);
            }
            catch (Exception ex)
            {
                // Any failure is reported only through the console and a return of 0.
                Console.Write("Update Food to database occurred error: {0}", ex.Message);
            }
            finally
            {
                // The private connection is closed on success, failure and the early return for an
                // unknown id.
                conn.Close();
            }

            return affect;
        }


        /// <summary>
        /// Delete Food
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public int DeleteFood(Guid id)
        {
            int affect = 0;

             // Like the other Food writes, the delete opens its own connection and closes it in
             // finally.
             SqlCeConnection conn = new SqlCeConnection();
            
            try
            {
                //open database
                conn.ConnectionString = this.ConnectionString;
                conn.Open();

                SqlCeDataAdapter adapter = new SqlCeDataAdapter();
                adapter.DeleteCommand = conn.CreateCommand();
                adapter.DeleteCommand.CommandText = "Delete From FoodNutrition Where food_uId = @original_food_uId";
                adapter.DeleteCommand.Parameters.Add(new SqlCeParameter("@original_food_uId", System.Data.SqlDbType.UniqueIdentifier, 0, System.Data.ParameterDirection.Input, false, 0, 0, "food_uId", System.Data.DataRowVersion.Current, null));
                adapter.DeleteCommand.Parameters[0].Value = id;
                // Returns the number of deleted rows, 0 for an unknown id; other foods in the
                // category keep their indexes.
                affect = adapter.DeleteCommand.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                Console.Write("Delete Food from database occurred error: {0}", ex.Message);
            }
            finally
            {
                // The connection is closed whether the delete succeeded or threw.
                conn.Close();
            }

            return affect;
        }

        #endregion

    }
}
