/*
 * Reads and writes food data in SQL Server: lookup tables, a child's food arrangements with their
 * food-list items, and the FoodNutrition table. Read methods build a query and pass it to the
 * inherited SelectTable with a table name, and optional DataSet arguments let several lookups
 * share one DataSet. Inserts and updates load the table schema into a DataTable, let a
 * SqlCommandBuilder derive the insert or update command, and push one row through
 * SqlDataAdapter.Update. Every write catches any exception, writes it to the console and returns
 * 0, so callers must test the returned count rather than catch.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using System.Windows;

namespace Cyriza.WinApp.GrowthCurve
{
    /// <summary>
    /// Arrangement and food-list methods run on the inherited Connection, while the three
    /// FoodNutrition writes open their own SqlConnection from ConnectionString and close it in
    /// finally.
    /// </summary>
    public class SqlFoodDAL : SqlBaseDAL, IFoodDAL
    {
        public SqlFoodDAL()
        {
        }

        public SqlFoodDAL(string connectionString)
            : base(connectionString)
        {
        }

        public SqlFoodDAL(string serverName, string databaseName, string userName, string userPassword)
            : base(serverName, databaseName, userName, userPassword)
        {
        }

        public DataSet GetPopulationGroupDictionary()
        {
            // Passing null makes the overload create a fresh DataSet rather than extend one.
            return GetPopulationGroupDictionary(null);
        }

        public DataSet GetPopulationGroupDictionary(DataSet ds)
        {
            // A null DataSet is replaced; a non-null one is passed on so the PopulationGroup table
            // is added next to what it already holds, letting a caller gather several lookup
            // tables in one DataSet.
            if (ds == null)
            {
                ds = new DataSet();
            }

            string sql = @"Select * From PopulationGroup";
            DataSet dataSet = this.SelectTable(sql, "PopulationGroup", ds);
            return dataSet;
        }

        public DataSet GetFoodCategoryDictionary()
        {
            return GetFoodCategoryDictionary(null);
        }

        public DataSet GetFoodCategoryDictionary(DataSet ds)
        {
            if (ds == null)
            {
                ds = new DataSet();
            }
            
            string sql = @"Select * From FoodCategory";
            DataSet dataSet = this.SelectTable(sql, "FoodCategory", ds);
            return dataSet;
        }

        public DataSet GetFoodDictionary()
        {
            return GetFoodDictionary(null);
        }

        public DataSet GetFoodDictionary(DataSet ds)
        {
            if (ds == null)
            {
                ds = new DataSet();
            }

            // Only the identifying columns and food_nPart are read, and the table is named Food
            // rather than FoodNutrition, so code reading this DataSet must look it up as Food.
            string sql = @"Select food_uId, FoodCategory_iId, food_iIndex, food_sName, food_nPart From FoodNutrition";
            DataSet dataSet = this.SelectTable(sql, "Food", ds);
            return dataSet;
        }

        public DataSet GetFoodArrangementByChildId(Guid childId)
        {
            // Guid.ToString gives the hyphenated form, which SQL Server reads as a
            // uniqueidentifier literal. The left join keeps arrangements whose popg_iId matches no
            // PopulationGroup row, with popg_sName null.
            string sql = @"Select FA.*, PG.popg_sName From (Select * From FoodArrangement Where Chi_uId='" + childId.ToString() + @"') FA Left Outer Join PopulationGroup PG On FA.popg_iId = PG.popg_iId";
            DataSet dataSet = this.SelectTable(sql, "FoodArrangement");

            // FC1 is the food's own category and FC2 that category's parent, so each food-list row
            // carries sub- and main-category names; a food or category not found leaves those
            // columns null.
            sql = @"Select FL.*, F.FoodCategory_iId, F.food_iIndex, F.food_sName, FC1.FoodCategory_sName As subcategory_sName, FC2.FoodCategory_sName As maincategory_sName From (Select * From FoodList Where chi_uId='" + childId.ToString() + @"') FL Left Outer Join FoodNutrition F On FL.food_uId = F.food_uId Left Outer Join FoodCategory FC1 On F.FoodCategory_iId = FC1.FoodCategory_iId Left Outer Join FoodCategory FC2 On FC1.FoodCategory_iParentId = FC2.FoodCategory_iId";
            // Passing dataSet adds FoodList to the DataSet that already holds FoodArrangement, so
            // the result carries both tables for the child.
            return this.SelectTable(sql, "FoodList", dataSet);
        }

        public int AddFoodArrangement(DateTime inputDate, int populationId, int age, Guid childId, double? height, double? weight, byte? pal, byte days, string remark, out Guid id)
        {
            int result = 0;
            id = Guid.Empty;

            try
            {
                // FillSchema on a query that is never filled gives an empty table with the
                // FoodArrangement columns, types and key, so NewRow below has every column.
                DataTable dataTable = new DataTable("FoodArrangement");

                SqlCommand sqlCommand = (SqlCommand)this.Connection.CreateCommand();
                sqlCommand.CommandText = @"Select * From FoodArrangement";

                SqlDataAdapter sqlDataAdapter = new SqlDataAdapter(sqlCommand);
                sqlDataAdapter.FillSchema(dataTable, SchemaType.Mapped);

                // Attaching the builder to the adapter lets it generate, from the Select text, the
                // INSERT that Update runs for the added row.
                SqlCommandBuilder sqlCommandBuilder = new SqlCommandBuilder();
                sqlCommandBuilder.DataAdapter = sqlDataAdapter;

                // The key is made here, before the insert; if Update throws, id keeps this value
                // although no row was written and the result is 0.
                id = Guid.NewGuid();
                DataRow dataRow = dataTable.NewRow();
                dataRow["foodagt_uId"] = id;
                dataRow["chi_uId"] = childId;
                dataRow["popg_iId"] = populationId;
                dataRow["foodagt_iAge"] = age;
                dataRow["foodagt_dInputDate"] = inputDate;
                // Null arguments are stored as DBNull.Value so the column gets NULL; the cast to
                // object is needed because both branches of ?: must share one type.
                dataRow["foodagt_nHeight"] = ((height == null) ? DBNull.Value : (object)height);
                dataRow["foodagt_nWeight"] = ((weight == null) ? DBNull.Value : (object)weight);
                dataRow["foodagt_iPal"] = ((pal == null) ? (object)DBNull.Value : pal);
                dataRow["foodagt_iDays"] = days;
                dataRow["foodagt_sRemark"] = ((remark == null) ? DBNull.Value : (object)remark);
                dataRow["foodagt_dCreateDate"] = DateTime.Now;

                dataTable.Rows.Add(dataRow);

                // Update sends the single Added row and returns the rows affected, normally 1.
                result = sqlDataAdapter.Update(dataTable);
            }
            catch (Exception exception)
            {
                Console.Write("Add FoodArrangement to database occurred error: {0}", exception.Message);
            }

            return result;
        }

        public int UpdateFoodArrangement(DateTime inputDate, int populationId, int age, Guid childId, double? height, double? weight, byte? pal, byte days, string remark, Guid id)
        {
            int result = 0;

            try
            {
                DataTable dataTable = new DataTable("FoodArrangement");

                SqlCommand sqlCommand = (SqlCommand)this.Connection.CreateCommand();
                // Only the row with this id is loaded; the builder also reads this Select's
                // columns and the key that FillSchema loads to form the UPDATE.
                sqlCommand.CommandText = @"Select * From FoodArrangement Where foodagt_uId = @original_foodagt_uId";
                sqlCommand.Parameters.Add(new SqlParameter("@original_foodagt_uId", SqlDbType.UniqueIdentifier, 0, ParameterDirection.Input, false, 0, 0, "foodagt_uId", DataRowVersion.Current, null));
                sqlCommand.Parameters[0].Value = id;

                SqlDataAdapter sqlDataAdapter = new SqlDataAdapter(sqlCommand);
                sqlDataAdapter.FillSchema(dataTable, SchemaType.Mapped);
                sqlDataAdapter.Fill(dataTable);

                // An unknown id returns 0 with no further database work.
                if (dataTable.Rows.Count == 0)
                {
                    return result;
                }

                SqlCommandBuilder sqlCommandBuilder = new SqlCommandBuilder();
                sqlCommandBuilder.DataAdapter = sqlDataAdapter;

                // Changing the loaded row marks it Modified, so Update issues one UPDATE matched
                // on the row's original values.
                DataRow dataRow = dataTable.Rows[0];
                dataRow["chi_uId"] = childId;
                dataRow["popg_iId"] = populationId;
                dataRow["foodagt_iAge"] = age;

                dataRow["foodagt_dInputDate"] = inputDate;
                dataRow["foodagt_nHeight"] = ((height == null) ? DBNull.Value : (object)height);
                dataRow["foodagt_nWeight"] = ((weight == null) ? DBNull.Value : (object)weight);
                dataRow["foodagt_iPal"] = ((pal == null) ? (object)DBNull.Value : pal);
                dataRow["foodagt_iDays"] = days;
                dataRow["foodagt_sRemark"] = ((remark == null) ? DBNull.Value : (object)remark);
                // foodagt_dCreateDate is set to the current local time here as well as on insert.
                dataRow["foodagt_dCreateDate"] = DateTime.Now;

                result = sqlDataAdapter.Update(dataTable);
            }
            catch (Exception exception)
            {
                Console.Write("Update FoodArrangement to database occurred error: {0}", exception.Message);
            }

            return result;
        }

        public int DeleteFoodArrangement(Guid id)
        {
            int result = 0;

            try
            {
                // The adapter only holds the DELETE command; no DataTable is involved and the
                // command runs directly.
                SqlDataAdapter sqlDataAdapter = new SqlDataAdapter();

                sqlDataAdapter.DeleteCommand = (SqlCommand)this.Connection.CreateCommand();
                sqlDataAdapter.DeleteCommand.CommandText = @"Delete From FoodArrangement Where foodagt_uId = @original_foodagt_uId";
                sqlDataAdapter.DeleteCommand.Parameters.Add(new SqlParameter("@original_foodagt_uId", SqlDbType.UniqueIdentifier, 0, ParameterDirection.Input, false, 0, 0, "foodagt_uId", DataRowVersion.Current, null));
                sqlDataAdapter.DeleteCommand.Parameters[0].Value = id;

                // ExecuteNonQuery returns rows deleted: 1 for a matching id, 0 when none matches
                // or when the catch below runs.
                result = sqlDataAdapter.DeleteCommand.ExecuteNonQuery();
            }
            catch (Exception exception)
            {
                Console.Write("Delete FoodArrangement from database occurred error: {0}", exception.Message);
            }

            return result;
        }

        public int AddFoodListItem(Guid foodArrangementId, Guid foodId, Guid childId, double? foodPart, double? foodGram, out Guid id)
        {
            int result = 0;
            id = Guid.Empty;

            try
            {
                DataTable dataTable = new DataTable("FoodList");

                SqlCommand sqlCommand = (SqlCommand)this.Connection.CreateCommand();
                sqlCommand.CommandText = @"Select * From FoodList";

                SqlDataAdapter sqlDataAdapter = new SqlDataAdapter(sqlCommand);
                sqlDataAdapter.FillSchema(dataTable, SchemaType.Mapped);

                SqlCommandBuilder sqlCommandBuilder = new SqlCommandBuilder();
                sqlCommandBuilder.DataAdapter = sqlDataAdapter;

                // Same insert pattern as AddFoodArrangement: new key first, null amounts stored as
                // DBNull, one row pushed through the builder-made INSERT.
                id = Guid.NewGuid();
                DataRow dataRow = dataTable.NewRow();
                dataRow["foodlst_uId"] = id;
                dataRow["foodagt_uId"] = foodArrangementId;
                dataRow["food_uId"] = foodId;
                dataRow["chi_uId"] = childId;
                dataRow["foodlst_nPart"] = ((foodPart == null) ? DBNull.Value : (object)foodPart);
                dataRow["foodlst_nGram"] = ((foodGram == null) ? DBNull.Value : (object)foodGram);

                dataTable.Rows.Add(dataRow);

                result = sqlDataAdapter.Update(dataTable);
            }
            catch (Exception exception)
            {
                Console.Write("Add FoodListItem to database occurred error: {0}", exception.Message);
            }

            return result;
        }

        public int UpdateFoodListItem(Guid foodArrangementId, Guid foodId, Guid childId, double? foodPart, double? foodGram, Guid id)
        {
            int result = 0;

            try
            {
                DataTable dataTable = new DataTable("FoodList");

                SqlCommand sqlCommand = (SqlCommand)this.Connection.CreateCommand();
                sqlCommand.CommandText = @"Select * From FoodList Where foodlst_uId = @original_foodlst_uId";
                sqlCommand.Parameters.Add(new SqlParameter("@original_foodlst_uId", SqlDbType.UniqueIdentifier, 0, ParameterDirection.Input, false, 0, 0, "foodlst_uId", DataRowVersion.Current, null));
                sqlCommand.Parameters[0].Value = id;

                SqlDataAdapter sqlDataAdapter = new SqlDataAdapter(sqlCommand);
                sqlDataAdapter.FillSchema(dataTable, SchemaType.Mapped);
                sqlDataAdapter.Fill(dataTable);

                // An unknown foodlst_uId ends here with 0; otherwise every listed column of the
                // loaded row is overwritten.
                if (dataTable.Rows.Count == 0)
                {
                    return result;
                }

                SqlCommandBuilder sqlCommandBuilder = new SqlCommandBuilder();
                sqlCommandBuilder.DataAdapter = sqlDataAdapter;

                DataRow dataRow = dataTable.Rows[0];
                dataRow["foodagt_uId"] = foodArrangementId;
                dataRow["food_uId"] = foodId;
                dataRow["chi_uId"] = childId;
                dataRow["foodlst_nPart"] = ((foodPart == null) ? DBNull.Value : (object)foodPart);
                dataRow["foodlst_nGram"] = ((foodGram == null) ? DBNull.Value : (object)foodGram);
                
                result = sqlDataAdapter.Update(dataTable);
            }
            catch (Exception exception)
            {
                Console.Write("Update FoodListItem to database occurred error: {0}", exception.Message);
            }

            return result;
        }

        public int DeleteFoodListItem(Guid id)
        {
            int result = 0;

            try
            {
                SqlDataAdapter sqlDataAdapter = new SqlDataAdapter();

                sqlDataAdapter.DeleteCommand = (SqlCommand)this.Connection.CreateCommand();
                sqlDataAdapter.DeleteCommand.CommandText = @"Delete From FoodList Where foodlst_uId = @original_foodlst_uId";
                sqlDataAdapter.DeleteCommand.Parameters.Add(new SqlParameter("@original_foodlst_uId", SqlDbType.UniqueIdentifier, 0, ParameterDirection.Input, false, 0, 0, "foodlst_uId", DataRowVersion.Current, null));
                sqlDataAdapter.DeleteCommand.Parameters[0].Value = id;

                // 1 when the item existed, 0 when it did not or when the command failed.
                result = sqlDataAdapter.DeleteCommand.ExecuteNonQuery();
            }
            catch (Exception exception)
            {
                Console.Write("Delete FoodListItem from database occurred error: {0}", exception.Message);
            }

            return result;
        }

        public DataSet GetFoodNutrientsByFoodArrangementId(Guid foodArrangementId)
        {
            // The subquery picks the foods listed under this arrangement; a food listed twice
            // still yields one FoodNutrition row, since IN only tests membership.
            string sql = @"Select * From FoodNutrition Where food_uId in (Select food_uId From FoodList Where foodagt_uId = '" + foodArrangementId.ToString() + @"')";
            DataSet dataSet = this.SelectTable(sql, "FoodNutrition");
            return dataSet;
        }

        public DataSet GetFoodConvertReferenceByFoodCode(string codeGroupString)
        {
            // Each code becomes its own parameter, so quotes inside a code reach the server as
            // values. For "'A01', B02" the loop adds @food_sCode0 = A01 and @food_sCode1 = B02,
            // and the text becomes "... in (@food_sCode0, @food_sCode1)".
            List<string> codes = SplitCodeGroup(codeGroupString);
            SqlCommand sqlCommand = (SqlCommand)this.Connection.CreateCommand();
            string[] parameterNames = new string[codes.Count];
            for (int i = 0; i < codes.Count; i++)
            {
                parameterNames[i] = "@food_sCode" + i;
                sqlCommand.Parameters.AddWithValue(parameterNames[i], codes[i]);
            }

            // With no codes the IN list is empty; that query fails and lands in the catch below.
            sqlCommand.CommandText = @"Select * From FoodNutrition Where food_sCode in (" + string.Join(", ", parameterNames) + @")";
            DataSet dataSet = new DataSet();
            SqlDataAdapter sqlDataAdapter = new SqlDataAdapter(sqlCommand);
            // Like SelectTable, a failed query is only logged and leaves the DataSet without the
            // table.
            try
            {
                sqlDataAdapter.Fill(dataSet, "FoodNutrition");
            }
            catch (Exception ex)
            {
                Console.Write("Get data from database occurred error: {0}", ex.Message);
            }
            return dataSet;
        }

        /// <summary>
        /// Splits a comma-separated list of codes. An item may be wrapped in single quotes, where
        /// '' stands for one quote and anything after the closing quote up to the next comma is
        /// dropped; unquoted items are trimmed. For example "'A''B' , C ,'D'" gives A'B, C and D. A
        /// null or blank string gives an empty list, "A,,B" keeps an empty middle item, and a
        /// trailing comma adds nothing.
        /// </summary>
        private static List<string> SplitCodeGroup(string codeGroupString)
        {
            List<string> codes = new List<string>();
            string text = codeGroupString ?? string.Empty;
            int i = 0;
            while (i < text.Length)
            {
                while (i < text.Length && char.IsWhiteSpace(text[i])) i++;
                // Reaching the end after skipping spaces means only whitespace was left, so no
                // item is added.
                if (i >= text.Length) break;
                int start = i;
                StringBuilder code = new StringBuilder();
                if (text[i] == '\'')
                {
                    i++;
                    while (i < text.Length)
                    {
                        // Inside quotes a doubled quote is one literal quote and a single quote
                        // ends the item; an unclosed quote takes the rest of the string.
                        if (text[i] == '\'' && i + 1 < text.Length && text[i + 1] == '\'') { code.Append('\''); i += 2; continue; }
                        if (text[i] == '\'') { i++; break; }
                        code.Append(text[i++]);
                    }
                    while (i < text.Length && text[i] != ',') i++;
                    codes.Add(code.ToString());
                }
                else
                {
                    while (i < text.Length && text[i] != ',') i++;
                    codes.Add(text.Substring(start, i - start).Trim());
                }
                // Steps over the comma that ended the item; at the end of the string this just
                // ends the loop.
                i++;
            }
            return codes;
        }

        public DataSet GetFoodsByNutrient(string fieldName, string sortDirection, int count)
        {
            // The column name is wrapped in brackets with any ] doubled, so Energy becomes
            // [Energy] and a]b becomes [a]]b]; a null name gives [].
            string orderField = "[" + (fieldName ?? string.Empty).Replace("]", "]]") + "]";
            // Only Desc, in any letter case and with spaces trimmed, sorts descending; null or any
            // other text sorts ascending.
            string orderDirection = (sortDirection != null && sortDirection.Trim().Equals("Desc", StringComparison.OrdinalIgnoreCase)) ? "Desc" : "Asc";
            // Top is applied inside the subquery, so count limits the sorted foods before the
            // joins add the sub- and main-category names.
            string sql = @"Select FN.*, FC1.FoodCategory_sName As SubCategory_sName, FC2.FoodCategory_sName As MainCategory_sName  From (Select Top " + count.ToString() + @" * From FoodNutrition Order By " + orderField + @" " + orderDirection + @") FN  Left Outer Join FoodCategory FC1 On FN.FoodCategory_iId = FC1.FoodCategory_iId Left Outer Join FoodCategory FC2 On FC1.FoodCategory_iParentId = FC2.FoodCategory_iId";
            DataSet dataSet = this.SelectTable(sql, "FoodNutrition");
            return dataSet;
        }

        public DataSet GetFoodsByFoodCategoryId(int foodCategoryId)
        {
            // Only foods filed directly under this category id are returned, not those of its
            // child categories, ordered by food_iIndex.
            string sql = @"Select FN.*, FC1.FoodCategory_sName As SubCategory_sName, FC2.FoodCategory_sName As MainCategory_sName  From (Select * From FoodNutrition Where FoodCategory_iId = " + foodCategoryId + @") FN Left Outer Join FoodCategory FC1 On FN.FoodCategory_iId = FC1.FoodCategory_iId Left Outer Join FoodCategory FC2 On FC1.FoodCategory_iParentId = FC2.FoodCategory_iId Order By FN.Food_iIndex";
            DataSet dataSet = this.SelectTable(sql, "FoodNutrition");
            return dataSet;
        }

        public DataSet GetFoodsByFoodName(string foodName)
        {
            // Doubling single quotes keeps a name such as it's inside the string literal; a null
            // name throws NullReferenceException here.
            foodName = foodName.Replace("'", "''");
            // The Like pattern matches the text anywhere in food_sName, and % or _ in the name act
            // as wildcards; results are ordered by category, then index.
            string sql = @"Select FN.*, FC1.FoodCategory_sName As SubCategory_sName, FC2.FoodCategory_sName As MainCategory_sName  From (Select * From FoodNutrition Where food_sName Like '%" + foodName + @"%') FN Left Outer Join FoodCategory FC1 On FN.FoodCategory_iId = FC1.FoodCategory_iId Left Outer Join FoodCategory FC2 On FC1.FoodCategory_iParentId = FC2.FoodCategory_iId Order By FN.FoodCategory_iId, FN.food_iIndex";
            DataSet dataSet = this.SelectTable(sql, "FoodNutrition");
            return dataSet;
        }



        public int AddFood(string foodName, int foodCategoryId, byte foodIsSystem, double? foodPart, double? water, double? energy, double? energy_kj,
                           double? protein, double? fat, double? carbohydra,
                           double? fiber, double? cholesterol, double? ash, double? vita, double? carotene, double? thiamin, double? riboflavin, double? niacin,
                           double? vitc, double? vite, double? ca, double? p, double? k, double? na, double? mg, double? fe,
                           double? zn, double? se, double? cu, double? mn, string remark, out Guid id, out int index)
        {
            int result = 0;
            id = Guid.Empty;
            index = 1;

            // This method opens its own connection, and the finally block closes it on every path,
            // including exceptions.
            SqlConnection connection = new SqlConnection();
            try
            {
                connection.ConnectionString = this.ConnectionString;
                connection.Open();

                string sql = @"Select Max(food_iIndex) From FoodNutrition Where FoodCategory_iId=" + foodCategoryId;
                SqlCommand sqlCommand = connection.CreateCommand();
                sqlCommand.CommandText = sql;
                // Max over no rows still returns one row holding DBNull, so an empty category
                // keeps index 1; a category whose largest food_iIndex is 7 gives the new food 8.
                object returnValue = sqlCommand.ExecuteScalar();
                if (returnValue != DBNull.Value)
                {
                    index = (int)returnValue + 1;
                }

                DataTable dataTable = new DataTable("FoodNutrition");

                SqlCommand innerSqlCommand = connection.CreateCommand();
                innerSqlCommand.CommandText = @"Select * From FoodNutrition";

                SqlDataAdapter sqlDataAdapter = new SqlDataAdapter(innerSqlCommand);
                // Schema-only table and command builder as in AddFoodArrangement, but on this
                // method's own connection.
                sqlDataAdapter.FillSchema(dataTable, SchemaType.Mapped);

                SqlCommandBuilder sqlCommandBuilder = new SqlCommandBuilder();
                sqlCommandBuilder.DataAdapter = sqlDataAdapter;

                // id and index are both set before the insert, so after a failed Update they hold
                // values for a row that was never written while the result is 0.
                id = Guid.NewGuid();
                DataRow dataRow = dataTable.NewRow();
                dataRow["food_uId"] = id;
                dataRow["FoodCategory_iId"] = foodCategoryId;
                dataRow["food_iIndex"] = index;
                dataRow["food_iSystem"] = foodIsSystem;
                dataRow["food_sName"] = foodName;
                dataRow["food_nPart"] = foodPart == null ? DBNull.Value : (object)foodPart;
                dataRow["Water"] = water == null ? DBNull.Value : (object)water;
                dataRow["Energy"] = energy == null ? DBNull.Value : (object)energy;
                dataRow["Energy_KJ"] = energy_kj == null ? DBNull.Value : (object)energy_kj;
                dataRow["Protein"] = protein == null ? DBNull.Value : (object)protein;
                dataRow["Fat"] = fat == null ? DBNull.Value : (object)fat;
                dataRow["Carbohydra"] = carbohydra == null ? DBNull.Value : (object)carbohydra;

                dataRow["Fiber"] = fiber == null ? DBNull.Value : (object)fiber;
                dataRow["Cholesterol"] = cholesterol == null ? DBNull.Value : (object)cholesterol;
                dataRow["Ash"] = ash == null ? DBNull.Value : (object)ash;
                dataRow["Vita"] = vita == null ? DBNull.Value : (object)vita;
                dataRow["Carotene"] = carotene == null ? DBNull.Value : (object)carotene;
                dataRow["Thiamin"] = thiamin == null ? DBNull.Value : (object)thiamin;
                dataRow["Riboflavin"] = riboflavin == null ? DBNull.Value : (object)riboflavin;
                dataRow["Niacin"] = niacin == null ? DBNull.Value : (object)niacin;

                dataRow["Vitc"] = vitc == null ? DBNull.Value : (object)vitc;
                dataRow["Vite"] = vite == null ? DBNull.Value : (object)vite;
                dataRow["Ca"] = ca == null ? DBNull.Value : (object)ca;
                dataRow["P"] = p == null ? DBNull.Value : (object)p;
                dataRow["K"] = k == null ? DBNull.Value : (object)k;
                dataRow["Na"] = na == null ? DBNull.Value : (object)na;
                dataRow["Mg"] = mg == null ? DBNull.Value : (object)mg;
                dataRow["Fe"] = fe == null ? DBNull.Value : (object)fe;

                dataRow["Zn"] = zn == null ? DBNull.Value : (object)zn;
                dataRow["Se"] = se == null ? DBNull.Value : (object)se;
                dataRow["Cu"] = cu == null ? DBNull.Value : (object)cu;
                dataRow["Mn"] = mn == null ? DBNull.Value : (object)mn;

                // food_dLastModifyDate is stamped with local time on each insert and update.
                dataRow["food_dLastModifyDate"] = DateTime.Now;

                dataTable.Rows.Add(dataRow);

                result = sqlDataAdapter.Update(dataTable);
            }
            catch (Exception exception)
            {
                Console.Write("Add Food to database occurred error: {0}", exception.Message);
            }
            finally
            {
                connection.Close();
            }

            return result;
        }

        public int UpdateFood(string foodName, int foodCategoryId, byte foodIsSystem, double? foodPart, double? water, double? energy, double? energy_kj,
            double? protein, double? fat, double? carbohydra,
            double? fiber, double? cholesterol, double? ash, double? vita, double? carotene, double? thiamin, double? riboflavin, double? niacin,
            double? vitc, double? vite, double? ca, double? p, double? k, double? na, double? mg, double? fe,
            double? zn, double? se, double? cu, double? mn, string remark, Guid id, out int index)
        {
            bool needGenerate = true;
            int result = 0;
            index = 1;

            SqlConnection connection = new SqlConnection();
            try
            {
                connection.ConnectionString = this.ConnectionString;
                connection.Open();

                // This finds the food's current index only while it stays in the requested
                // category; ExecuteScalar returns null when no row matches, hence the null test.
                string sql = @"Select food_iIndex From FoodNutrition Where food_uId='" + id.ToString() + @"' And FoodCategory_iId=" + foodCategoryId + "";
                SqlCommand sqlCommand = connection.CreateCommand();
                sqlCommand.CommandText = sql;
                object returnValue = sqlCommand.ExecuteScalar();
                if (returnValue != null && returnValue != DBNull.Value)
                {
                    needGenerate = false;
                    index = (int)returnValue;
                }

                // A food moving to another category, or an id not found, gets the next index
                // there: moving into a category whose largest index is 12 gives 13, and an empty
                // category gives 1.
                if (needGenerate)
                {
                    sql = @"Select Max(food_iIndex) From FoodNutrition Where FoodCategory_iId=" + foodCategoryId;
                    // The first command is reused with new text; it holds no parameters, so
                    // nothing carries over from the first query.
                    sqlCommand.CommandText = sql;
                    returnValue = sqlCommand.ExecuteScalar();
                    if (returnValue != DBNull.Value)
                    {
                        index = (int)returnValue + 1;
                    }
                }

                DataTable dataTable = new DataTable("FoodNutrition");

                SqlCommand innerSqlCommand = connection.CreateCommand();
                innerSqlCommand.CommandText = @"Select * From FoodNutrition Where food_uId = @original_food_uId";
                innerSqlCommand.Parameters.Add(new SqlParameter("@original_food_uId", SqlDbType.UniqueIdentifier, 0, ParameterDirection.Input, false, 0, 0, "food_uId", DataRowVersion.Current, null));
                innerSqlCommand.Parameters[0].Value = id;

                SqlDataAdapter sqlDataAdapter = new SqlDataAdapter(innerSqlCommand);
                sqlDataAdapter.FillSchema(dataTable, SchemaType.Mapped);
                sqlDataAdapter.Fill(dataTable);

                // An id with no row returns 0; the return still runs the finally block, so the
                // connection is closed.
                if (dataTable.Rows.Count == 0)
                {
                    return result;
                }

                SqlCommandBuilder sqlCommandBuilder = new SqlCommandBuilder();
                sqlCommandBuilder.DataAdapter = sqlDataAdapter;

                // Every column is overwritten, including food_iSystem and the name, so callers
                // must pass full values, not only the changed ones.
                DataRow dataRow = dataTable.Rows[0];
                dataRow["FoodCategory_iId"] = foodCategoryId;
                dataRow["food_iIndex"] = index;
                dataRow["food_iSystem"] = foodIsSystem;
                dataRow["food_sName"] = foodName;
                dataRow["food_nPart"] = foodPart == null ? DBNull.Value : (object)foodPart;
                dataRow["Water"] = water == null ? DBNull.Value : (object)water;
                dataRow["Energy"] = energy == null ? DBNull.Value : (object)energy;
                dataRow["Energy_KJ"] = energy_kj == null ? DBNull.Value : (object)energy_kj;
                dataRow["Protein"] = protein == null ? DBNull.Value : (object)protein;
                dataRow["Fat"] = fat == null ? DBNull.Value : (object)fat;
                dataRow["Carbohydra"] = carbohydra == null ? DBNull.Value : (object)carbohydra;

                dataRow["Fiber"] = fiber == null ? DBNull.Value : (object)fiber;
                dataRow["Cholesterol"] = cholesterol == null ? DBNull.Value : (object)cholesterol;
                dataRow["Ash"] = ash == null ? DBNull.Value : (object)ash;
                dataRow["Vita"] = vita == null ? DBNull.Value : (object)vita;
                dataRow["Carotene"] = carotene == null ? DBNull.Value : (object)carotene;
                dataRow["Thiamin"] = thiamin == null ? DBNull.Value : (object)thiamin;
                dataRow["Riboflavin"] = riboflavin == null ? DBNull.Value : (object)riboflavin;
                dataRow["Niacin"] = niacin == null ? DBNull.Value : (object)niacin;

                dataRow["Vitc"] = vitc == null ? DBNull.Value : (object)vitc;
                dataRow["Vite"] = vite == null ? DBNull.Value : (object)vite;
                dataRow["Ca"] = ca == null ? DBNull.Value : (object)ca;
                dataRow["P"] = p == null ? DBNull.Value : (object)p;
                dataRow["K"] = k == null ? DBNull.Value : (object)k;
                dataRow["Na"] = na == null ? DBNull.Value : (object)na;
                dataRow["Mg"] = mg == null ? DBNull.Value : (object)mg;
                dataRow["Fe"] = fe == null ? DBNull.Value : (object)fe;

                dataRow["Zn"] = zn == null ? DBNull.Value : (object)zn;
                dataRow["Se"] = se == null ? DBNull.Value : (object)se;
                dataRow["Cu"] = cu == null ? DBNull.Value : (object)cu;
                dataRow["Mn"] = mn == null ? DBNull.Value : (object)mn;

                dataRow["food_dLastModifyDate"] = DateTime.Now;

                result = sqlDataAdapter.Update(dataTable);
            }
            catch (Exception exception)
            {
                Console.Write("Update Food to database occurred error: {0}", exception.Message);
            }
            finally
            {
                connection.Close();
            }

            return result;
        }

        public int DeleteFood(Guid id)
        {
            int result = 0;

            SqlConnection connection = new SqlConnection();
            try
            {
                connection.ConnectionString = this.ConnectionString;
                connection.Open();

                SqlDataAdapter sqlDataAdapter = new SqlDataAdapter();
                sqlDataAdapter.DeleteCommand = connection.CreateCommand();
                sqlDataAdapter.DeleteCommand.CommandText = @"Delete From FoodNutrition Where food_uId = @original_food_uId";
                sqlDataAdapter.DeleteCommand.Parameters.Add(new SqlParameter("@original_food_uId", SqlDbType.UniqueIdentifier, 0, ParameterDirection.Input, false, 0, 0, "food_uId", DataRowVersion.Current, null));
                sqlDataAdapter.DeleteCommand.Parameters[0].Value = id;

                // Returns 1 when the food row existed, 0 when it did not or on error; only the
                // FoodNutrition row is deleted, and FoodList rows naming this food_uId are left as
                // they are.
                result = sqlDataAdapter.DeleteCommand.ExecuteNonQuery();
            }
            catch (Exception exception)
            {
                Console.Write("Delete Food from database occurred error: {0}", exception.Message);
            }
            finally
            {
                connection.Close();
            }

            return result;
        }
    }
}
