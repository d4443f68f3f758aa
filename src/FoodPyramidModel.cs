/*
 * Computes how much of each food group a food arrangement supplies and exposes those amounts per
 * population group, beside fixed recommended-intake text for display. LoadData resets the amounts,
 * records the request as the latest one, queues LoadDataCallback on the thread pool and sets State
 * to Fetching. The callback reads nutrient rows for the arrangement's foods and for a fixed set of
 * reference foods through IFoodDAL, then hands both to FoodHelper.CalculateFoodPyramidConsumption.
 * It then posts back to the Dispatcher at idle priority, where the sums go only to the property
 * set matching the arrangement's PopulationID and State becomes Valid, unless a newer LoadData
 * call has superseded the request.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Threading;
using System.Windows;
using System.Windows.Threading;

namespace Cyriza.WinApp.GrowthCurve
{
    public class FoodPyramidModel : DataModel
    {
        /// <summary>
        /// Set once by the constructor and used only on the pool thread inside LoadDataCallback,
        /// for both database reads.
        /// </summary>
        private IFoodDAL _foodDAL;
        /// <summary>
        /// Token of the most recent LoadData call. The dispatcher step compares its own StateObject
        /// against it by reference, because StateObject does not override Equals; a mismatch means
        /// a newer load has started.
        /// </summary>
        private StateObject _lastLoadState;

        #region Fields

        /// <summary>
        /// 奶妈 - 奶类或奶制品
        /// </summary>
        private double _nannieMilk;

        /// <summary>
        /// 奶妈 - 大豆类及坚果
        /// </summary>
        private double _nannieSoybean;

        /// <summary>
        /// 奶妈 - 谷类
        /// </summary>
        private double _nannieCereal;

        /// <summary>
        /// 奶妈 - 蔬菜类
        /// </summary>
        private double _nannieVegetable;

        /// <summary>
        /// 奶妈 - 水果类
        /// </summary>
        private double _nannieFruit;

        /// <summary>
        /// 奶妈 - 鱼/禽/蛋/肉类
        /// </summary>
        private double _nannieFishEggLivestock;

        /// <summary>
        /// 奶妈 - 烹调油
        /// </summary>
        private double _nannieCookingoil;

        /// <summary>
        /// 孕中/晚期 - 奶类或奶制品
        /// </summary>
        private double _pregnancyMEMilk;

        /// <summary>
        /// 孕中/晚期 - 大豆类及坚果
        /// </summary>
        private double _pregnancyMESoybean;

        /// <summary>
        /// 孕中/晚期 - 谷类
        /// </summary>
        private double _pregnancyMECereal;

        /// <summary>
        /// 孕中/晚期 - 蔬菜类
        /// </summary>
        private double _pregnancyMEVegetable;

        /// <summary>
        /// 孕中/晚期 - 水果类
        /// </summary>
        private double _pregnancyMEFruit;

        /// <summary>
        /// 孕中/晚期 - 鱼/禽/蛋/肉类
        /// </summary>
        private double _pregnancyMEFishEggLivestock;

        /// <summary>
        /// 孕中/晚期 - 烹调油
        /// </summary>
        private double _pregnancyMECookingoil;

        /// <summary>
        /// 孕早期 - 奶类及奶制品
        /// </summary>
        private double _pregnancyEarlyMilk;

        /// <summary>
        /// 孕早期 - 大豆类及坚果
        /// </summary>
        private double _pregnancyEarlySoybean;

        /// <summary>
        /// 孕早期 - 谷类
        /// </summary>
        private double _pregnancyEarlyCereal;

        /// <summary>
        /// 孕早期 - 蔬菜类
        /// </summary>
        private double _pregnancyEarlyVegetable;

        /// <summary>
        /// 孕早期 - 水果类
        /// </summary>
        private double _pregnancyEarlyFruit;

        /// <summary>
        /// 孕早期 - 鱼/禽/蛋/肉类
        /// </summary>
        private double _pregnancyEarlyFishEggLivestock;

        /// <summary>
        /// 孕早期 - 烹调油
        /// </summary>
        private double _pregnancyEarlyCookingoil;

        /// <summary>
        /// 幼童 - 奶类
        /// </summary>
        private double _childMilk;

        /// <summary>
        /// 幼童 - 大豆及豆制品
        /// </summary>
        private double _childSoybean;

        /// <summary>
        /// 幼童 - 谷类
        /// </summary>
        private double _childCereal;

        /// <summary>
        /// 幼童 - 蔬菜类
        /// </summary>
        private double _childVegetable;

        /// <summary>
        /// 幼童 - 水果类
        /// </summary>
        private double _childFruit;

        /// <summary>
        /// 幼童 - 蛋类
        /// </summary>
        private double _childEgg;

        /// <summary>
        /// 幼童 - 禽畜肉
        /// </summary>
        private double _childLivestock;

        /// <summary>
        /// 幼童 - 鱼虾类
        /// </summary>
        private double _childFish;

        /// <summary>
        /// 幼童 - 烹调油
        /// </summary>
        private double _childCookingoil;

        /// <summary>
        /// 婴幼儿（12 - 24月）- 奶类
        /// </summary>
        private double _infantMilk;

        /// <summary>
        /// 婴幼儿（12 - 24月）- 谷类
        /// </summary>
        private double _infantCereal;

        /// <summary>
        /// 婴幼儿（12 - 24月）- 蔬菜类
        /// </summary>
        private double _infantVegetable;

        /// <summary>
        /// 婴幼儿（12 - 24月）- 水果类
        /// </summary>
        private double _infantFruit;

        /// <summary>
        /// 婴幼儿（12 - 24月）- 蛋/鱼虾/瘦禽畜肉
        /// </summary>
        private double _infantEggFishLivestock;

        /// <summary>
        /// 婴幼儿（12 - 24月）- 烹调油
        /// </summary>
        private double _infantCookingoil;

        /// <summary>
        /// 婴儿（7 - 12月）- 奶
        /// </summary>
        private double _babyMilk;

        /// <summary>
        /// 婴儿（7 - 12月）- 谷类
        /// </summary>
        private double _babyCereal;

        /// <summary>
        /// 婴儿（7 - 12月）- 蔬菜类
        /// </summary>
        private double _babyVegetable;

        /// <summary>
        /// 婴儿（7 - 12月）- 水果类
        /// </summary>
        private double _babyFruit;

        /// <summary>
        /// 婴儿（7 - 12月）- 蛋
        /// </summary>
        private double _babyEgg;

        /// <summary>
        /// 婴儿（7 - 12月）- 鱼/禽/畜肉
        /// </summary>
        private double _babyFishLivestock;

        /// <summary>
        /// 婴儿（7 - 12月）- 烹调油
        /// </summary>
        private double _babyCookingoil;

        /// <summary>
        /// 新生儿（0 - 6月）
        /// </summary>
        private double _newbornMilk;

        #endregion Fields 

        #region Constructor

        /// <summary>
        /// The argument is not checked here, so a null DAL fails only later, when the background
        /// callback first calls it.
        /// </summary>
        public FoodPyramidModel(IFoodDAL foodDAL)
        {
            _foodDAL = foodDAL;
        }

        #endregion Constructor

        #region FoodPyramid Description

        /// <summary>
        /// These labels are fixed text and are not derived from the amount properties. There is one
        /// label per amount property, and the numbers inside them are display text only.
        /// </summary>
        public string FoodPyramidNannieMilk { get { return "奶类或奶制品 300 - 550 克"; } }
        public string FoodPyramidNannieSoybean { get { return "大豆类及坚果 60 克"; } }
        public string FoodPyramidNannieCereal { get { return "谷类 350 - 450 克，杂粮不少于 1/5"; } }
        public string FoodPyramidNannieVegetable { get { return "蔬菜类 300 - 500 克，绿叶蔬菜占 2/3"; } }
        public string FoodPyramidNannieFruit { get { return "水果类 200 - 400 克"; } }
        public string FoodPyramidNannieFishEggLivestock { get { return "鱼/禽/蛋/肉类 200 - 300 克"; } }
        public string FoodPyramidNannieCookingoil { get { return "烹调油 25 - 30 克"; } }
        public string FoodPyramidPregnancyMEMilk { get { return "奶类或奶制品 300 - 500 克"; } }
        public string FoodPyramidPregnancyMESoybean { get { return "大豆类及坚果 40 克"; } }
        public string FoodPyramidPregnancyMECereal { get { return "谷类 300 - 400 克，杂粮不少于 1/5"; } }
        public string FoodPyramidPregnancyMEVegetable { get { return "蔬菜类 400 - 500 克，深色蔬菜占 2/3"; } }
        public string FoodPyramidPregnancyMEFruit { get { return "水果类 300 克"; } }
        public string FoodPyramidPregnancyMEFishEggLivestock { get { return "鱼/禽/蛋/肉类 200 - 250 克"; } }
        public string FoodPyramidPregnancyMECookingoil { get { return "烹调油 20 - 25 克"; } }
        public string FoodPyramidPregnancyEarlyMilk { get { return "奶类及奶制品 200 - 250 克"; } }
        public string FoodPyramidPregnancyEarlySoybean { get { return "大豆类及坚果 50 克"; } }
        public string FoodPyramidPregnancyEarlyCereal { get { return "谷类 200 - 300 克，杂粮不少于 1/5"; } }
        public string FoodPyramidPregnancyEarlyVegetable { get { return "蔬菜类 300 - 500 克，绿色蔬菜占 2/3"; } }
        public string FoodPyramidPregnancyEarlyFruit { get { return "水果类 100 - 200 克"; } }
        public string FoodPyramidPregnancyEarlyFishEggLivestock { get { return "鱼/禽/蛋/肉类 150 - 200 克"; } }
        public string FoodPyramidPregnancyEarlyCookingoil { get { return "烹调油 15 - 20 克"; } }
        public string FoodPyramidChildMilk { get { return "奶类 200 - 300 克 或 相当量的奶制品"; } }
        public string FoodPyramidChildSoybean { get { return "大豆及豆制品 25 克"; } }
        public string FoodPyramidChildCereal { get { return "谷类 180 - 260 克"; } }
        public string FoodPyramidChildVegetable { get { return "蔬菜类 200 - 250 克"; } }
        public string FoodPyramidChildFruit { get { return "水果类 150 - 300 克"; } }
        public string FoodPyramidChildEgg { get { return "蛋类 60 克"; } }
        public string FoodPyramidChildLivestock { get { return "禽畜肉类 30 - 40 克"; } }
        public string FoodPyramidChildFish { get { return "鱼虾类 40 - 50 克"; } }
        public string FoodPyramidChildCookingoil { get { return "烹调油 25 - 30 克"; } }
        /// <summary>
        /// Some labels state millilitres or counts rather than grams, while the matching amount
        /// properties are plain doubles with no unit attached.
        /// </summary>
        public string FoodPyramidInfantMilk { get { return "母乳(至2岁)/配方奶/鲜牛奶(稀释) 不少于600ml"; } }
        public string FoodPyramidInfantCereal { get { return "谷类 100 - 150 克"; } }
        public string FoodPyramidInfantVegetable { get { return "蔬菜类 150 - 200 克"; } }
        public string FoodPyramidInfantFruit { get { return "水果类 150 - 200 克"; } }
        public string FoodPyramidInfantEggFishLivestock { get { return "蛋/鱼虾/瘦禽畜肉 100 克"; } }
        public string FoodPyramidInfantCookingoil { get { return "烹调油 20 - 25 克"; } }
        public string FoodPyramidBabyMilk { get { return "母乳/配方奶 600 - 800 ml"; } }
        public string FoodPyramidBabyCereal { get { return "谷类 40 - 110 克"; } }
        public string FoodPyramidBabyVegetable { get { return "蔬菜类 25 - 50 克"; } }
        public string FoodPyramidBabyFruit { get { return "水果类 25 - 50 克"; } }
        public string FoodPyramidBabyEgg { get { return "蛋黄一个或鸡蛋一个"; } }
        public string FoodPyramidBabyFishLivestock { get { return "鱼/禽/畜肉 25 - 40 克"; } }
        public string FoodPyramidBabyCookingoil { get { return "烹调油 5 - 10 克"; } }
        public string FoodPyramidNewbornMilk { get { return "坚持母乳喂养，每天 6 - 8 次"; } }

        #endregion FoodPyramid Description

        #region Nanny

        /// <summary>
        /// The lactation amounts are written only by the 2040 case of the dispatcher step. That
        /// case stores Soybean plus Nut and folds fish, egg and all six meats into one value.
        /// </summary>
        public double NannieMilk
        {
            get { return _nannieMilk; }
            set { SetPropertyValue("NannieMilk", ref _nannieMilk, value); }
        }

        public double NannieSoybean
        {
            get { return _nannieSoybean; }
            set { SetPropertyValue("NannieSoybean", ref _nannieSoybean, value); }
        }

        public double NannieCereal
        {
            get { return _nannieCereal; }
            set { SetPropertyValue("NannieCereal", ref _nannieCereal, value); }
        }

        public double NannieVegetable
        {
            get { return _nannieVegetable; }
            set { SetPropertyValue("NannieVegetable", ref _nannieVegetable, value); }
        }

        public double NannieFruit
        {
            get { return _nannieFruit; }
            set { SetPropertyValue("NannieFruit", ref _nannieFruit, value); }
        }

        public double NannieFishEggLivestock
        {
            get { return _nannieFishEggLivestock; }
            set { SetPropertyValue("NannieFishEggLivestock", ref _nannieFishEggLivestock, value); }
        }

        public double NannieCookingoil
        {
            get { return _nannieCookingoil; }
            set { SetPropertyValue("NannieCookingoil", ref _nannieCookingoil, value); }
        }

        #endregion Nanny

        #region Pregnancy_ME

        /// <summary>
        /// Both the 2020 and 2030 cases write this set, so the two periods fill the same
        /// properties.
        /// </summary>
        public double PregnancyMEMilk
        {
            get { return _pregnancyMEMilk; }
            set { SetPropertyValue("PregnancyMEMilk", ref _pregnancyMEMilk, value); }
        }

        public double PregnancyMESoybean
        {
            get { return _pregnancyMESoybean; }
            set { SetPropertyValue("PregnancyMESoybean", ref _pregnancyMESoybean, value); }
        }

        public double PregnancyMECereal
        {
            get { return _pregnancyMECereal; }
            set { SetPropertyValue("PregnancyMECereal", ref _pregnancyMECereal, value); }
        }

        public double PregnancyMEVegetable
        {
            get { return _pregnancyMEVegetable; }
            set { SetPropertyValue("PregnancyMEVegetable", ref _pregnancyMEVegetable, value); }
        }

        public double PregnancyMEFruit
        {
            get { return _pregnancyMEFruit; }
            set { SetPropertyValue("PregnancyMEFruit", ref _pregnancyMEFruit, value); }
        }

        public double PregnancyMEFishEggLivestock
        {
            get { return _pregnancyMEFishEggLivestock; }
            set { SetPropertyValue("PregnancyMEFishEggLivestock", ref _pregnancyMEFishEggLivestock, value); }
        }

        public double PregnancyMECookingoil
        {
            get { return _pregnancyMECookingoil; }
            set { SetPropertyValue("PregnancyMECookingoil", ref _pregnancyMECookingoil, value); }
        }

        #endregion Pregnancy_ME

        #region Pregnancy_Early

        /// <summary>
        /// Filled only by the 2010 case, with the same grouping as the lactation and mid/late
        /// pregnancy sets.
        /// </summary>
        public double PregnancyEarlyMilk
        {
            get { return _pregnancyEarlyMilk; }
            set { SetPropertyValue("PregnancyEarlyMilk", ref _pregnancyEarlyMilk, value); }
        }

        public double PregnancyEarlySoybean
        {
            get { return _pregnancyEarlySoybean; }
            set { SetPropertyValue("PregnancyEarlySoybean", ref _pregnancyEarlySoybean, value); }
        }

        public double PregnancyEarlyCereal
        {
            get { return _pregnancyEarlyCereal; }
            set { SetPropertyValue("PregnancyEarlyCereal", ref _pregnancyEarlyCereal, value); }
        }

        public double PregnancyEarlyVegetable
        {
            get { return _pregnancyEarlyVegetable; }
            set { SetPropertyValue("PregnancyEarlyVegetable", ref _pregnancyEarlyVegetable, value); }
        }

        public double PregnancyEarlyFruit
        {
            get { return _pregnancyEarlyFruit; }
            set { SetPropertyValue("PregnancyEarlyFruit", ref _pregnancyEarlyFruit, value); }
        }

        public double PregnancyEarlyFishEggLivestock
        {
            get { return _pregnancyEarlyFishEggLivestock; }
            set { SetPropertyValue("PregnancyEarlyFishEggLivestock", ref _pregnancyEarlyFishEggLivestock, value); }
        }

        public double PregnancyEarlyCookingoil
        {
            get { return _pregnancyEarlyCookingoil; }
            set { SetPropertyValue("PregnancyEarlyCookingoil", ref _pregnancyEarlyCookingoil, value); }
        }

        #endregion Pregnancy_Early

        #region Child

        /// <summary>
        /// Filled only by the 1040 case. This is the only set that keeps egg, fish and the six
        /// meats apart, and its soybean amount excludes nuts.
        /// </summary>
        public double ChildMilk
        {
            get { return _childMilk; }
            set { SetPropertyValue("ChildMilk", ref _childMilk, value); }
        }

        public double ChildSoybean
        {
            get { return _childSoybean; }
            set { SetPropertyValue("ChildSoybean", ref _childSoybean, value); }
        }

        public double ChildCereal
        {
            get { return _childCereal; }
            set { SetPropertyValue("ChildCereal", ref _childCereal, value); }
        }

        public double ChildVegetable
        {
            get { return _childVegetable; }
            set { SetPropertyValue("ChildVegetable", ref _childVegetable, value); }
        }

        public double ChildFruit
        {
            get { return _childFruit; }
            set { SetPropertyValue("ChildFruit", ref _childFruit, value); }
        }

        public double ChildEgg
        {
            get { return _childEgg; }
            set { SetPropertyValue("ChildEgg", ref _childEgg, value); }
        }

        public double ChildLivestock
        {
            get { return _childLivestock; }
            set { SetPropertyValue("ChildLivestock", ref _childLivestock, value); }
        }

        public double ChildFish
        {
            get { return _childFish; }
            set { SetPropertyValue("ChildFish", ref _childFish, value); }
        }

        public double ChildCookingoil
        {
            get { return _childCookingoil; }
            set { SetPropertyValue("ChildCookingoil", ref _childCookingoil, value); }
        }

        #endregion Child

        #region Infant

        /// <summary>
        /// Filled only by the 1030 case. It has no soybean property, so a soybean amount from the
        /// helper is not shown for this group.
        /// </summary>
        public double InfantMilk
        {
            get { return _infantMilk; }
            set { SetPropertyValue("InfantMilk", ref _infantMilk, value); }
        }

        public double InfantCereal
        {
            get { return _infantCereal; }
            set { SetPropertyValue("InfantCereal", ref _infantCereal, value); }
        }

        public double InfantVegetable
        {
            get { return _infantVegetable; }
            set { SetPropertyValue("InfantVegetable", ref _infantVegetable, value); }
        }

        public double InfantFruit
        {
            get { return _infantFruit; }
            set { SetPropertyValue("InfantFruit", ref _infantFruit, value); }
        }

        public double InfantEggFishLivestock
        {
            get { return _infantEggFishLivestock; }
            set { SetPropertyValue("InfantEggFishLivestock", ref _infantEggFishLivestock, value); }
        }

        public double InfantCookingoil
        {
            get { return _infantCookingoil; }
            set { SetPropertyValue("InfantCookingoil", ref _infantCookingoil, value); }
        }

        #endregion Infant

        #region Baby

        /// <summary>
        /// Filled only by the 1020 case. Egg stays separate, while fish joins the six meats.
        /// </summary>
        public double BabyMilk
        {
            get { return _babyMilk; }
            set { SetPropertyValue("BabyMilk", ref _babyMilk, value); }
        }

        public double BabyCereal
        {
            get { return _babyCereal; }
            set { SetPropertyValue("BabyCereal", ref _babyCereal, value); }
        }

        public double BabyVegetable
        {
            get { return _babyVegetable; }
            set { SetPropertyValue("BabyVegetable", ref _babyVegetable, value); }
        }

        public double BabyFruit
        {
            get { return _babyFruit; }
            set { SetPropertyValue("BabyFruit", ref _babyFruit, value); }
        }

        public double BabyEgg
        {
            get { return _babyEgg; }
            set { SetPropertyValue("BabyEgg", ref _babyEgg, value); }
        }

        public double BabyFishLivestock
        {
            get { return _babyFishLivestock; }
            set { SetPropertyValue("BabyFishLivestock", ref _babyFishLivestock, value); }
        }

        public double BabyCookingoil
        {
            get { return _babyCookingoil; }
            set { SetPropertyValue("BabyCookingoil", ref _babyCookingoil, value); }
        }

        #endregion Baby

        #region Newborn

        /// <summary>
        /// Filled only by the 1010 case, which sets milk and nothing else.
        /// </summary>
        public double NewbornMilk
        {
            get { return _newbornMilk; }
            set { SetPropertyValue("NewbornMilk", ref _newbornMilk, value); }
        }

        #endregion Newborn

        /// <summary>
        /// One instance is created per LoadData call. Its identity, not its content, decides
        /// whether a finished load is still current. It also carries the arrangement to the pool
        /// thread, because QueueUserWorkItem passes a single object.
        /// </summary>
        private class StateObject
        {
            public FoodArrangementModel foodArrangement;
        }

        /// <summary>
        /// 加载数据
        /// </summary>
        /// <param name="foodArrangement"></param>
        public void LoadData(FoodArrangementModel foodArrangement)
        {
            // The reset happens on the calling thread before any work is queued, so cleared values
            // show while the new load runs.
            ClearData();

            StateObject state = new StateObject
            {
                foodArrangement = foodArrangement
            };
            // Recorded before queueing, so that when this load's dispatcher step compares tokens,
            // the field already names this call or a newer one.
            _lastLoadState = state;

            // State becomes Fetching only when the queue call reports success. Otherwise no
            // callback runs and State keeps its previous value.
            if (ThreadPool.QueueUserWorkItem(new WaitCallback(LoadDataCallback), state))
            {
                State = ModelState.Fetching;
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread and does all database reads and the calculation there. It
        /// writes no properties itself; those writes are posted to the Dispatcher at the end. If a
        /// read or cast throws first, nothing is posted, so State is not set to Valid by this load.
        /// </summary>
        private void LoadDataCallback(object state)
        {
            // Only LoadData queues this method, and it always passes a StateObject, so the cast
            // yields a non-null reference here.
            StateObject stateObject = state as StateObject;

            // This list collects the arrangement's foods with their nutrient values.
            // referenceModel collects the reference foods, and consumption is the object whose
            // per-group amounts the dispatcher step reads after the helper has run.
            List<FoodModel> foodList = new List<FoodModel>();
            FoodConvertReferenceModel referenceModel = new FoodConvertReferenceModel();
            FoodPyramidConsumptionModel consumption = new FoodPyramidConsumptionModel();
            FoodModel foodModel;
         
            #region 获取FoodList有效Food及基本营养数据

            DataSet ds = new DataSet();
            DataTable dtFoodNutrients = null;
            DataRow dr = null;

            // The rows come back in a DataSet and are read from it by table name, not by index.
            ds = this._foodDAL.GetFoodNutrientsByFoodArrangementId(stateObject.foodArrangement.ID);
            dtFoodNutrients = ds.Tables["FoodNutrition"];
            // If the DataSet has no FoodNutrition table, the indexer yields null and the loop is
            // skipped. The helper then receives an empty list.
            if (dtFoodNutrients != null)
            {
                for (int i = 0; i < dtFoodNutrients.Rows.Count; i++)
                {
                    dr = dtFoodNutrients.Rows[i];
                    foodModel = new FoodModel();
                    // Unboxing to Guid throws on DBNull, so every row must carry food_uId.
                    foodModel.ID = (Guid)(dr["food_uId"]);
                    // DBNull becomes null. Any other value is unboxed to double?, which requires
                    // the column to hold a double exactly, so a decimal or float column would
                    // throw InvalidCastException here.
                    foodModel.FoodPart = dr["food_nPart"] == DBNull.Value ? (double?)null : (double?)dr["food_nPart"];
                    foodModel.Energy = dr["energy"] == DBNull.Value ? (double?)null : (double?)dr["energy"];
                    foodModel.Protein = dr["protein"] == DBNull.Value ? (double?)null : (double?)dr["protein"];
                    foodModel.Fat = dr["fat"] == DBNull.Value ? (double?)null : (double?)dr["fat"];
                    foodList.Add(foodModel);
                }
            }

            #endregion 获取FoodList有效Food及基本营养数据 

            #region 获取标准食物及营养数据

            // Each code must equal food_sCode exactly, because the rows below are routed by string
            // equality against these variables.
            string milk = "101101"; // 普通鲜奶
            string soybean = "031101"; // 黄豆
            string cerealFlour = "011201"; // 大益精制特一粉
            string cerealRice = "012001"; // 粳米(大米)
            string livestockPig = "081110"; // 猪瘦肉(平均)
            string livestockCow = "082108"; // 牛肉(腿肉)
            string livestockSheep = "083101"; // 羊肉(后腿肉)
            string livestockChicken = "091101"; // 鸡肉(肉鸡平均)
            string livestockDuck = "092101"; // 鸭肉(北京鸭肉)
            string livestockGoose = "093101"; // 鹅肉(鹅平均)
            string cookingoil = "192004"; // 菜籽油(低芥酸菜子油-双低菜子油9)
            // Joins the eleven codes into one string of quoted values separated by commas, such as
            // '101101','031101',… ending in '192004', and passes it to the DAL as a single
            // argument.
            string foodCode = "'" + milk + "','" + soybean + "','" + cerealFlour + "','" + cerealRice + "','" + livestockPig + "','" + livestockCow + "','"
                + livestockSheep + "','" + livestockChicken + "','" + livestockDuck + "','" + livestockGoose + "','" + cookingoil + "'";
            ds = this._foodDAL.GetFoodConvertReferenceByFoodCode(foodCode);
            // The reference query is read from a table of the same name and handled with the same
            // null check as the first query.
            dtFoodNutrients = ds.Tables["FoodNutrition"];
            if (dtFoodNutrients != null)
            {
                for (int i = 0; i < dtFoodNutrients.Rows.Count; i++)
                {
                    dr = dtFoodNutrients.Rows[i];
                    foodModel = new FoodModel();
                    foodModel.ID = (Guid)(dr["food_uId"]);
                    // Unlike the first loop, this one reads food_sCode, because the code decides
                    // which reference slot the row fills.
                    foodModel.FoodCode = dr["food_sCode"] == DBNull.Value ? null : (string)(dr["food_sCode"]);
                    foodModel.FoodPart = dr["food_nPart"] == DBNull.Value ? (double?)null : (double?)dr["food_nPart"];
                    foodModel.Energy = dr["energy"] == DBNull.Value ? (double?)null : (double?)dr["energy"];
                    foodModel.Protein = dr["protein"] == DBNull.Value ? (double?)null : (double?)dr["protein"];
                    foodModel.Fat = dr["fat"] == DBNull.Value ? (double?)null : (double?)dr["fat"];

                    // A row goes to the slot whose code it matches. A second row with the same
                    // code replaces the first. A row with a null or unlisted code is dropped, and
                    // a code missing from the result leaves its slot unassigned by this method.
                    if (foodModel.FoodCode == milk)
                    {
                        referenceModel.MilkReference = foodModel;
                    }
                    else if (foodModel.FoodCode == soybean)
                    {
                        referenceModel.SoybeanReference = foodModel;
                    }
                    else if (foodModel.FoodCode == cerealFlour)
                    {
                        referenceModel.CerealFlourReference = foodModel;
                    }
                    else if (foodModel.FoodCode == cerealRice)
                    {
                        referenceModel.CerealRiceReference = foodModel;
                    }
                    else if (foodModel.FoodCode == livestockPig)
                    {
                        referenceModel.LivestockPigReference = foodModel;
                    }
                    else if (foodModel.FoodCode == livestockCow)
                    {
                        referenceModel.LivestockCowReference = foodModel;
                    }
                    else if (foodModel.FoodCode == livestockSheep)
                    {
                        referenceModel.LivestockSheepReference = foodModel;
                    }
                    else if (foodModel.FoodCode == livestockChicken)
                    {
                        referenceModel.LivestockChickenReference = foodModel;
                    }
                    else if (foodModel.FoodCode == livestockDuck)
                    {
                        referenceModel.LivestockDuckReference = foodModel;
                    }
                    else if (foodModel.FoodCode == livestockGoose)
                    {
                        referenceModel.LivestockGooseReference = foodModel;
                    }
                    else if (foodModel.FoodCode == cookingoil)
                    {
                        referenceModel.CookingoilReference = foodModel;
                    }
                }
            }

            #endregion 获取标准食物及营养数据

            #region 获取食物膳食搭配数据

            // Receives the arrangement's own item list, the nutrient rows, the reference foods,
            // the consumption object to fill and the PopulationID. Everything after this reads
            // only consumption.
            FoodHelper.CalculateFoodPyramidConsumption(stateObject.foodArrangement.FoodList, foodList, referenceModel, consumption, stateObject.foodArrangement.PopulationID);

            #endregion 获取食物膳食搭配数据

            // The lambda captures stateObject and consumption. At ApplicationIdle priority it runs
            // after the Dispatcher's higher-priority work. All property writes and the State
            // change happen on the Dispatcher's thread rather than the pool thread.
            Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new ThreadStart(() =>
            {
                // The amounts of a load that a later LoadData has replaced are dropped.
                if (stateObject != _lastLoadState) return;
                // PopulationID chooses which single property set receives the amounts; the other
                // sets are not touched by this load.
                switch (stateObject.foodArrangement.PopulationID)
                {
                    // Only milk is shown for this group; every other consumption amount is
                    // ignored.
                    case 1010: // 新生儿
                        NewbornMilk = consumption.Milk;
                        break;
                    // Egg is kept separate, while fish and the six meats are summed. For example,
                    // Fish 20, Pig 15 and Chicken 10 with the rest 0 gives BabyFishLivestock = 45.
                    // Soybean and nut amounts are not shown for this group.
                    case 1020: // 婴儿
                        BabyMilk = consumption.Milk;
                        BabyCereal = consumption.Cereal;
                        BabyVegetable = consumption.Vegetable;
                        BabyFruit = consumption.Fruit;
                        BabyEgg = consumption.Egg;
                        BabyFishLivestock = consumption.Fish + consumption.LivestockPig + consumption.LivestockCow + consumption.LivestockSheep
                            + consumption.LivestockChicken + consumption.LivestockDuck + consumption.LivestockGoose;
                        BabyCookingoil = consumption.Cookingoil;
                        break;
                    // Unlike the baby case, egg joins the fish and meat sum. For example, Egg 50,
                    // Fish 20 and Pig 30 gives InfantEggFishLivestock = 100.
                    case 1030: // 婴幼儿
                        InfantMilk = consumption.Milk;
                        InfantCereal = consumption.Cereal;
                        InfantVegetable = consumption.Vegetable;
                        InfantFruit = consumption.Fruit;
                        InfantEggFishLivestock = consumption.Egg + consumption.Fish + consumption.LivestockPig + consumption.LivestockCow + consumption.LivestockSheep
                            + consumption.LivestockChicken + consumption.LivestockDuck + consumption.LivestockGoose;
                        InfantCookingoil = consumption.Cookingoil;
                        break;
                    // ChildSoybean takes Soybean alone, without Nut. ChildLivestock sums only the
                    // six meats, because fish and egg have their own properties here.
                    case 1040: // 幼童
                        ChildMilk = consumption.Milk;
                        ChildSoybean = consumption.Soybean;
                        ChildCereal = consumption.Cereal;
                        ChildVegetable = consumption.Vegetable;
                        ChildFruit = consumption.Fruit;
                        ChildEgg = consumption.Egg;
                        ChildLivestock = consumption.LivestockPig + consumption.LivestockCow + consumption.LivestockSheep
                            + consumption.LivestockChicken + consumption.LivestockDuck + consumption.LivestockGoose;
                        ChildFish = consumption.Fish;
                        ChildCookingoil = consumption.Cookingoil;
                        break;
                    // Nuts are added to soybean. For example, Soybean 30 and Nut 12 gives
                    // PregnancyEarlySoybean = 42. Fish, egg and all six meats form one value.
                    case 2010: // 孕早期
                        PregnancyEarlyMilk = consumption.Milk;
                        PregnancyEarlySoybean = consumption.Soybean + consumption.Nut;
                        PregnancyEarlyCereal = consumption.Cereal;
                        PregnancyEarlyVegetable = consumption.Vegetable;
                        PregnancyEarlyFruit = consumption.Fruit;
                        PregnancyEarlyFishEggLivestock = consumption.Fish + consumption.Egg + consumption.LivestockPig + consumption.LivestockCow + consumption.LivestockSheep
                            + consumption.LivestockChicken + consumption.LivestockDuck + consumption.LivestockGoose;
                        PregnancyEarlyCookingoil = consumption.Cookingoil;
                        break;
                    // Falls through, so both IDs write the same PregnancyME set with the same
                    // formulas as the early-pregnancy case.
                    case 2020: // 孕中期
                    case 2030: // 孕晚期
                        PregnancyMEMilk = consumption.Milk;
                        PregnancyMESoybean = consumption.Soybean + consumption.Nut;
                        PregnancyMECereal = consumption.Cereal;
                        PregnancyMEVegetable = consumption.Vegetable;
                        PregnancyMEFruit = consumption.Fruit;
                        PregnancyMEFishEggLivestock = consumption.Fish + consumption.Egg + consumption.LivestockPig + consumption.LivestockCow + consumption.LivestockSheep
                            + consumption.LivestockChicken + consumption.LivestockDuck + consumption.LivestockGoose;
                        PregnancyMECookingoil = consumption.Cookingoil;
                        break;
                    // Uses the same formulas as the pregnancy cases but writes the Nannie set.
                    case 2040: // 哺乳期
                        NannieMilk = consumption.Milk;
                        NannieSoybean = consumption.Soybean + consumption.Nut;
                        NannieCereal = consumption.Cereal;
                        NannieVegetable = consumption.Vegetable;
                        NannieFruit = consumption.Fruit;
                        NannieFishEggLivestock = consumption.Fish + consumption.Egg + consumption.LivestockPig + consumption.LivestockCow + consumption.LivestockSheep
                            + consumption.LivestockChicken + consumption.LivestockDuck + consumption.LivestockGoose;
                        NannieCookingoil = consumption.Cookingoil;
                        break;
                    // Any other ID assigns nothing, yet State still becomes Valid below. The
                    // amounts then hold whatever ClearData or an earlier load left.
                    default:
                        break;
                }

                // Reached only when this load is still the latest, so a superseded load never
                // marks the model Valid.
                State = ModelState.Valid;
            }));
        }

        /// <summary>
        /// Public, so callers can reset the amounts without loading. It zeroes nine child, six
        /// infant and seven baby amounts, each through its setter.
        /// </summary>
        public void ClearData()
        {
            ChildMilk = 0;
            ChildSoybean = 0;
            ChildCereal = 0;
            ChildVegetable = 0;
            ChildFruit = 0;
            ChildEgg = 0;
            ChildLivestock = 0;
            ChildFish = 0;
            ChildCookingoil = 0;

            InfantMilk = 0;
            InfantCereal = 0;
            InfantVegetable = 0;
            InfantFruit = 0;
            InfantEggFishLivestock = 0;
            InfantCookingoil = 0;

            BabyMilk = 0;
            BabyCereal = 0;
            BabyVegetable = 0;
            BabyFruit = 0;
            BabyEgg = 0;
            BabyFishLivestock = 0;
            BabyCookingoil = 0;
        }
    }
}
