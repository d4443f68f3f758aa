/*
 * Keeps a child's food arrangements, each with its own list of food items, in a collection model
 * and mirrors adds, updates and deletes to the store through IFoodDAL. Each write method opens the
 * DAL connection, makes its calls, closes the connection and returns the count from the
 * arrangement-level call. Loading runs the DAL query on a thread-pool thread, then builds the
 * models on the Dispatcher at idle priority. If a newer load has started by then, the older result
 * is thrown away. State moves to Fetching while a load is queued, then to Valid or Invalid.
 */
using System;
using System.Windows;
using System.Collections.Generic;
using System.Data;
using System.Threading;


namespace Cyriza.WinApp.GrowthCurve
{
    public class FoodListModel : DataCollectionModel<FoodListItemModel>
    {
        public FoodListModel()
        { }
    }

    public class FoodArrangementCollectionModel : DataCollectionModel<FoodArrangementModel>
    {
        private IFoodDAL _foodDAL;
        /// <summary>
        /// State object of the most recent LoadFoodArrangements call. Callbacks compare against it
        /// by reference, so only the newest load fills the collection.
        /// </summary>
        private StateObject _lastLoadState;

        public FoodArrangementCollectionModel(IFoodDAL foodDAL)
        {
            _foodDAL = foodDAL;
        }

        /// <summary>
        /// The header is inserted first to obtain the new arrangement ID, then each food item is
        /// inserted under that ID. Example: a header result of 1 with three foods makes four
        /// inserts; a result of 0 inserts no foods and leaves the model out of the collection.
        /// </summary>
        public int AddFoodArrangement(FoodArrangementModel foodArrangement)
        {
            int rs = 0;

            Guid foodArrangementId = Guid.Empty;
            Guid foodListId = Guid.Empty;
      
            _foodDAL.OpenConnection();

            rs = _foodDAL.AddFoodArrangement(foodArrangement.InputDate, foodArrangement.PopulationID,
                foodArrangement.Age, foodArrangement.ChildID, foodArrangement.Height, foodArrangement.Weight,
                foodArrangement.PAL, foodArrangement.Days, foodArrangement.Remark, out foodArrangementId);

            if (rs > 0)
            {
                foreach (FoodListItemModel food in foodArrangement.FoodList)
                {
                    _foodDAL.AddFoodListItem(foodArrangementId, food.FoodID, foodArrangement.ChildID,
                        food.FoodPart, food.FoodGram, out foodListId);

                    // The store-assigned item ID replaces whatever ID the item model held, so
                    // later updates address the stored row.
                    food.ID = foodListId;
                }

                // ID and Valid state are set only after every item insert, just before the model
                // joins the collection.
                foodArrangement.ID = foodArrangementId;
                foodArrangement.State = ModelState.Valid;

                Add(foodArrangement);
            }

            _foodDAL.CloseConnection();

            return rs;
        }

        public int UpdateFoodArrangement(FoodArrangementModel foodArrangement)
        {
            int rs = 0;

            Guid foodListId = Guid.Empty;
            
            _foodDAL.OpenConnection();

            // The arrangement is matched by foodArrangement.ID. The item steps below run whatever
            // this call returns, and rs reports only the header update.
            rs = _foodDAL.UpdateFoodArrangement(foodArrangement.InputDate, foodArrangement.PopulationID,
                foodArrangement.Age, foodArrangement.ChildID, foodArrangement.Height, foodArrangement.Weight,
                foodArrangement.PAL, foodArrangement.Days, foodArrangement.Remark, foodArrangement.ID);

            // 删除食物餐次里的食物
            List<Guid> temp = foodArrangement.GetDeletedFoodIds();
            // Removed items are deleted before the list is walked, so an ID dropped from FoodList
            // does not stay in the store.
            foreach (Guid id in temp)
            {
                _foodDAL.DeleteFoodListItem(id);
            }

            // 新增或修改食物餐次里的食物
            temp = foodArrangement.GetNewFoodIds();
            // Items whose IDs appear in GetNewFoodIds are inserted and get their store IDs; every
            // other item is updated in place by its existing ID.
            foreach (FoodListItemModel food in foodArrangement.FoodList)
            {
                if (temp.Contains(food.ID))
                {
                    _foodDAL.AddFoodListItem(foodArrangement.ID, food.FoodID, foodArrangement.ChildID,
                        food.FoodPart, food.FoodGram, out foodListId);

                    food.ID = foodListId;
                }
                else
                {
                    _foodDAL.UpdateFoodListItem(foodArrangement.ID, food.FoodID, foodArrangement.ChildID,
                        food.FoodPart, food.FoodGram, food.ID);
                }
            }

            _foodDAL.CloseConnection();

            return rs;
        }

        public int DeleteFoodArrangement(FoodArrangementModel foodArrangement)
        {
            int rs = 0;

            _foodDAL.OpenConnection();
            
            // Only the arrangement row is deleted through the DAL here. The model leaves the
            // collection only when the count is positive.
            rs = _foodDAL.DeleteFoodArrangement(foodArrangement.ID);

            if (rs > 0)
            {
                Remove(foodArrangement);
            }

            _foodDAL.CloseConnection();

            return rs;
        }

