/*
 * Loads a food dictionary of population groups, food categories and foods into one DataSet on a
 * thread-pool thread, then serves filtered, sorted DataViews of it. LoadData queues the load and
 * marks the model Fetching. The worker chains three DAL calls and posts Valid or Invalid back to
 * the dispatcher. The view and path getters return null or an empty path until State is Valid and
 * the needed table exists, so callers should wait for Valid before asking.
 */
using System;
using System.Data;
using System.Threading;
using System.Windows.Threading;

namespace Cyriza.WinApp.GrowthCurve
{
    /// <summary>
    /// 食物数据字典
    /// </summary>
    public class FoodDictionaryModel : DataModel
    {
        
		/// <summary>
		/// Replaced on the worker thread by each DAL call in turn. Readers on other threads rely on
		/// State turning Valid only after all three calls have finished.
		/// </summary>
		private DataSet _dictionary;
        private IFoodDAL _foodDAL;

        public FoodDictionaryModel(IFoodDAL foodDAL)
        {
            _foodDAL = foodDAL;
        }

        /// <summary>
        /// 获取儿童人群对应的食物分类
        /// </summary>
        /// <returns></returns>
        public DataView GetChildPopulationGroupView()
        {
            // Returns null rather than an empty view when the dictionary is not loaded, so callers
            // must check for null.
            if (State != ModelState.Valid || _dictionary == null || _dictionary.Tables["PopulationGroup"] == null)
            {
                return null;
            }
            DataView dataView = new DataView(_dictionary.Tables["PopulationGroup"]);
            // Child groups are the rows whose parent id is 10. The mother lookup below uses parent
            // 20 in the same way.
            dataView.RowFilter = "popg_iParentId = 10";
            dataView.Sort = "popg_iId";
            // CurrentRows shows the current version of unchanged, added and modified rows and
            // leaves deleted rows out.
            dataView.RowStateFilter = DataViewRowState.CurrentRows;
            return dataView;
        }

        /// <summary>
        /// 获取妇女人群对应的食物分类
        /// </summary>
        /// <returns></returns>
        public DataView GetMotherPopulationGroupView()
        {
            if (State != ModelState.Valid || _dictionary == null || _dictionary.Tables["PopulationGroup"] == null)
            {
                return null;
            }
            DataView dataView = new DataView(_dictionary.Tables["PopulationGroup"]);
            dataView.RowFilter = "popg_iParentId = 20";
            dataView.Sort = "popg_iId";
            dataView.RowStateFilter = DataViewRowState.CurrentRows;
            return dataView;
        }

        /// <summary>
        /// 获取主分类
        /// </summary>
        /// <returns></returns>
        public DataView GetMainCategoryView()
        {
            if (State != ModelState.Valid || _dictionary == null || _dictionary.Tables["FoodCategory"] == null)
            {
                return null;
            }
            DataView dataView = new DataView(_dictionary.Tables["FoodCategory"]);
            // Categories with parent id 0 are the top level, and their ids are the parents used by
            // GetSubCategoryView.
            dataView.RowFilter = "FoodCategory_iParentId = 0";
            dataView.Sort = "FoodCategory_iId";
            dataView.RowStateFilter = DataViewRowState.CurrentRows;
            return dataView;
        }

        /// <summary>
        /// 获取子分类
        /// </summary>
        /// <param name="mainCategoryId"></param>
        /// <returns></returns>
        public DataView GetSubCategoryView(int mainCategoryId)
        {
            if (State != ModelState.Valid || _dictionary == null || _dictionary.Tables["FoodCategory"] == null)
            {
                return null;
            }
            DataView dataView = new DataView(_dictionary.Tables["FoodCategory"]);
            // The filter is built from an int, so it is always a plain numeric comparison.
            dataView.RowFilter = "FoodCategory_iParentId = " + mainCategoryId.ToString();
            dataView.Sort = "FoodCategory_iId";
            dataView.RowStateFilter = DataViewRowState.CurrentRows;
            return dataView;
        }

