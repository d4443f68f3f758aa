/*
 * Totals the nutrients of a food arrangement, looks up the reference intakes and upper limits for
 * the person it is planned for, and works out what share of energy comes from protein, fat and
 * carbohydrate. LoadData clears the shown values, records its request as the latest one and queues
 * LoadDataCallback on the thread pool. The callback reads per-food rows and reference rows through
 * the data access layers and builds its results in fresh local objects. It then hands them to the
 * dispatcher, which copies them into the long-lived Nutrient, NutrientRNI and NutrientUL objects
 * and the percentage properties, but only if no newer LoadData has replaced the request.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Data;
using System.Threading;
using System.Windows;

namespace Cyriza.WinApp.GrowthCurve
{
    public class FoodNutritionModel : DataModel
    {
        /// <summary>
        /// Data access passed in by the constructor; the worker thread reads it through a local
        /// copy.
        /// </summary>
        private IFoodDAL _foodDAL;
        /// <summary>
        /// Parameter object of the most recent LoadData call. The dispatcher block compares its own
        /// parameter to this by reference, so results from an older, slower load cannot overwrite
        /// newer ones.
        /// </summary>
        private StateObject _lastLoadState;

        public FoodNutritionModel(IFoodDAL foodDAL)
        {
            _foodDAL = foodDAL;
        }

        private FoodNutrientModel _nutrient = null;
        /// <summary>
        /// Created on first use and never replaced afterwards; ClearData and the dispatcher block
        /// change its values in place, through setters and CopyFrom.
        /// </summary>
        public FoodNutrientModel Nutrient
        {
            get
            {
                if (_nutrient == null)
                {
                    _nutrient = new FoodNutrientModel();
                }
                return _nutrient;
            }
        }

        private FoodNutrientRNIModel _nutrientRNI = null;
        /// <summary>
        /// Same lazy single instance as Nutrient, but of the RNI type, which also carries
        /// Protein_Upper.
        /// </summary>
        public FoodNutrientRNIModel NutrientRNI
        {
            get
            {
                if (_nutrientRNI == null)
                {
                    _nutrientRNI = new FoodNutrientRNIModel();
                }
                return _nutrientRNI;
            }
        }

        private FoodNutrientModel _nutrientUL = null;
        /// <summary>
        /// Uses the plain nutrient model; the load fills only the minerals and vitamins that the
        /// MicronutrientsUL table provides.
        /// </summary>
        public FoodNutrientModel NutrientUL
        {
            get
            {
                if (_nutrientUL == null)
                {
                    _nutrientUL = new FoodNutrientModel();
                }
                return _nutrientUL;
            }
        }

        private double? _proteinESP = null;
        /// <summary>
        /// Fraction of energy from protein, kept to three decimal places. It is null after
        /// ClearData; after a load it is 0 when protein is missing or the computed energy is zero.
        /// </summary>
        public double? ProteinESP
        {
            get { return _proteinESP; }
            set { SetPropertyValue("ProteinESP", ref _proteinESP, value); }
        }

        private double? _fatESP = null;
        public double? FatESP
        {
            get { return _fatESP; }
            set { SetPropertyValue("FatESP", ref _fatESP, value); }
        }

        private double? _carbohydraESP = null;
        /// <summary>
        /// Set to the remainder 1 minus the protein and fat fractions, not to a ratio of its own.
        /// </summary>
        public double? CarbohydraESP
        {
            get { return _carbohydraESP; }
            set { SetPropertyValue("CarbohydraESP", ref _carbohydraESP, value); }
        }

        private string _proteinESPRecommanded = null;

        /// <summary>
        /// Recommendation text from the reference data; the dispatcher block stores it behind a
        /// fixed label prefix, and ClearData resets it to an empty string.
        /// </summary>
        public string ProteinESPRecommanded
        {
            get { return _proteinESPRecommanded; }
            set { SetPropertyValue("ProteinESPRecommanded", ref _proteinESPRecommanded, value); }
        }

        private string _fatESPRecommanded = null;

        public string FatESPRecommanded
        {
            get { return _fatESPRecommanded; }
            set { SetPropertyValue("FatESPRecommanded", ref _fatESPRecommanded, value); }
        }

        private string _carbohydraESPRecommanded = null;

        public string CarbohydraESPRecommanded
        {
            get { return _carbohydraESPRecommanded; }
            set { SetPropertyValue("CarbohydraESPRecommanded", ref _carbohydraESPRecommanded, value); }
        }

        /// <summary>
        /// Clearing first empties the shown values while the fetch runs. If QueueUserWorkItem
        /// returns false, the callback never runs and State is not set to Fetching, though
        /// _lastLoadState has already been replaced.
        /// </summary>
        public void LoadData(ChildModel child,FoodArrangementModel foodArrangement)
        {
            this.ClearData();

            StateObject parameter = new StateObject();
            parameter.foodArrangement = foodArrangement;
            parameter.child = child;
            // Recorded before queueing, so the dispatcher block sees this request as the latest
            // unless a later LoadData has replaced it.
            _lastLoadState = parameter;

            if (ThreadPool.QueueUserWorkItem(new WaitCallback(LoadDataCallback), parameter))
            {
                this.State = ModelState.Fetching;
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread and builds every result in locals. It sets no property of
        /// this model until the dispatcher block, so the shared objects are changed only on the
        /// dispatcher thread.
        /// </summary>
        private void LoadDataCallback(object state)
        {
            StateObject parameter = state as StateObject;

            FoodNutrientModel nutrient = new FoodNutrientModel();

            FoodNutrientRNIModel rni = new FoodNutrientRNIModel();

            FoodNutrientModel ul = new FoodNutrientModel();

            List<FoodModel> foodList = new List<FoodModel>();

            // These defaults stay in place when a nutrient total is missing or energy is zero.
            // Likewise the strings stay empty when the EnergyRNI row is absent, and the label then
            // shows only its prefix.
            var proteinESP = 0.00;
            var fatESP = 0.00;
            var carbohydraESP = 0.00;
            var proteinESPRecommanded = "";
            var fatESPRecommanded = "";
            var carbohydraESPRecommanded = "";

            FoodModel food = null;

            DataSet ds = new DataSet();

            DataTable foodTable = null;
            DataRow foodRow = null;

            IFoodDAL dal = _foodDAL;
            // If the FoodNutrition table is absent, foodList stays empty and
            // CalculateFoodNutrition receives no per-food data.
            ds = dal.GetFoodNutrientsByFoodArrangementId(parameter.foodArrangement.ID);

            foodTable = ds.Tables["FoodNutrition"];
            if (foodTable != null)
            {
                // Each row becomes one FoodModel keyed by food_uId. The casts unbox directly, so a
                // null id, or a value column whose type is not double, throws
                // InvalidCastException.
                for (int i = 0; i < foodTable.Rows.Count; i++)
                {
                    foodRow = foodTable.Rows[i];

                    food = new FoodModel();

                    food.ID = (Guid)foodRow["food_uId"];

                    // DBNull maps to null for every column, so a missing value stays distinct from
                    // a real zero.
                    food.FoodPart = (foodRow["food_nPart"] == DBNull.Value ? null : (double?)foodRow["food_nPart"]);
                    food.Water = (foodRow["water"] == DBNull.Value ? null : (double?)foodRow["water"]);
                    food.Energy = (foodRow["energy"] == DBNull.Value ? null : (double?)foodRow["energy"]);
                    food.Energy_KJ = (foodRow["energy_kj"] == DBNull.Value ? null : (double?)foodRow["energy_kj"]);
                    food.Protein = (foodRow["protein"] == DBNull.Value ? null : (double?)foodRow["protein"]);
                    food.Fat = (foodRow["fat"] == DBNull.Value ? null : (double?)foodRow["fat"]);
                    food.Carbohydra = (foodRow["Carbohydra"] == DBNull.Value ? null : (double?)foodRow["Carbohydra"]);
                    food.Fiber = (foodRow["Fiber"] == DBNull.Value ? null : (double?)foodRow["Fiber"]);
                    food.Cholesterol = (foodRow["Cholesterol"] == DBNull.Value ? null : (double?)foodRow["Cholesterol"]);
                    food.Ash = (foodRow["Ash"] == DBNull.Value ? null : (double?)foodRow["Ash"]);
                    food.Vita = (foodRow["Vita"] == DBNull.Value ? null : (double?)foodRow["Vita"]);
                    food.Carotene = (foodRow["Carotene"] == DBNull.Value ? null : (double?)foodRow["Carotene"]);
                    food.Thiamin = (foodRow["Thiamin"] == DBNull.Value ? null : (double?)foodRow["Thiamin"]);
                    food.Riboflavin = (foodRow["Riboflavin"] == DBNull.Value ? null : (double?)foodRow["Riboflavin"]);
                    food.Niacin = (foodRow["Niacin"] == DBNull.Value ? null : (double?)foodRow["Niacin"]);
                    food.Vitc = (foodRow["Vitc"] == DBNull.Value ? null : (double?)foodRow["Vitc"]);
                    food.Vite = (foodRow["Vite"] == DBNull.Value ? null : (double?)foodRow["Vite"]);

                    food.Ca = (foodRow["Ca"] == DBNull.Value ? null : (double?)foodRow["Ca"]);
                    food.P = (foodRow["P"] == DBNull.Value ? null : (double?)foodRow["P"]);
                    food.K = (foodRow["K"] == DBNull.Value ? null : (double?)foodRow["K"]);
                    food.Na = (foodRow["Na"] == DBNull.Value ? null : (double?)foodRow["Na"]);
                    food.Mg = (foodRow["Mg"] == DBNull.Value ? null : (double?)foodRow["Mg"]);
                    food.Fe = (foodRow["Fe"] == DBNull.Value ? null : (double?)foodRow["Fe"]);
                    food.Zn = (foodRow["Zn"] == DBNull.Value ? null : (double?)foodRow["Zn"]);
                    food.Se = (foodRow["Se"] == DBNull.Value ? null : (double?)foodRow["Se"]);
                    food.Cu = (foodRow["Cu"] == DBNull.Value ? null : (double?)foodRow["Cu"]);
                    food.Mn = (foodRow["Mn"] == DBNull.Value ? null : (double?)foodRow["Mn"]);

                    foodList.Add(food);
                }
            }

            // Combines the arrangement's own FoodList with the per-food values just loaded and
            // writes the totals into the local nutrient object.
            FoodHelper.CalculateFoodNutrition(parameter.foodArrangement.FoodList, foodList, nutrient);

            // The population ID is turned into the lookup keys for the reference query: group, age
            // in years, sex and pregnancy stage, with PAL passed through unchanged.
            byte popGroup = GetRNIPopulationGroup(parameter.foodArrangement.PopulationID);
            double age = GetAgeYear(parameter.foodArrangement.PopulationID, parameter.foodArrangement.Age);
            byte sex = GetSex(parameter.foodArrangement.PopulationID, parameter.child.Sex);
            byte? pregnancyDuration = GetPregnancyDuration(parameter.foodArrangement.PopulationID);
            byte? pal = parameter.foodArrangement.PAL;

            RNIDataDAL rniDAL = new RNIDataDAL();
            // The returned DataSet is read table by table. Each table is used only if it exists
            // and has rows, and only its first row is read; a missing table leaves its values
            // null.
            ds = rniDAL.GetFoodNutrientRNIAndUL(popGroup, age, sex, pal, pregnancyDuration);

            foodTable = ds.Tables["EnergyRNI"];

            if (foodTable != null && foodTable.Rows.Count > 0)
            {
                foodRow = foodTable.Rows[0];

                rni.Energy = (foodRow["energy"] == DBNull.Value ? null : (double?)foodRow["energy"]);
                // The megajoule column is scaled by 1000 into Energy_KJ; for example, 5.5 becomes
                // 5500.
                rni.Energy_KJ = (foodRow["energy_mj"] == DBNull.Value ? null : (double?)(foodRow["energy_mj"])*1000);
                rni.Protein = (foodRow["protein"] == DBNull.Value ? null : (double?)foodRow["protein"]);
                rni.Protein_Upper = (foodRow["protein_nInfantUpper"] == DBNull.Value ? null : (double?)foodRow["protein_nInfantUpper"]);

                // The limit columns are cast straight to string, so any other column type throws.
                proteinESPRecommanded = (foodRow["protein_sLimit"] == DBNull.Value ? "" : (string)foodRow["protein_sLimit"]);
                fatESPRecommanded = (foodRow["fat_sLimit"] == DBNull.Value ? "" : (string)foodRow["fat_sLimit"]);
                carbohydraESPRecommanded = (foodRow["carbohydra_sLimit"] == DBNull.Value ? "" : (string)foodRow["carbohydra_sLimit"]);
            }

            foodTable = ds.Tables["ElementsRNI"];

            if (foodTable != null && foodTable.Rows.Count > 0)
            {
                foodRow = foodTable.Rows[0];

                rni.Ca = (foodRow["Ca"] == DBNull.Value ? null : (double?)foodRow["Ca"]);
                rni.P = (foodRow["P"] == DBNull.Value ? null : (double?)foodRow["P"]);
                rni.K = (foodRow["K"] == DBNull.Value ? null : (double?)foodRow["K"]);
                rni.Na = (foodRow["Na"] == DBNull.Value ? null : (double?)foodRow["Na"]);
                rni.Mg = (foodRow["Mg"] == DBNull.Value ? null : (double?)foodRow["Mg"]);
                rni.Fe = (foodRow["Fe"] == DBNull.Value ? null : (double?)foodRow["Fe"]);
                rni.Zn = (foodRow["Zn"] == DBNull.Value ? null : (double?)foodRow["Zn"]);
                rni.Se = (foodRow["Se"] == DBNull.Value ? null : (double?)foodRow["Se"]);
                rni.Cu = (foodRow["Cu"] == DBNull.Value ? null : (double?)foodRow["Cu"]);
                rni.Mn = (foodRow["Mn"] == DBNull.Value ? null : (double?)foodRow["Mn"]);
            }

            foodTable = ds.Tables["VitaminsRNI"];

            if (foodTable != null && foodTable.Rows.Count > 0)
            {
                foodRow = foodTable.Rows[0];

                // The column names here (va, ve, vb1, vb2, vc, niacin) differ from the property
                // names. They map in order to Vita, Vite, Thiamin, Riboflavin, Vitc and Niacin.
                rni.Vita = (foodRow["va"] == DBNull.Value ? null : (double?)foodRow["va"]);
                rni.Vite = (foodRow["ve"] == DBNull.Value ? null : (double?)foodRow["ve"]);
                rni.Thiamin = (foodRow["vb1"] == DBNull.Value ? null : (double?)foodRow["vb1"]);
                rni.Riboflavin = (foodRow["vb2"] == DBNull.Value ? null : (double?)foodRow["vb2"]);
                rni.Vitc = (foodRow["vc"] == DBNull.Value ? null : (double?)foodRow["vc"]);
                rni.Niacin = (foodRow["niacin"] == DBNull.Value ? null : (double?)foodRow["niacin"]);
            }

            foodTable = ds.Tables["MicronutrientsUL"];

            if (foodTable != null && foodTable.Rows.Count > 0)
            {
                foodRow = foodTable.Rows[0];

                // This table fills no K, Na, Vite or Riboflavin, so those upper limits stay null.
                ul.Ca = (foodRow["Ca"] == DBNull.Value ? null : (double?)foodRow["Ca"]);
                ul.P = (foodRow["P"] == DBNull.Value ? null : (double?)foodRow["P"]);
                ul.Mg = (foodRow["Mg"] == DBNull.Value ? null : (double?)foodRow["Mg"]);
                ul.Fe = (foodRow["Fe"] == DBNull.Value ? null : (double?)foodRow["Fe"]);
                ul.Zn = (foodRow["Zn"] == DBNull.Value ? null : (double?)foodRow["Zn"]);
                ul.Se = (foodRow["Se"] == DBNull.Value ? null : (double?)foodRow["Se"]);
                ul.Cu = (foodRow["Cu"] == DBNull.Value ? null : (double?)foodRow["Cu"]);
                ul.Mn = (foodRow["Mn"] == DBNull.Value ? null : (double?)foodRow["Mn"]);
                ul.Vita = (foodRow["Va"] == DBNull.Value ? null : (double?)foodRow["Va"]);
                ul.Thiamin = (foodRow["vb1"] == DBNull.Value ? null : (double?)foodRow["vb1"]);
                ul.Vitc = (foodRow["Vc"] == DBNull.Value ? null : (double?)foodRow["Vc"]);
                ul.Niacin = (foodRow["Niacin"] == DBNull.Value ? null : (double?)foodRow["Niacin"]);
            }

            // Runs after all four tables are read, so whatever it sets on rni is not overwritten
            // by the reads above.
            FoodHelper.CalculateBabyRNI(rni, parameter.foodArrangement.PopulationID, parameter.foodArrangement.Weight, parameter.foodArrangement.Age,
                    parameter.child.Sex);

            // The energy base for the three fractions comes from the helper, using the summed
            // protein, fat and carbohydrate.
            var energy = FoodHelper.CalculateEnergyYieldingNutrientsEnergy(nutrient.Protein, nutrient.Fat, nutrient.Carbohydra);

            if (nutrient.Protein != null && energy != 0)
            {
                // Protein counts 4 per unit. With protein 20 and energy 750, 80/750 gives 0.10667.
                // The next line scales that by 1000, passes it to GetRoundValue and divides by
                // 1000.0, so three decimal places remain.
                proteinESP = nutrient.Protein.Value*4/energy;
                proteinESP = GrowthCurveHelper.GetRoundValue(proteinESP*1000)/1000.0;
            }
            if (nutrient.Fat != null && energy != 0)
            {
                // Fat counts 9 per unit and is rounded to three decimals the same way; for
                // example, fat 30 with energy 750 gives 270/750 = 0.36.
                fatESP = nutrient.Fat.Value*9/energy;
                fatESP = GrowthCurveHelper.GetRoundValue(fatESP*1000)/1000.0;
            }
            if (nutrient.Carbohydra != null && energy != 0)
            {
                // Taking the remainder makes the three fractions sum to 1. With 0.107 and 0.36,
                // carbohydrate gets 0.533. A protein or fat fraction skipped as null counts as 0
                // here, so carbohydrate absorbs its share.
                carbohydraESP = 1 - (proteinESP+fatESP);
            }

            // Queued at ApplicationIdle priority, so the copy runs on the dispatcher thread after
            // higher-priority work. The lambda carries the results through its captured locals.
            Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle,
            (ThreadStart)(() =>
            {
                // The results of a load that a later LoadData has replaced are dropped.
                if (parameter != _lastLoadState) return;
                // CopyFrom writes into the existing instances rather than replacing them, so
                // references to Nutrient, NutrientRNI and NutrientUL stay valid.
                this.Nutrient.CopyFrom(nutrient);
                this.NutrientRNI.CopyFrom(rni);
                this.NutrientUL.CopyFrom(ul);

                this.ProteinESP = proteinESP;
                this.FatESP = fatESP;
                this.CarbohydraESP = carbohydraESP;

                // The label prefix is added even when the recommendation string is empty.
                this.ProteinESPRecommanded = "建议: " + proteinESPRecommanded;
                this.FatESPRecommanded = "建议: " + fatESPRecommanded;
                this.CarbohydraESPRecommanded = "建议: " + carbohydraESPRecommanded;
                // Set last, so Valid is reported only after every value above is in place.
                this.State = ModelState.Valid;
            }));
        }

        /// <summary>
        /// Ids 1010 to 1040 map to 1, 2010 to 2030 to 2, and 2040 to 3. Any other id keeps the
        /// starting value of 1.
        /// </summary>
        private byte GetRNIPopulationGroup(int populationGroupId)
        {
            byte popGroup = 1;

            switch (populationGroupId)
            {
                case 1010:
                case 1020:
                case 1030:
                case 1040:
                    popGroup = 1;
                    break;
                case 2010:
                case 2020:
                case 2030:
                    popGroup = 2;
                    break;
                case 2040:
                    popGroup = 3;
                    break;
            }

            return popGroup;
        }

        /// <summary>
        /// For 1010 and 1020 the age is taken as months and divided by 12, so 18 becomes 1.5; for
        /// any other id it is passed on unchanged as years.
        /// </summary>
        private double GetAgeYear(int populationGroupId, int age)
        {
            double ageYear = 0;

            if (populationGroupId == 1010 || populationGroupId == 1020)
            {
                ageYear = age / 12.00;
            }
            else
            {
                ageYear = age;
            }
            return ageYear;
        }

        /// <summary>
        /// For 2010 to 2040 the sex is fixed at 2 whatever the child's value is; any other id
        /// passes the child's value through.
        /// </summary>
        private byte GetSex(int populationGroupId, byte sex)
        {
            byte _sex = sex;
            switch (populationGroupId)
            {
                case 2010:
                case 2020:
                case 2030:
                case 2040:
                    _sex = 2;
                    break;
                default:
                    _sex = sex;
                    break;
            }
            return _sex;
        }

        /// <summary>
        /// Ids 2010, 2020 and 2030 give 1, 2 and 3. Every other id, including 2040, gives null,
        /// which the reference query receives as is.
        /// </summary>
        private byte? GetPregnancyDuration(int populationGroupId)
        {
            byte? _pregnacyDuration;

            switch (populationGroupId)
            {
                case 2010:
                    _pregnacyDuration = 1;
                    break;
                case 2020:
                    _pregnacyDuration = 2;
                    break;
                case 2030:
                    _pregnacyDuration = 3;
                    break;
                default:
                    _pregnacyDuration = null;
                    break;
            }

            return _pregnacyDuration;
        }

        /// <summary>
        /// Goes through the getters, so it also creates any of the three objects not yet made.
        /// Values are reset one by one through setters rather than by swapping objects, and the
        /// recommendation strings become empty rather than null.
        /// </summary>
        public void ClearData()
        {
            Nutrient.Water = null;
            Nutrient.Energy = null;
            Nutrient.Energy_KJ = null;
            Nutrient.Protein = null;
            Nutrient.Fat = null;
            Nutrient.Carbohydra = null;
            Nutrient.Fiber = null;
            Nutrient.Cholesterol = null;
            Nutrient.Ash = null;
            Nutrient.Vita = null;
            Nutrient.Carotene = null;
            Nutrient.Thiamin = null;
            Nutrient.Riboflavin = null;
            Nutrient.Niacin = null;
            Nutrient.Vitc = null;
            Nutrient.Vite = null;
            Nutrient.Ca = null;
            Nutrient.P = null;
            Nutrient.K = null;
            Nutrient.Na = null;
            Nutrient.Mg = null;
            Nutrient.Fe = null;
            Nutrient.Zn = null;
            Nutrient.Se = null;
            Nutrient.Cu = null;
            Nutrient.Mn = null;

            // Protein_Upper exists only on the RNI model, so this block has one more reset than
            // the other two.
            NutrientRNI.Water = null;
            NutrientRNI.Energy = null;
            NutrientRNI.Energy_KJ = null;
            NutrientRNI.Protein = null;
            NutrientRNI.Protein_Upper = null;
            NutrientRNI.Fat = null;
            NutrientRNI.Carbohydra = null;
            NutrientRNI.Fiber = null;
            NutrientRNI.Cholesterol = null;
            NutrientRNI.Ash = null;
            NutrientRNI.Vita = null;
            NutrientRNI.Carotene = null;
            NutrientRNI.Thiamin = null;
            NutrientRNI.Riboflavin = null;
            NutrientRNI.Niacin = null;
            NutrientRNI.Vitc = null;
            NutrientRNI.Vite = null;
            NutrientRNI.Ca = null;
            NutrientRNI.P = null;
            NutrientRNI.K = null;
            NutrientRNI.Na = null;
            NutrientRNI.Mg = null;
            NutrientRNI.Fe = null;
            NutrientRNI.Zn = null;
            NutrientRNI.Se = null;
            NutrientRNI.Cu = null;
            NutrientRNI.Mn = null;

            // Resets every field, including those the MicronutrientsUL table never fills.
            NutrientUL.Water = null;
            NutrientUL.Energy = null;
            NutrientUL.Energy_KJ = null;
            NutrientUL.Protein = null;
            NutrientUL.Fat = null;
            NutrientUL.Carbohydra = null;
            NutrientUL.Fiber = null;
            NutrientUL.Cholesterol = null;
            NutrientUL.Ash = null;
            NutrientUL.Vita = null;
            NutrientUL.Carotene = null;
            NutrientUL.Thiamin = null;
            NutrientUL.Riboflavin = null;
            NutrientUL.Niacin = null;
            NutrientUL.Vitc = null;
            NutrientUL.Vite = null;
            NutrientUL.Ca = null;
            NutrientUL.P = null;
            NutrientUL.K = null;
            NutrientUL.Na = null;
            NutrientUL.Mg = null;
            NutrientUL.Fe = null;
            NutrientUL.Zn = null;
            NutrientUL.Se = null;
            NutrientUL.Cu = null;
            NutrientUL.Mn = null;

            ProteinESP = null;
            ProteinESPRecommanded = "";
            FatESP = null;
            FatESPRecommanded = "";
            CarbohydraESP = null;
            CarbohydraESPRecommanded = "";
        }

        /// <summary>
        /// Carries both inputs to the worker and serves as the identity token compared with
        /// _lastLoadState. LoadData creates a new one on each call, so reference equality tells
        /// loads apart.
        /// </summary>
        private class StateObject
        {
            public FoodArrangementModel foodArrangement = null;
            public ChildModel child = null;
        }
    }
}
