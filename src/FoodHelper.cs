/*
 * Turns a list of eaten food portions into two kinds of totals, and also holds dietary-pyramid
 * reference text and energy unit helpers. On the pyramid path, each portion is matched by FoodID
 * to its nutrition row. Its CategoryID then picks a conversion (raw grams, a protein ratio, an
 * edible-part ratio, an energy and fat split, or a fixed factor), and the result is added to one
 * or two food-group fields of a caller-owned FoodPyramidConsumptionModel. On the nutrient path,
 * each nutrient stored per 100 g is scaled by portion weight and edible part and summed into a
 * FoodNutrientModel. Both paths only add and never reset, so callers start from an empty model.
 * Infant reference intakes are scaled by body weight, falling back to a WHO median weight table
 * when no weight is given.
 */
using System;
using System.Collections.Generic;

namespace Cyriza.WinApp.GrowthCurve
{
    /// <summary>
    /// 营养食物业务对象，如果模块中对象与此相关性不大可使用此类库。
    /// </summary>
    public class FoodHelper
    {
        /// <summary>
        /// 孕产期食物膳食宝塔建议摄入量描述信息（幼儿）
        /// </summary>
        public const string FOODPYRAMID_NANNIE_MILK = "奶类或奶制品 300 - 550 克";
        public const string FOODPYRAMID_NANNIE_SOYBEAN = "大豆类及坚果 60 克";
        public const string FOODPYRAMID_NANNIE_CEREAL = "谷类 350 - 450 克，杂粮不少于 1/5";
        public const string FOODPYRAMID_NANNIE_VEGETABLE = "蔬菜类 300 - 500 克，绿叶蔬菜占 2/3";
        public const string FOODPYRAMID_NANNIE_FRUIT = "水果类 200 - 400 克";
        public const string FOODPYRAMID_NANNIE_FISHEGGLIVESTOCK = "鱼/禽/蛋/肉类 200 - 300 克";
        public const string FOODPYRAMID_NANNIE_COOKINGOIL = "烹调油 25 - 30 克";

        /// <summary>
        /// 孕产期食物膳食宝塔建议摄入量描述信息（孕产期中期）
        /// </summary>
        public const string FOODPYRAMID_PREGNANCYME_MILK = "奶类或奶制品 300 - 500 克";
        public const string FOODPYRAMID_PREGNANCYME_SOYBEAN = "大豆类及坚果 40 克";
        public const string FOODPYRAMID_PREGNANCYME_CEREAL = "谷类 300 - 400 克，杂粮不少于 1/5";
        public const string FOODPYRAMID_PREGNANCYME_VEGETABLE = "蔬菜类 400 - 500 克，深色蔬菜占 2/3";
        public const string FOODPYRAMID_PREGNANCYME_FRUIT = "水果类 300 克";
        public const string FOODPYRAMID_PREGNANCYME_FISHEGGLIVESTOCK = "鱼/禽/蛋/肉类 200 - 250 克";
        public const string FOODPYRAMID_PREGNANCYME_COOKINGOIL = "烹调油 20 - 25 克";

        /// <summary>
        /// 孕产期食物膳食宝塔建议摄入量描述信息（孕产期早期）
        /// </summary>
        public const string FOODPYRAMID_PREGNANCYEARLY_MILK = "奶类及奶制品 200 - 250 克";
        public const string FOODPYRAMID_PREGNANCYEARLY_SOYBEAN = "大豆类及坚果 50 克";
        public const string FOODPYRAMID_PREGNANCYEARLY_CEREAL = "谷类 200 - 300 克，杂粮不少于 1/5";
        public const string FOODPYRAMID_PREGNANCYEARLY_VEGETABLE = "蔬菜类 300 - 500 克，绿色蔬菜占 2/3";
        public const string FOODPYRAMID_PREGNANCYEARLY_FRUIT = "水果类 100 - 200 克";
        public const string FOODPYRAMID_PREGNANCYEARLY_FISHEGGLIVESTOCK = "鱼/禽/蛋/肉类 150 - 200 克";
        public const string FOODPYRAMID_PREGNANCYEARLY_COOKINGOIL = "烹调油 15 - 20 克";

        /// <summary>
        /// 孕产期食物膳食宝塔建议摄入量描述信息（幼儿）
        /// </summary>
        public const string FOODPYRAMID_CHILD_MILK = "奶类 200 - 300 克 或 相当量的奶制品";
        public const string FOODPYRAMID_CHILD_SOYBEAN = "大豆及豆制品 25 克";
        public const string FOODPYRAMID_CHILD_CEREAL = "谷类 180 - 260 克";
        public const string FOODPYRAMID_CHILD_VEGETABLE = "蔬菜类 200 - 250 克";
        public const string FOODPYRAMID_CHILD_FRUIT = "水果类 150 - 300 克";
        public const string FOODPYRAMID_CHILD_EGG = "蛋类 60 克";
        public const string FOODPYRAMID_CHILD_LIVESTOCK = "禽畜肉类 30 - 40 克";
        public const string FOODPYRAMID_CHILD_FISH = "鱼虾类 40 - 50 克";
        public const string FOODPYRAMID_CHILD_COOKINGOIL = "烹调油 25 - 30 克";