        /// <summary>
        /// 获取分类对应的食物list
        /// </summary>
        /// <param name="subCategoryId"></param>
        /// <returns></returns>
        public DataView GetFoodView(int subCategoryId)
        {
            if (State != ModelState.Valid || _dictionary == null || _dictionary.Tables["Food"] == null)
            {
                return null;
            }
            DataView dataView = new DataView(_dictionary.Tables["Food"]);
            dataView.RowFilter = "FoodCategory_iId = " + subCategoryId.ToString();
            dataView.Sort = "Food_iIndex";
            dataView.RowStateFilter = DataViewRowState.CurrentRows;
            return dataView;
        }

        public string GetCategoryPath(int subCategoryId)
        {
            string categoryPath = "";

            if (State != ModelState.Valid || _dictionary == null || _dictionary.Tables["FoodCategory"] == null)
            { 
                return categoryPath; 
            }

            // The main category id is taken as the first two digits of the sub-category's decimal
            // text. For example, sub-category 1203 gives main category 12.
            string MainCategoryId = subCategoryId.ToString().Substring(0, 2);
            DataView dataView = new DataView(_dictionary.Tables["FoodCategory"]);
            // Both rows are matched and sorted by id. The smaller main id therefore comes first,
            // giving "MainName/SubName", as with 12 before 1203.
            dataView.RowFilter = "FoodCategory_iId = " + MainCategoryId + " Or FoodCategory_iId = " + subCategoryId.ToString();
            dataView.Sort = "FoodCategory_iId";
            dataView.RowStateFilter = DataViewRowState.CurrentRows;

            for (int i = 0; i < dataView.Count; i++)
            {
                object objCategoryName = dataView[i]["FoodCategory_sName"];

                // The slash goes only between names. A single matching row gives its name alone,
                // and no match gives "".
                if (categoryPath != "")
                {
                    categoryPath += "/";
                }
                // A DBNull name adds nothing, but a separator may still appear before it.
                categoryPath += (objCategoryName != System.Convert.DBNull) ? objCategoryName.ToString() : "";
            }
            return categoryPath;
        }

        /// <summary>
        /// 根据FoodId获取food_nPart
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public double? GetFoodPartByFoodId(Guid id)
        {
            double? foodPart = null;
            // Guid.Empty returns null without touching the dictionary.
            if (id == Guid.Empty)
            {
                return foodPart;
            }
            DataView dataView = new DataView(_dictionary.Tables["Food"]);
            // The food id column is compared with the Guid's default text form.
            dataView.RowFilter = "food_uId='" + id.ToString() + "'";
            dataView.RowStateFilter = DataViewRowState.CurrentRows;
            if (dataView.Count > 0)
            {
                object obj = dataView[0]["food_nPart"];
                // Only the first matching row is read, and a DBNull part value becomes null.
                foodPart = (obj == Convert.DBNull) ? null : (double?)obj;
            }
            return foodPart;
        }

        public void LoadData()
        {
            // Fetching is set only when queuing succeeds, so a failed queue leaves State
            // unchanged.
            if (ThreadPool.QueueUserWorkItem(new WaitCallback(LoadDataCallback)))
            {
                State = ModelState.Fetching;
            }
        }

        private void LoadDataCallback(object state)
        {
            // Each call receives the DataSet from the previous one and returns the DataSet to
            // keep, adding its own table.
            _dictionary = _foodDAL.GetPopulationGroupDictionary();
            _dictionary = _foodDAL.GetFoodCategoryDictionary(_dictionary);
            _dictionary = _foodDAL.GetFoodDictionary(_dictionary);

            // The model becomes Valid only when all three tables are present, and Invalid
            // otherwise. The getters test the same table names.
            if (_dictionary.Tables["PopulationGroup"] != null && _dictionary.Tables["FoodCategory"] != null && _dictionary.Tables["Food"] != null)
            {
                // The state change is posted at ApplicationIdle to the model's dispatcher rather
                // than set from the worker thread.
                Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new ThreadStart(
                    delegate()
                    {
                        State = ModelState.Valid;
                    }));
            }
            else
            {
                Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new ThreadStart(
                    delegate()
                    {
                        State = ModelState.Invalid;
                    }));
            }
        }
    }
}