        public void LoadFoodArrangements(Guid childId)
        {
            // The old items are cleared at once, before the background query starts.
            Clear();

            // A fresh object on every call gives each load its own identity for the staleness
            // check in the callback.
            StateObject so = new StateObject();
            so.childId = childId;
            _lastLoadState = so;
           
            //请求后台线程加载食物安排记录
            if (ThreadPool.QueueUserWorkItem(LoadFoodArrangementsCallback, so))
            {
                State = ModelState.Fetching;
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread. Both tables must be present in the returned DataSet,
        /// looked up by the names "FoodArrangement" and "FoodList"; if either is missing, State
        /// becomes Invalid.
        /// </summary>
        private void LoadFoodArrangementsCallback(object state)
        {
            StateObject so = state as StateObject;            
            DataSet ds = _foodDAL.GetFoodArrangementByChildId(so.childId);
            
            DataTable foodArrangementTable = ds.Tables["FoodArrangement"];
            DataTable foodlistTable = ds.Tables["FoodList"];

            if (foodArrangementTable != null && foodlistTable != null)
            {
                // Collection changes and State updates are posted to the Dispatcher at
                // ApplicationIdle instead of being made on the pool thread.
                Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle,
                new ThreadStart(delegate()
                {
                    // Records of a load that a later LoadFoodArrangements has replaced are
                    // dropped.
                    if (so != _lastLoadState) return;
                    for (int i = 0; i < foodArrangementTable.Rows.Count; i++)
                    {
                        DataRow row = foodArrangementTable.Rows[i];

                        FoodArrangementModel foodArrangement = new FoodArrangementModel();

                        foodArrangement.ID = (Guid)row["foodagt_uId"];
                        foodArrangement.ChildID = (Guid)row["chi_uId"];
                        foodArrangement.PopulationID = (int)row["popg_iId"];
                        // Example: a main group of A and a row name of B give the display text
                        // "A/B".
                        foodArrangement.PopulationName = FoodHelper.GetPopulationMainGroup(foodArrangement.PopulationID) + "/"
                            + (string)row["popg_sName"];
                        foodArrangement.Age = (int)row["foodagt_iAge"];
                        foodArrangement.InputDate = (DateTime)row["foodagt_dInputDate"];
                        // Height, Weight, PAL and Remark accept DBNull as null. Days and the other
                        // columns are cast directly and need a value.
                        foodArrangement.Height = row["foodagt_nHeight"] != DBNull.Value ? (double?)row["foodagt_nHeight"] : null;
                        foodArrangement.Weight = row["foodagt_nWeight"] != DBNull.Value ? (double?)row["foodagt_nWeight"] : null;
                        foodArrangement.PAL = row["foodagt_iPal"] != DBNull.Value ? (byte?)row["foodagt_iPal"] : null;
                        foodArrangement.Days = (byte)row["foodagt_iDays"];
                        foodArrangement.Remark = row["foodagt_sRemark"] == DBNull.Value ? null : (string)row["foodagt_sRemark"];

                        // One view per arrangement selects its food rows. Example: an ID is quoted
                        // into a filter string such as foodagt_uId = '<guid>'.
                        DataView foodView = new DataView(foodlistTable);

                        foodView.RowFilter = "foodagt_uId = '" + foodArrangement.ID.ToString() + "'";
                        // CurrentRows leaves out deleted rows, and the sort orders items by
                        // category and then by food index inside each category.
                        foodView.RowStateFilter = DataViewRowState.CurrentRows;
                        foodView.Sort = "FoodCategory_iId, food_iIndex";
                        
                        for (int j = 0; j < foodView.Count; j++)
                        {
                            DataRowView food = foodView[j];

                            FoodListItemModel foodItem = new FoodListItemModel();

                            foodItem.ID = (Guid)food["foodlst_uId"];
                            foodItem.FoodID = (Guid)food["food_uId"];
                            foodItem.CategoryID = (int)food["FoodCategory_iId"];
                            // Joins the main and sub category names, for example "A/B".
                            foodItem.CategoryPath = String.Format("{0}/{1}", food["maincategory_sName"], food["subcategory_sName"]);
                            foodItem.FoodIndex = (int)food["food_iIndex"];
                            foodItem.FoodName = (string)food["food_sName"];
                            foodItem.FoodPart = food["foodlst_nPart"] == DBNull.Value ? null : (double?)food["foodlst_nPart"];
                            foodItem.FoodGram = food["foodlst_nGram"] == DBNull.Value ? null : (double?)food["foodlst_nGram"];

                            foodArrangement.FoodList.Add(foodItem);
                        }

                        foodArrangement.State = ModelState.Valid;

                        Add(foodArrangement);
                    }

                    // State turns Valid only after every arrangement has been added.
                    State = ModelState.Valid;
                }));
            }
            else
            {
                Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle,
                new ThreadStart(delegate()
                {
                    State = ModelState.Invalid;
                }));
            }
        }

        /// <summary>
        /// Only object identity matters for the staleness check; childId carries the query argument
        /// to the pool thread.
        /// </summary>
        private class StateObject
        {
            public Guid childId;
        }
    }
}