        /// <summary>
        /// 孕产期食物膳食宝塔建议摄入量描述信息（婴儿）
        /// </summary>
        public const string FOODPYRAMID_INFANT_MILK = "母乳(至2岁)/配方奶/鲜牛奶(稀释) 不少于600ml";
        public const string FOODPYRAMID_INFANT_CEREAL = "谷类 100 - 150 克";
        public const string FOODPYRAMID_INFANT_VEGETABLE = "蔬菜类 150 - 200 克";
        public const string FOODPYRAMID_INFANT_FRUIT = "水果类 150 - 200 克";
        public const string FOODPYRAMID_INFANT_EGGFISHLIVESTOCK = "蛋/鱼虾/瘦禽畜肉 100 克";
        public const string FOODPYRAMID_INFANT_COOKINGOIL = "烹调油 20 - 25 克";

        /// <summary>
        /// 孕产期食物膳食宝塔建议摄入量描述信息（幼儿）
        /// </summary>
        public const string FOODPYRAMID_BABY_MILK = "母乳/配方奶 600 - 800 ml";
        public const string FOODPYRAMID_BABY_CEREAL = "谷类 40 - 110 克";
        public const string FOODPYRAMID_BABY_VEGETABLE = "蔬菜类 25 - 50 克";
        public const string FOODPYRAMID_BABY_FRUIT = "水果类 25 - 50 克";
        public const string FOODPYRAMID_BABY_EGG = "蛋黄一个或鸡蛋一个";
        public const string FOODPYRAMID_BABY_FISHLIVESTOCK = "鱼/禽/畜肉 25 - 40 克";
        public const string FOODPYRAMID_BABY_COOKINGOIL = "烹调油 5 - 10 克";

        /// <summary>
        /// 孕产期食物膳食宝塔建议摄入量描述信息（新生儿）
        /// </summary>
        public const string FOODPYRAMID_NEWBORN_MILK = "坚持母乳喂养，每天 6 - 8 次";



        /// <summary>
        /// 能量 单位换算（1 kcal = 4.184 kJ）
        /// </summary>
        /// <remarks>
        /// http://sctweb.sinohealth.org.cn/chinafcd/pages/fn.asp 中国食物成分表使用注意的信息，能量单位是 千焦（kJ), 一个千卡 = 4.184 千焦
        /// </remarks>
        public const double ENERGY_KJ_PER_KCAL = 4.184;

        /// <summary>
        /// 类能量转换功能（1个蛋白质相当于4千卡）
        /// </summary>
        public const double ENERGY_PROTEIN_PER_GRAM = 4;

        /// <summary>
        /// 脂肪能量相当于9千卡
        /// </summary>
        public const double ENERGY_FAT_PER_GRAM = 9;

        /// <summary>
        /// 碳水化能量相当于4千卡
        /// </summary>
        public const double ENERGY_CARBOHYDRA_PER_GRAM = 4;

        /// <summary>
        /// 计算食物量（膳食宝塔参数）
        /// </summary>
        /// <param name="foodList">食物份量列表</param>
        /// <param name="foodNutritionList">食物营养数据列表</param>
        /// <param name="reference">系数对照表模型数据</param>
        /// <param name="consumption">膳食宝塔模型对象</param>
        /// <param name="populationId">人群ID</param>
        public static void CalculateFoodPyramidConsumption(FoodListModel foodList, List<FoodModel> foodNutritionList,
                                                           FoodConvertReferenceModel reference, 
                                                           FoodPyramidConsumptionModel consumption,
                                                           int populationId)
        {
            // Items whose FoodID has no row in foodNutritionList are skipped and add nothing to
            // any group. The consumption model is never reset here, so running the same list twice
            // doubles every total.
            FoodModel nutritionItem;

            foreach (FoodListItemModel item in foodList)
            {
                nutritionItem = GetFoodNutritionItemById(foodNutritionList, item.FoodID);
                if (nutritionItem != null)
                {
                    // populationId is passed through unchanged; only the milk-powder branch of the
                    // per-item overload reads it.
                    CalculateFoodPyramidConsumption(item, nutritionItem, reference, consumption,populationId);
                }
            }
        }


