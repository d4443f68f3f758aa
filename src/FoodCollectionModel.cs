/*
 * Holds the food list shown for a nutrient search and keeps it in step with the data layer. Add,
 * update and delete first call IFoodDAL and change the collection only when it reports a positive
 * result. LoadData clears the list, records the search in _lastLoadState and queues the query on
 * the thread pool. LoadDataCallback runs the query matching the search mode, maps each row to a
 * FoodModel off the UI thread, and then sends the finished list through the Dispatcher. Only the
 * most recent load may fill the list and set State to Valid.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Data;
using System.Windows.Threading;

namespace Cyriza.WinApp.GrowthCurve
{
    public class FoodCollectionModel : DataCollectionModel<FoodModel>
    {
        /// <summary>
        /// Carries one search request to the worker thread; its identity also serves as the token
        /// that marks the latest load.
        /// </summary>
        private class StateObject
        {
            public NutrientsSearchMode mode;
            public NutrientsSortName sortName;
            public NutrientsSortDirection sortDirection;
            public int foodCategoryId;
            public string foodName;
        }
        private IFoodDAL _foodDAL;
        /// <summary>
        /// Written only in LoadData and read in the dispatcher callback, both on the UI thread, so
        /// the staleness check needs no lock.
        /// </summary>
        private StateObject _lastLoadState;
        public FoodCollectionModel(IFoodDAL foodDAL)
        {
            _foodDAL = foodDAL;
        }

        public int AddFood(FoodModel food)
        {
            Guid id = Guid.Empty;
            int index = 1;

            // The data layer supplies the new ID and index through out parameters; the local
            // initial values are overwritten.
            int ret = _foodDAL.AddFood(food.FoodName, food.FoodCategoryId, food.FoodIsSystem, food.FoodPart,
                food.Water, food.Energy, food.Energy_KJ,
                food.Protein, food.Fat, food.Carbohydra, food.Fiber,
                food.Cholesterol, food.Ash, food.Vita, food.Carotene, food.Thiamin, food.Riboflavin, food.Niacin, food.Vitc, food.Vite,
                food.Ca, food.P, food.K, food.Na, food.Mg, food.Fe, food.Zn, food.Se, food.Cu, food.Mn, food.Remark, out id, out index);
            // The food is added to the collection only after a positive result, so a failed insert
            // leaves the list unchanged.
            if (ret > 0)
            {
                food.ID = id;
                food.FoodIndex = index;
                food.State = ModelState.Valid;
                this.Add(food);
            }

            return ret;
        }

        public int UpdateFood(FoodModel food)
        {
            int newIndex = 1;
            int ret = _foodDAL.UpdateFood(food.FoodName, food.FoodCategoryId, food.FoodIsSystem, food.FoodPart, food.Water,
                food.Energy, food.Energy_KJ, food.Protein, food.Fat, food.Carbohydra, food.Fiber, food.Cholesterol, food.Ash,
                food.Vita, food.Carotene, food.Thiamin, food.Riboflavin, food.Niacin, food.Vitc, food.Vite, food.Ca, food.P,
                food.K, food.Na, food.Mg, food.Fe, food.Zn, food.Se, food.Cu, food.Mn, food.Remark, food.ID, out newIndex);
            if (ret > 0)
            {
                // Updating a food can change its position, so the index returned by the data layer
                // replaces the old one.
                food.FoodIndex = newIndex;
            }

            return ret;
        }

        public int DeleteFood(FoodModel food)
        {
            int ret = _foodDAL.DeleteFood(food.ID);
            if (ret > 0)
            {
                // The item is removed from the list only when the data layer reports a deleted
                // row.
                this.Remove(food);
            }
            return ret;
        }

        public void LoadData(NutrientsSearchMode mode, 
                             NutrientsSortName sortName, 
                             NutrientsSortDirection sortDirection,
                             int foodCategoryId,
                             string foodName)
        {
            // The list is cleared at once on the calling thread, so bound views empty before the
            // new results arrive.
            this.Clear();
            StateObject s = new StateObject();
            s.mode = mode;
            s.sortName = sortName;
            s.sortDirection = sortDirection;
            s.foodCategoryId = foodCategoryId;
            s.foodName = foodName;
            _lastLoadState = s;

            // State becomes Fetching only if the work item was actually queued.
            if (ThreadPool.QueueUserWorkItem(new WaitCallback(LoadDataCallback), s))
            {
                this.State = ModelState.Fetching;
            }
        }

        private void LoadDataCallback(object state)
        {
            StateObject so = state as StateObject;

            
            DataSet ds =null;

            string sortName, sortDirection;
            switch(so.mode)
            {
                case NutrientsSearchMode.Nutrient:
                    // Nutrient mode converts the enum sort settings to the strings the data layer
                    // takes; the other modes ignore the sort settings.
                    sortName = FoodHelper.GetSortNameByNutrientsSortName(so.sortName);
                    sortDirection=FoodHelper.GetSortDirectionByNutrientsSortDirection(so.sortDirection);
                    ds = _foodDAL.GetFoodsByNutrient(sortName, sortDirection, 100);
                    break;
                case NutrientsSearchMode.FoodCategory:
                    ds = _foodDAL.GetFoodsByFoodCategoryId(so.foodCategoryId);
                    break;
                case NutrientsSearchMode.FoodName:
                    ds = _foodDAL.GetFoodsByFoodName(so.foodName);
                    break;
            }
            
            // The results are read from the table named "FoodNutrition"; if the DataSet has no
            // such table, the else branch marks the model Invalid.
            DataTable dt = ds.Tables["FoodNutrition"];
            DataRow row=null;

            if (dt != null )
            {
                // Rows are collected into a private list on the worker thread because the
                // collection itself must only change on the dispatcher thread.
                List<FoodModel> list = new List<FoodModel>();
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    row = dt.Rows[i];

                    FoodModel child = new FoodModel();
                    // Direct casts require the exact column types; a DBNull in one of these
                    // non-nullable columns throws InvalidCastException.
                    child.ID = (Guid)row["food_uId"];
                    child.FoodCategoryId = (int)row["foodcategory_iId"]; ;
                    child.FoodCategoryPath = string.Format("{0}/{1}", row["maincategory_sName"], row["subcategory_sName"]);
                    child.FoodIndex = (int)row["food_iIndex"];
                    child.FoodIsSystem = (byte)row["food_iSystem"];
                    child.FoodName = (string)row["food_sName"];
                    // Nutrient columns map DBNull to null, so a missing value stays distinct from
                    // a stored 0.
                    child.FoodPart = row["food_nPart"] == DBNull.Value ? null : (double?)row["food_nPart"];
                    child.Water = row["water"] == DBNull.Value ? null : (double?)row["water"];
                    child.Energy = row["energy"] == DBNull.Value ? null : (double?)row["energy"];
                    child.Energy_KJ = row["energy_kj"] == DBNull.Value ? null : (double?)row["energy_kj"];
                    child.Protein = row["protein"] == DBNull.Value ? null : (double?)row["protein"];
                    child.Fat = row["fat"] == DBNull.Value ? null : (double?)row["fat"];
                    child.Carbohydra = row["Carbohydra"] == DBNull.Value ? null : (double?)row["Carbohydra"];
                    child.Fiber = row["Fiber"] == DBNull.Value ? null : (double?)row["Fiber"];
                    child.Cholesterol = row["Cholesterol"] == DBNull.Value ? null : (double?)row["Cholesterol"];
                    child.Ash = row["Ash"] == DBNull.Value ? null : (double?)row["Ash"];
                    child.Vita = row["Vita"] == DBNull.Value ? null : (double?)row["Vita"];
                    child.Carotene = row["Carotene"] == DBNull.Value ? null : (double?)row["Carotene"];
                    child.Thiamin = row["Thiamin"] == DBNull.Value ? null : (double?)row["Thiamin"];
                    child.Riboflavin = row["Riboflavin"] == DBNull.Value ? null : (double?)row["Riboflavin"];
                    child.Niacin = row["Niacin"] == DBNull.Value ? null : (double?)row["Niacin"];
                    child.Vitc = row["Vitc"] == DBNull.Value ? null : (double?)row["Vitc"];
                    child.Vite = row["Vite"] == DBNull.Value ? null : (double?)row["Vite"];
                    child.Ca = row["Ca"] == DBNull.Value ? null : (double?)row["Ca"];
                    child.P = row["P"] == DBNull.Value ? null : (double?)row["P"];
                    child.K = row["K"] == DBNull.Value ? null : (double?)row["K"];
                    child.Na = row["Na"] == DBNull.Value ? null : (double?)row["Na"];
                    child.Mg = row["Mg"] == DBNull.Value ? null : (double?)row["Mg"];
                    child.Fe = row["Fe"] == DBNull.Value ? null : (double?)row["Fe"];
                    child.Zn = row["Zn"] == DBNull.Value ? null : (double?)row["Zn"];
                    child.Se = row["Se"] == DBNull.Value ? null : (double?)row["Se"];
                    child.Cu = row["Cu"] == DBNull.Value ? null : (double?)row["Cu"];
                    child.Mn = row["Mn"] == DBNull.Value ? null : (double?)row["Mn"];
                   
                    // Remark is read only for foods whose FoodIsSystem is not 1; for the rest it
                    // keeps the model's default.
                    if(child.FoodIsSystem!=1)
                    {
                        child.Remark = row["food_sRemark"] == DBNull.Value ? null : (string)row["food_sRemark"];
                    }
                                      
                    list.Add(child);
                }
                

               
                // ApplicationIdle priority defers the bulk add until the dispatcher has no
                // higher-priority work, so each Add runs on the UI thread.
                Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new ThreadStart(delegate()
                {
                    // Rows of a load that a later LoadData has replaced are dropped.
                    if (so != _lastLoadState) return;
                    foreach (FoodModel p in list)
                    {
                        this.Add(p);
                    }

                    // State is set after all rows are added, so StateChanged handlers see the
                    // complete list.
                    this.State = ModelState.Valid;
                    
                    
                }));
              
            }
            else
            {
                // The failure path is also marshalled, because State raises events that bound UI
                // elements handle.
                this.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new ThreadStart(delegate()
                {
                    this.State = ModelState.Invalid;
                }));
            }
        }
    }
}