        /// <summary>
        /// 计算食物量（膳食宝塔参数）
        /// </summary>
        /// <param name="item">食物份量项目</param>
        /// <param name="nutrition">食物营养对象</param>
        /// <param name="reference">系数对照表模型数据</param>
        /// <param name="consumption">膳食宝塔模型对象</param>
        public static void CalculateFoodPyramidConsumption(FoodListItemModel item, FoodModel nutrition,
                                                           FoodConvertReferenceModel reference,
                                                           FoodPyramidConsumptionModel consumption,
                                                           int populationId)
        {

            // Holds the two-element result of GetCerealFoodConvertValue: index 0 is
            // cereal-equivalent grams and index 1 is the cooking-oil grams split off from high-fat
            // items.
            List<double> lstResult;
            int categoryId = item.CategoryID;

            // Every case adds into one or two consumption fields. Category ids not listed fall to
            // default and contribute nothing, and a null FoodGram contributes 0 in every branch,
            // because each helper returns 0 (or [0, 0]) for a missing gram.
            switch (categoryId)
            {
                case 1010:  // 奶类>生
                case 1050:  // 奶类>制品
                case 1055:  // 奶类>制品
                    consumption.Milk += (!item.FoodGram.HasValue ? 0 : item.FoodGram.Value);
                    break;
                case 1015:  // 奶类>乳粉
                case 1030:  // 奶类>制品
                case 1035:  // 奶类>制品
                case 1040:  // 奶类>制品
                case 1045:  // 奶类>制品
                case 1060:  // 奶类>制品（老版数据为乳粉）
                    // Milk powder and the listed dairy products depend on the population. The
                    // three child codes 1010, 1020 and 1030 use a fixed factor of 7, so 30 g for
                    // code 1020 adds 210 g. Any other code, including every MotherPopulationGroup
                    // value, converts by protein against MilkReference.
                    switch (populationId)
                    {
                        case 1010:	//婴儿
                        case 1020:  //幼儿
                        case 1030:	//学龄前儿童
                            consumption.Milk += GetInfantMilkPowderFoodConvertValue(item.FoodGram);
                            break;
                        default:
                            // Example: 20 g of a product with protein 20 against a MilkReference
                            // protein of 3 adds 20 × 20 / 3 ≈ 133.3 g. If either protein value is
                            // null, the raw 20 g is added unconverted.
                            consumption.Milk += GetFoodConvertValue(item.FoodGram, nutrition.Protein, reference.MilkReference.Protein);
                            break;
                    }
                    
                    break;
                case 1510:  // 大豆及坚果>干品
                    // Dry soybeans add their grams directly, while the soy products in the next
                    // cases are rescaled by protein against SoybeanReference.
                    consumption.Soybean += (!item.FoodGram.HasValue ? 0 : item.FoodGram.Value);
                    break;
                case 1515:  // 大豆及坚果>豆制品
                case 1520:  // 大豆及坚果>豆制品
                case 1525:  // 大豆及坚果>豆浆
                    consumption.Soybean += GetFoodConvertValue(item.FoodGram, nutrition.Protein, reference.SoybeanReference.Protein);
                    break;
                case 2010:  // 谷类及薯类>小麦
                case 2015:  // 谷类及薯类>稻米
                case 2030:  // 谷类及薯类>糯米
                case 2035:  // 谷类及薯类>玉米
                case 2040:  // 谷类及薯类>杂粮
                    // Grains are split by energy and fat into a cereal share and a cooking-oil
                    // share; both totals are incremented even when the oil share is 0. See
                    // GetCerealFoodConvertValue for the branches and a worked example.
                    lstResult = GetCerealFoodConvertValue(item.FoodGram, nutrition.Energy, nutrition.Fat, reference.CerealFlourReference.Energy, reference.CerealFlourReference.Fat, reference.CookingoilReference.Energy, reference.CookingoilReference.Fat);
                    consumption.Cereal += lstResult[0];
                    consumption.Cookingoil += lstResult[1];
                    break;
                case 2020:  // 谷类及薯类>粉条粉丝（新版已删除）
                case 2025:  // 谷类及薯类>方便面（新版已删除）
                    // These two codes get the identical cereal and oil split as the grain cases
                    // above.
                    lstResult = GetCerealFoodConvertValue(item.FoodGram, nutrition.Energy, nutrition.Fat, reference.CerealFlourReference.Energy, reference.CerealFlourReference.Fat, reference.CookingoilReference.Energy, reference.CookingoilReference.Fat);
                    consumption.Cereal += lstResult[0];
                    consumption.Cookingoil += lstResult[1];
                    break;
                case 2510:  // 蔬菜类>绿叶菜
                case 2515:  // 蔬菜类>白菜
                case 2520:  // 蔬菜类>萝卜
                case 2525:  // 蔬菜类>根茎/薯类
                case 2530:  // 蔬菜类>葱蒜
                case 2535:  // 蔬菜类>瓜茄
                case 2540:  // 蔬菜类>菌藻/藻类
                case 2545:  // 蔬菜类>芹菜
                case 2550:  // 蔬菜类>青椒
                case 2555:  // 蔬菜类>韭菜
                case 2560:  // 蔬菜类>芥菜
                    // Vegetables are scaled by edible part against a fixed 100: 200 g with
                    // FoodPart 80 adds 160 g, and a null FoodPart adds the full 200 g.
                    consumption.Vegetable += GetFoodConvertValue(item.FoodGram, item.FoodPart, 100);
                    break;
                case 3010:  // 水果类>温带水果
                case 3015:  // 水果类>亚热带/热带水果
                case 3020:  // 水果类>浆果
                case 3025:  // 水果类>坚果制品
                case 3030:  // 水果类>蜜饯制品
                case 3035:  // 水果类>果酱制品
                    // Fruit uses the same edible-part scaling as vegetables, so 150 g with
                    // FoodPart 90 adds 135 g.
                    consumption.Fruit += GetFoodConvertValue(item.FoodGram, item.FoodPart, 100);
                    break;
                case 4010:  // 坚果类>核桃
                case 4015:  // 坚果类>花生
                case 4020:  // 坚果类>葵花籽
                    // Nuts are converted by protein against the soybean reference but accumulate
                    // into Nut, not Soybean.
                    consumption.Nut += GetFoodConvertValue(item.FoodGram, nutrition.Protein, reference.SoybeanReference.Protein);
                    break;
                case 4510:  // 蛋及蛋制品>鸡蛋（*1.11）
                    // Eggs add their raw grams with no nutrient or edible-part conversion.
                    consumption.Egg += (!item.FoodGram.HasValue ? 0 : item.FoodGram.Value);
                    break;
                case 4515:  // 畜类>猪肉及猪副产品
                case 4520:  // 畜类>猪肉制品
                case 4550:  // 畜类>痩肉
                case 4560:  // 畜类>猪血
                    // Meat is scaled by both edible part and protein against the reference for its
                    // animal, and all four pork-type codes share LivestockPigReference. See
                    // GetLivestockFoodConvertValue for a worked example.
                    consumption.LivestockPig += GetLivestockFoodConvertValue(item.FoodGram, item.FoodPart, nutrition.Protein, reference.LivestockPigReference.FoodPart, reference.LivestockPigReference.Protein);
                    break;
                case 4525:  // 畜类>牛肉及牛副产品
                    consumption.LivestockCow += GetLivestockFoodConvertValue(item.FoodGram, item.FoodPart, nutrition.Protein, reference.LivestockCowReference.FoodPart, reference.LivestockCowReference.Protein);
                    break;
                case 4530:  // 畜类>羊肉及羊副产品
                    consumption.LivestockSheep += GetLivestockFoodConvertValue(item.FoodGram, item.FoodPart, nutrition.Protein, reference.LivestockSheepReference.FoodPart, reference.LivestockSheepReference.Protein);
                    break;
                case 4535:  // 畜类>鸡肉及鸡副产品
                case 4555:  // 畜类>鸡内脏
                    // Chicken meat and chicken offal both use the chicken reference and add into
                    // LivestockChicken.
                    consumption.LivestockChicken += GetLivestockFoodConvertValue(item.FoodGram, item.FoodPart, nutrition.Protein, reference.LivestockChickenReference.FoodPart, reference.LivestockChickenReference.Protein);
                    break;
                case 4540:  // 畜类>鸭肉及鸭副产品
                    consumption.LivestockDuck += GetLivestockFoodConvertValue(item.FoodGram, item.FoodPart, nutrition.Protein, reference.LivestockDuckReference.FoodPart, reference.LivestockDuckReference.Protein);
                    break;
                case 4545:  // 畜类>鹅肉及鹅副产品
                    consumption.LivestockGoose += GetLivestockFoodConvertValue(item.FoodGram, item.FoodPart, nutrition.Protein, reference.LivestockGooseReference.FoodPart, reference.LivestockGooseReference.Protein);
                    break;
                case 5010:  // 水产品>鱼类
                case 5015:  // 水产品>虾蟹类
                case 5020:  // 水产品>贝类
                case 5025:  // 水产品>藻类
                case 5030:  // 水产品>软体类
                case 5035:  // 水产品>干制品
                case 5040:  // 水产品>腌制品
                case 5045:  // 水产品>罐制品
                case 5050:  // 水产品>其他
                    // Aquatic products, including the algae code 5025, use the same edible-part
                    // scaling as vegetables. Algae filed here therefore count as Fish, while algae
                    // under 2540 count as Vegetable.
                    consumption.Fish += GetFoodConvertValue(item.FoodGram, item.FoodPart, 100);
                    break;
                case 5510:  // 其他>淀粉
                case 5515:  // 其他>酒类
                    // Starch and alcohol go through the same energy and fat split as grains, so a
                    // high-fat item here can add to Cookingoil.
                    lstResult = GetCerealFoodConvertValue(item.FoodGram, nutrition.Energy, nutrition.Fat, reference.CerealFlourReference.Energy, reference.CerealFlourReference.Fat, reference.CookingoilReference.Energy, reference.CookingoilReference.Fat);
                    consumption.Cereal += lstResult[0];
                    consumption.Cookingoil += lstResult[1];
                    break;
                case 5535:  // 其他>咸味食品
                case 5540:  // 其他>酱油
                    // Salty foods and soy sauce add their raw grams to Cookingoil, not to any
                    // other group.
                    consumption.Cookingoil += (!item.FoodGram.HasValue ? 0 : item.FoodGram.Value);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 根据食物名称编号取营养食物信息数据内的食物信息
        /// </summary>
        /// <param name="list"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public static FoodModel GetFoodNutritionItemById(List<FoodModel> list, Guid foodId)
        {
            // Linear search that returns the first entry with a matching ID, so with duplicate IDs
            // the earliest entry wins. It returns null when nothing matches, and callers treat
            // that as "skip this item". A null list throws on enumeration.
            foreach (FoodModel item in list)
            {
                if (item.ID == foodId)
                {
                    return item;
                }
            }

            return null;
        }

        /// <summary>
        /// 转换食物计量到目标计量
        /// </summary>
        /// <param name="gram">份量</param>
        /// <param name="nutrient">当前营养卷入</param>
        /// <param name="reference">目标食物营养卷入</param>
        /// <returns></returns>
        static private double GetFoodConvertValue(double? gram, double? nutrient, double? reference)
        {
            // A missing gram counts as 0 and adds nothing to the group total.
            if (gram == null)
            {
                return 0;
            }

            // A missing nutrient or reference value leaves the grams unconverted instead of
            // dropping the portion.
            if (nutrient == null || reference == null)
            {
                return (double)gram;
            }

            // The grams are rescaled by nutrient / reference: 50 g at 12 against a reference of 8
            // gives a ratio of 1.5 and a result of 75.
            double changeRatio = (double)nutrient / (double)reference;

            return (double)gram * changeRatio;
        }

        /// <summary>
        /// 婴幼儿奶粉
        /// </summary>
        /// <param name="gram">计量</param>
        /// <returns></returns>
        static private double GetInfantMilkPowderFoodConvertValue(double? gram)
        {
            // No nutrient lookup is made here. The grams are multiplied by 7, so 25 g gives 175,
            // and a null gram gives 0.
            if (gram == null)
            {
                return 0;
            }

            return (double)gram * 7;
        }

        /// <summary>
        /// 在面粉被计算到谷类中时，但判断其含有脂肪含量大于10%时按照食用油折计算（传统算法，计算会导致食用油量为0）
        /// </summary>
        /// <param name="gram">计量</param>
        /// <param name="energy">当前食物能量</param>
        /// <param name="fat">当前食物脂肪含量</param>
        /// <param name="refEnegry">面粉状态参考能量</param>
        /// <param name="refFat">面粉状态参考脂肪值</param>
        /// <param name="oilEnergy">食用油参考能量</param>
        /// <param name="oilFat">食用油参考脂肪值</param>
        /// <returns></returns>
        private static List<double> GetCerealFoodConvertValue(double? gram, double? energy, double? fat, double? refEnegry, double? refFat, double? oilEnergy, double? oilFat)
        {
            // Slot 0 holds cereal grams and slot 1 holds cooking-oil grams. Both start at 0, so a
            // null gram returns [0, 0].
            List<double> result = new List<double>();
            result.Add(0);
            result.Add(0);

            if (gram == null)
            {
                return result;
            }

            // If any energy, fat, reference or oil value is null, the whole portion counts as
            // cereal and no oil is split off.
            if (energy == null || fat == null || refEnegry == null || refFat == null || oilEnergy == null || oilFat == null)
            {
                result[0] = (double)gram;
                return result;
            }

            //*小麦粉-标通粉：脂肪含量小于10%时直接按照谷类计算
            if (fat < 10 && energy > 300)
            {
                // Low-fat, energy-dense items count gram for gram with no energy rescaling: fat
                // 1.5 and energy 350 keep 100 g as 100 g of cereal.
                result[0] = (double)gram;
                return result;
            }

            //*小麦粉-标通粉：脂肪含量大于10%时按照食用油折计算
            if (fat > 10)
            {
                // Worked example with gram 100, energy 400, fat 20, refEnegry 350, refFat 2,
                // oilEnergy 900 and oilFat 100: extraFat is 18, oilCerealEnergy is 900 × 18 / 100
                // = 162, the oil share is 100 × 162 / 900 = 18 g, and the cereal share is 100 ×
                // (400 − 162) / 350 = 68 g.
                double extraFat = (double)(fat - refFat); //面粉中超出小麦粉-标通粉的脂肪量（计算参考：营养指数食物组成1.xlsx 世界HI小麦数据脂肪值2.7, 能量值：285；计算方法：折合食用油脂肪量：[15g*(24.2%-1.8%)]/99.4%，）
                double oilCerealEnergy = (double)(oilEnergy * (extraFat / oilFat)); //计算计算出当前食物能量折合的食用油的能量
                double oilCerealFoodGram = (double)(gram * (oilCerealEnergy / oilEnergy)); //计算出此能量需要多少克脂肪
                // The oil's share of energy is subtracted before rescaling to the reference flour,
                // so that energy is not counted in both the cereal and the oil totals.
                double foodEnegryGram = (double)(gram * ((energy - oilCerealEnergy) / refEnegry)); //计算谷类含有的能量（食物当前能量计算得出）

                result[0] = foodEnegryGram;
                result[1] = oilCerealFoodGram;
            }
            else
            {
                // Reached when fat is exactly 10, or when fat is below 10 and energy is at most
                // 300. Cereal is then rescaled by energy alone, so 100 g at 280 against 350 gives
                // 80 g, and oil stays 0.
                result[0] = (double)gram * ((double)energy / (double)refEnegry);
            }

            return result;
        }

        /// <summary>
        /// 转换畜类食物计量到目标计量
        /// </summary>
        /// <param name="gram">份量</param>
        /// <param name="nutrient">当前营养卷入</param>
        /// <param name="reference">目标食物营养卷入</param>
        /// <returns></returns>
        static private double GetLivestockFoodConvertValue(double? gram, double? part, double? protein, double? refPart, double? refProtein)
        {
            // A null gram counts as 0.
            if (gram == null)
            {
                return 0;
            }

            // If any of part, protein or their two reference values is null, the raw grams pass
            // through unconverted.
            if (part == null || protein == null || refPart == null || refProtein == null)
            {
                return (double)gram;
            }

            // Both ratios are applied together: 100 g with part 90 against 100 and protein 20
            // against 25 gives 100 × 0.9 × 0.8 = 72.
            return (double)gram * ((double)part / (double)refPart) * ((double)protein / (double)refProtein);
        }


        #region 计算两种食物的营养素参数
        /// <summary>
        /// 计算食物量（营养素）
        /// </summary>
        /// <param name="foodList">食物列表</param>
        /// <param name="foodNutritionList">食物营养信息</param>
        /// <param name="nutrient">营养素</param>
        public static void CalculateFoodNutrition(FoodListModel foodList, List<FoodModel> foodNutritionList, FoodNutrientModel nutrient)
        {
            // Adds into the caller's nutrient model without resetting it. Items with no matching
            // nutrition row are skipped, so they leave every total unchanged.
            FoodModel nutritionItem = null;

            foreach (FoodListItemModel item in foodList)
            {
                nutritionItem = GetFoodNutritionItemById(foodNutritionList, item.FoodID);

                if (nutritionItem != null)
                {
                    CalculateFoodNutritionValue(item, nutritionItem, nutrient);
                }
            }
        }

        /// <summary>
        /// 计算营养素摄入量
        /// </summary>
        /// <param name="item"></param>
        /// <param name="food"></param>
        /// <param name="nutrient"></param>
        private static void CalculateFoodNutritionValue(FoodListItemModel item, FoodModel food, FoodNutrientModel nutrient)
        {
            // A portion without grams leaves every total untouched, instead of adding a term for
            // each nutrient.
            if (item.FoodGram == null)
            {
                return;
            }

            // Every nutrient below follows the same pattern. Its per-100 g value is scaled by
            // grams and edible part, then combined with the running total through
            // GrowthCurveHelper.NullableDoubleAdd. A null value in the food row produces a null
            // term.
            double? temp = CalculateFoodNutrientValue(item.FoodGram, item.FoodPart, food.Energy);
            nutrient.Energy = GrowthCurveHelper.NullableDoubleAdd(nutrient.Energy, temp);

            // Energy_KJ is summed from the food row's stored kJ value, separately from the kcal
            // sum, rather than being converted with EnergykcalTokJ.
            temp = CalculateFoodNutrientValue(item.FoodGram, item.FoodPart, food.Energy_KJ);
            nutrient.Energy_KJ = GrowthCurveHelper.NullableDoubleAdd(nutrient.Energy_KJ, temp);

            temp = CalculateFoodNutrientValue(item.FoodGram, item.FoodPart, food.Protein);
            nutrient.Protein = GrowthCurveHelper.NullableDoubleAdd(nutrient.Protein, temp);

            temp = CalculateFoodNutrientValue(item.FoodGram, item.FoodPart, food.Fat);
            nutrient.Fat = GrowthCurveHelper.NullableDoubleAdd(nutrient.Fat, temp);

            temp = CalculateFoodNutrientValue(item.FoodGram, item.FoodPart, food.Carbohydra);
            nutrient.Carbohydra = GrowthCurveHelper.NullableDoubleAdd(nutrient.Carbohydra, temp);

            temp = CalculateFoodNutrientValue(item.FoodGram, item.FoodPart, food.Fiber);
            nutrient.Fiber = GrowthCurveHelper.NullableDoubleAdd(nutrient.Fiber, temp);

            temp = CalculateFoodNutrientValue(item.FoodGram, item.FoodPart, food.Cholesterol);
            nutrient.Cholesterol = GrowthCurveHelper.NullableDoubleAdd(nutrient.Cholesterol, temp);

            temp = CalculateFoodNutrientValue(item.FoodGram, item.FoodPart, food.Ash);
            nutrient.Ash = GrowthCurveHelper.NullableDoubleAdd(nutrient.Ash, temp);

            temp = CalculateFoodNutrientValue(item.FoodGram, item.FoodPart, food.Vita);
            nutrient.Vita = GrowthCurveHelper.NullableDoubleAdd(nutrient.Vita, temp);

            temp = CalculateFoodNutrientValue(item.FoodGram, item.FoodPart, food.Carotene);
            nutrient.Carotene = GrowthCurveHelper.NullableDoubleAdd(nutrient.Carotene, temp);

            temp = CalculateFoodNutrientValue(item.FoodGram, item.FoodPart, food.Thiamin);
            nutrient.Thiamin = GrowthCurveHelper.NullableDoubleAdd(nutrient.Thiamin, temp);

            temp = CalculateFoodNutrientValue(item.FoodGram, item.FoodPart, food.Riboflavin);
            nutrient.Riboflavin = GrowthCurveHelper.NullableDoubleAdd(nutrient.Riboflavin, temp);

            temp = CalculateFoodNutrientValue(item.FoodGram, item.FoodPart, food.Niacin);
            nutrient.Niacin = GrowthCurveHelper.NullableDoubleAdd(nutrient.Niacin, temp);

            temp = CalculateFoodNutrientValue(item.FoodGram, item.FoodPart, food.Vitc);
            nutrient.Vitc = GrowthCurveHelper.NullableDoubleAdd(nutrient.Vitc, temp);

            temp = CalculateFoodNutrientValue(item.FoodGram, item.FoodPart, food.Vite);
            nutrient.Vite = GrowthCurveHelper.NullableDoubleAdd(nutrient.Vite, temp);

            temp = CalculateFoodNutrientValue(item.FoodGram, item.FoodPart, food.Ca);
            nutrient.Ca = GrowthCurveHelper.NullableDoubleAdd(nutrient.Ca, temp);

            temp = CalculateFoodNutrientValue(item.FoodGram, item.FoodPart, food.P);
            nutrient.P = GrowthCurveHelper.NullableDoubleAdd(nutrient.P, temp);

            temp = CalculateFoodNutrientValue(item.FoodGram, item.FoodPart, food.K);
            nutrient.K = GrowthCurveHelper.NullableDoubleAdd(nutrient.K, temp);

            temp = CalculateFoodNutrientValue(item.FoodGram, item.FoodPart, food.Na);
            nutrient.Na = GrowthCurveHelper.NullableDoubleAdd(nutrient.Na, temp);

            temp = CalculateFoodNutrientValue(item.FoodGram, item.FoodPart, food.Mg);
            nutrient.Mg = GrowthCurveHelper.NullableDoubleAdd(nutrient.Mg, temp);

            temp = CalculateFoodNutrientValue(item.FoodGram, item.FoodPart, food.Fe);
            nutrient.Fe = GrowthCurveHelper.NullableDoubleAdd(nutrient.Fe, temp);

            temp = CalculateFoodNutrientValue(item.FoodGram, item.FoodPart, food.Zn);
            nutrient.Zn = GrowthCurveHelper.NullableDoubleAdd(nutrient.Zn, temp);

            temp = CalculateFoodNutrientValue(item.FoodGram, item.FoodPart, food.Se);
            nutrient.Se = GrowthCurveHelper.NullableDoubleAdd(nutrient.Se, temp);

            temp = CalculateFoodNutrientValue(item.FoodGram, item.FoodPart, food.Cu);
            nutrient.Cu = GrowthCurveHelper.NullableDoubleAdd(nutrient.Cu, temp);

            temp = CalculateFoodNutrientValue(item.FoodGram, item.FoodPart, food.Mn);
            nutrient.Mn = GrowthCurveHelper.NullableDoubleAdd(nutrient.Mn, temp);
        }

        /// <summary>
        /// 计算营养素摄入量
        /// </summary>
        /// <param name="foodGram"></param>
        /// <param name="foodPart"></param>
        /// <param name="foodHgNutrient"></param>
        /// <returns></returns>
        private static double? CalculateFoodNutrientValue(double? foodGram, double? foodPart, double? foodHgNutrient)
        {
            // Null grams or a null nutrient value give null, not 0.
            if (foodGram == null || foodHgNutrient == null)
            {
                return null;
            }

            if (foodPart == null)
            {
                // A missing edible part is treated as 100, meaning the whole portion counts.
                foodPart = 100;
            }

            double? temp;

            // The result is the per-100 g value × grams / 100 × part / 100. For example, 150 g
            // with part 80 and 20 per 100 g gives 1.5 × 0.8 × 20 = 24.
            temp = foodGram / 100;
            temp = temp * (foodPart / 100);
            temp = temp * foodHgNutrient;
            return temp;
        }
        #endregion

        #region 计算婴幼儿标准
        /// <summary>
        /// Converts per-kilogram reference intakes into daily totals for the two infant codes only,
        /// under 12 months, where the reference rows are per kilogram; from 12 months on, and for
        /// other groups, they are daily totals and are left unchanged. It overwrites rni, so
        /// calling twice scales twice.
        /// </summary>
        public static void CalculateBabyRNI(FoodNutrientRNIModel rni, int populationGroupId, double? weight, int age, byte sex)
        {

            // Only codes 1010 and 1020 are scaled; any other population code leaves rni untouched.
            switch (populationGroupId)
            {
                case 1010: //婴儿  0 - 6 月
                case 1020://幼儿   6 - 36 月
                    // At 12 months or older, break leaves the switch, and with it the method,
                    // without scaling anything.
                    if (age >= 12)
                    {
                        break;
                    }
                    // Without a measured weight, the WHO median for the age and sex is used. Ages
                    // outside 0–12, including negative ones, fall back to the 6-month median.
                    if (weight == null)
                    {
                        weight = GetBabyWhoWeightMiddleValue(age, sex);
                    }

                    // Only these four fields are multiplied, and null fields stay null. For
                    // example, Protein 1.5 per kg with weight 7.5 becomes 11.25.
                    if (rni.Energy != null)
                    {
                        rni.Energy = rni.Energy * (double)weight;
                    }
                    if (rni.Energy_KJ != null)
                    {
                        rni.Energy_KJ = rni.Energy_KJ * (double)weight;
                    }
                    if (rni.Protein != null)
                    {
                        rni.Protein = rni.Protein * (double)weight;
                    }
                    if (rni.Protein_Upper != null)
                    {
                        rni.Protein_Upper = rni.Protein_Upper * (double)weight;
                    }
                    break;
            }
        }

        /// <summary>
        /// 取得婴幼儿WHO 体重中间值的数据（WHO提供的数据）
        /// </summary>
        /// <param name="month">月份</param>
        /// <param name="sex">性别 1,男,2女</param>
        /// <returns></returns>
        private static double GetBabyWhoWeightMiddleValue(int month, byte sex)
        {
            // Boys' median weights, indexed so that the array position equals the age in months
            // from 0 to 12.
            double[] data = new double[] {  3.3,	//0个月
                                            4.5,	//1个月
                                            5.6,	//2个月
                                            6.4,	//3个月
                                            7,	//4个月
                                            7.5,	//5个月
                                            7.9,	//6个月
                                            8.3,	//7个月
                                            8.6,	//8个月
                                            8.9,	//9个月
                                            9.2,	//10个月
                                            9.4,	//11个月
                                            9.6	    //12个月
                                         };
            // Girls' median weights, indexed the same way.
            double[] data2 = new double[] { 3.2,	//0个月
                                            4.2,	//1个月
                                            5.1,	//2个月
                                            5.8,	//3个月
                                            6.4,	//4个月
                                            6.9,	//5个月
                                            7.3,	//6个月
                                            7.6,	//7个月
                                            7.9,	//8个月
                                            8.2,	//9个月
                                            8.5,	//10个月
                                            8.7,	//11个月
                                            8.9	    //12个月
                                          };

            // An out-of-range month is reset to 6, not to the nearest end of the range, so 13
            // months returns the 6-month value.
            if (month < 0 || month > 12)
            {
                month = 6;
            }

            // Only sex 1 selects the boys' table; 2 and any other byte value select the girls'
            // table.
            if (sex == 1)
            {
                return data[month];
            }
            else
            {
                return data2[month];
            }
        }

        #endregion

        /// <summary>
        /// 计算 类能量已知部分（蛋白质、脂质、碳水化合物）生热系数能量 参数为空时为0
        /// </summary>
        /// <remarks>
        /// Ed（类能量已知部分）= Ep(蛋白质的生热系数 4) * 蛋白质 + Ef(脂质的生热系数 9) * 脂质 + Ec (碳水化合物的生热系数 4) * 碳水化合物
        /// 1个蛋白质相当于4千卡，脂肪能量相当于9千卡，碳水化能量相当于。4千卡
        /// </remarks>
        /// <param name="protein">蛋白质 进行计算的食物的 蛋白质 参数</param>
        /// <param name="fat">脂质 进行计算的食物的 脂质 参数</param>
        /// <param name="carbohydra">碳水化合物 进行计算的食物的 碳水化合物 参数</param>
        /// <returns>Ed（类能量已知部分）= Ep(蛋白质的生热系数 4) * 蛋白质 + Ef(脂质的生热系数 9) * 脂质 + Ec (碳水化合物的生热系数 4) * 碳水化合物</returns>
        public static double CalculateEnergyYieldingNutrientsEnergy(double? protein, double? fat, double? carbohydra)
        {
            // Each null component is skipped, so an all-null input gives 0. For example, protein
            // 10, fat 5 and carbohydrate 20 give 40 + 45 + 80 = 165 kcal.
            double result = 0;

            if (protein !=null)
            {
                result += (double)protein * ENERGY_PROTEIN_PER_GRAM;
            }

            if (fat != null)
            {
                result += (double)fat * ENERGY_FAT_PER_GRAM;
            }

            if (carbohydra != null)
            {
                result += (double)carbohydra * ENERGY_CARBOHYDRA_PER_GRAM;
            }

            return result;
        }

        /// <summary>
        /// 根据营养素摄入量排序的类型的名称，获取需要写入数据库的字符串
        /// </summary>
        /// <param name="name">类型枚举值</param>
        /// <returns></returns>
        public static string GetSortNameByNutrientsSortName(NutrientsSortName name)
        {
            // Returns the member name, such as "Energy"; Enum.GetName returns null for a value
            // with no defined member.
            return Enum.GetName(typeof(NutrientsSortName), name);
        }

        /// <summary>
        /// 根据营养素摄入量排序的方向，获取需要写入数据库的字符串
        /// </summary>
        /// <param name="direction">方向枚举值</param>
        /// <returns></returns>
        public static string GetSortDirectionByNutrientsSortDirection(NutrientsSortDirection direction)
        {
            switch (direction)
            {
                case NutrientsSortDirection.Ascending:
                    return "ASC";
                default:
                    // Any value other than Ascending, including undefined values, maps to DESC.
                    return "DESC";
            }
        }

        /// <summary>
        ///  类能量转换成千焦
        /// </summary>
        /// <remarks>
        /// http://sctweb.sinohealth.org.cn/chinafcd/pages/fn.asp 中国食物成分表使用注意的信息，能量单位是 千焦（kJ), 一个千卡 = 4.184 千焦
        /// </remarks>
        /// <param name="kcal">类能量</param>
        /// <returns>用IJD单位表示的类能量</returns>
        public static double? EnergykcalTokJ(double? kcal)
        {
            // A null input stays null; 100 kcal gives 418.4 kJ.
            double? result = null;

            if (kcal.HasValue)
            {
                result = kcal.Value * ENERGY_KJ_PER_KCAL;
            }
            
            return result;
        }

        /// <summary>
        /// 千焦转换成类能量
        /// </summary>
        /// <remarks>
        /// http://sctweb.sinohealth.org.cn/chinafcd/pages/fn.asp 中国食物成分表使用注意的信息，能量单位是 千焦（kJ), 一个千卡 = 4.184 千焦
        /// </remarks>
        /// <param name="kJ">用IJD单位表示的类能量</param>
        /// <returns>类能量</returns>
        public static double? EnergykJTokcal(double? kJ)
        {
            double? result = null;

            if (kJ.HasValue)
            {
                // The zero branch returns the same 0 that the division would give. 418.4 kJ gives
                // 100 kcal, and null stays null.
                if (kJ.Value == 0)
                {
                    result = kJ.Value;
                }
                else
                {
                    result = kJ.Value / ENERGY_KJ_PER_KCAL;
                }
            }

            return result;
        }

        /// <summary>
        /// 获取大群组的名称
        /// </summary>
        /// <param name="populationId"></param>
        /// <returns></returns>
        public static string GetPopulationMainGroup(int populationId)
        {
            string result = "未知";
            // Classifies by the first two characters of the decimal id: ids starting with 10 (such
            // as 1020, or even 105) give 儿童, ids starting with 20 give 妈妈, and anything else gives
            // 未知. The text must have at least two characters, or Substring throws
            // ArgumentOutOfRangeException for single-digit ids such as 5.
            string temp = populationId.ToString().Substring(0, 2);

            if (temp == "10")
            {
                result = "儿童";
            }
            else if (temp == "20")
            {
                result = "妈妈";
            }

            return result;
        }




    }
}
