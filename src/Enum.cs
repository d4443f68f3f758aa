using System;
namespace Cyriza.WinApp.GrowthCurve
{
    /// <summary>
    /// 曲线段类型
    /// </summary>
    public enum CurveSegmentType
    {
        /// <summary>
        /// 折线
        /// </summary>
        PolyLine = 0,

        /// <summary>
        /// 曲线
        /// </summary>
        PolyBezier = 1
    }


    /// <summary>
    /// 计算点量
    /// </summary>
    public enum CalculatePoint
    {
        /// <summary>
        /// 单点
        /// </summary>
        [LocalizableDescription("单点",typeof(string))]
        Single = 0,

        /// <summary>
        /// 多点
        /// </summary>
        [LocalizableDescription("多点", typeof(string))]
        Multiple = 1
    }

    /// <summary>
    /// 计算方法
    /// </summary>
    public enum CalculateMethod
    {
        /// <summary>
        /// Z 评分
        /// </summary>
        [LocalizableDescription("Z 评分", typeof(string))]
        zscore = 0,

        /// <summary>
        /// 百分位数
        /// </summary>
        [LocalizableDescription("百分位数", typeof(string))]
        Pencentile = 1,
    }

    /// <summary>
    /// 计算类型
    /// </summary>
    public enum CalculateType
    {
        /// <summary>
        /// 体重
        /// </summary>
        [LocalizableDescription("体重", typeof(string))]
        WFA = 0,

        /// <summary>
        /// 身长/身高
        /// </summary>
        [LocalizableDescription("身长/身高", typeof(string))]
        HFA = 1,

        /// <summary>
        /// 身长别体重
        /// </summary>
        [LocalizableDescription("身长别体重", typeof(string))]
        WFL = 2,

        /// <summary>
        /// 身高别体重
        /// </summary>
        [LocalizableDescription("身高别体重", typeof(string))]
        WFH = 3,

        /// <summary>
        /// 体重指数 (BMI)
        /// </summary>
        [LocalizableDescription("体重指数(BMI)", typeof(string))]
        BMI = 4,

        /// <summary>
        /// 头围
        /// </summary>
        [LocalizableDescription("头围", typeof(string))]
        HCA = 5,

        /// <summary>
        /// 上臂围
        /// </summary>
        [LocalizableDescription("上臂围", typeof(string))]
        ACA = 6,

        /// <summary>
        /// 三头肌皮褶厚度
        /// </summary>
        [LocalizableDescription("三头肌皮褶厚度", typeof(string))]
        TSF = 7,

        /// <summary>
        /// 肩胛下皮褶厚度
        /// </summary>
        [LocalizableDescription("肩胛下皮褶厚度", typeof(string))]
        SSF = 8
    }

    /// <summary>
    /// 曲线时期类型
    /// </summary>
    public enum CurvePeriodType
    {
        /// <summary>
        /// 出生至6个月
        /// </summary>
        [LocalizableDescription("出生至6个月", typeof(string))]
        f0to6 = 0,

        /// <summary>
        /// 6个月至2岁
        /// </summary>
        [LocalizableDescription("6个月至2岁", typeof(string))]
        f6to2 = 1,

        /// <summary>
        /// 2岁至5岁
        /// </summary>
        [LocalizableDescription("2岁至5岁", typeof(string))]
        f2to5 = 2,

        /// <summary>
        /// 出生至2岁
        /// </summary>
        [LocalizableDescription("出生至2岁", typeof(string))]
        f0to2 = 3,

        /// <summary>
        /// 出生至5岁
        /// </summary>
        [LocalizableDescription("出生至5岁", typeof(string))]
        f0to5 = 4
    }
}

namespace Cyriza.WinApp.GrowthCurve
{
    /// <summary>
    /// 数据模型状态
    /// </summary>
    public enum ModelState
    {
        /// <summary>
        /// 无数据或加载失败
        /// </summary>
        Invalid,

        /// <summary>
        /// 数据有效
        /// </summary>
        Valid,

        /// <summary>
        /// 正在后台获取数据
        /// </summary>
        Fetching
    }

    /// <summary>
    /// 数据库版本比较结果，即 GrowthCurveHelper.CheckDatabaseVersion 的返回值
    /// </summary>
    public enum UpgradeResult
    {
        /// <summary>
        /// 版本相同
        /// </summary>
        Equal = 1,

        /// <summary>
        /// 数据库版本低于要求的版本
        /// </summary>
        Lower = 2
    }

    /// <summary>
    /// 性别
    /// </summary>
    public enum Sex : byte
    {
        /// <summary>
        /// 男孩
        /// </summary>
        Male = 1,

        /// <summary>
        /// 女孩
        /// </summary>
        Female = 2
    }

    /// <summary>
    /// 是否（1=是；2=否）
    /// </summary>
    public enum YesOrNo : byte
    {
        /// <summary>
        /// 是
        /// </summary>
        Yes = 1
    }

    /// <summary>
    /// 大运动发育里程碑
    /// </summary>
    public enum MilestoneType
    {
        /// <summary>
        /// 坐直
        /// </summary>
        SittingWithoutSupport,

        /// <summary>
        /// 站立(有支撑)
        /// </summary>
        StandingWithAssistance,

        /// <summary>
        /// 爬行(用手和膝盖)
        /// </summary>
        CrawlingWithHandAndKnees,

        /// <summary>
        /// 行走(有支撑)
        /// </summary>
        WalkingWithAssistance,

        /// <summary>
        /// 站立
        /// </summary>
        StandingAlone,

        /// <summary>
        /// 行走
        /// </summary>
        WalkingAlone
    }

    /// <summary>
    /// 导出状态（0 初始化 1 开始导出 2 导出成功 3 导出失败）
    /// </summary>
    public enum EnumExportStatus
    {
        Ready = 0,
        Exporting = 1,
        ExportSuccessed = 2,
        ExportError = 3
    }

    /// <summary>
    /// 导入状态
    /// </summary>
    public enum ModelImportStatus
    {
        Ready = 0,
        Importing = 1,
        Finished = 2,
        Error = 3
    }

    /// <summary>
    /// 食物查询方式
    /// </summary>
    public enum NutrientsSearchMode
    {
        /// <summary>
        /// 按营养素含量
        /// </summary>
        Nutrient,

        /// <summary>
        /// 按食物分类
        /// </summary>
        FoodCategory,

        /// <summary>
        /// 按食物名称
        /// </summary>
        FoodName
    }

    /// <summary>
    /// 按营养素含量排序的营养素，成员名即 FoodNutrition 表的列名
    /// </summary>
    public enum NutrientsSortName
    {
        /// <summary>
        /// 能量(kcal)
        /// </summary>
        [LocalizableDescription("能量(kcal)", typeof(string))]
        Energy
    }

    /// <summary>
    /// 按营养素含量排序的方向
    /// </summary>
    public enum NutrientsSortDirection
    {
        [LocalizableDescription("升序", typeof(string))]
        Ascending,
        [LocalizableDescription("降序", typeof(string))]
        Descending
    }

    /// <summary>
    /// 体力活动水平
    /// </summary>
    public enum PALGroup
    {
        /// <summary>
        /// 轻体力活动
        /// </summary>
        Light = 1,

        /// <summary>
        /// 中体力活动
        /// </summary>
        Middle = 2,

        /// <summary>
        /// 重体力活动
        /// </summary>
        Heavy = 3
    }

    /// <summary>
    /// 儿童人群分组，值为 PopulationGroup 表的 popg_iId
    /// </summary>
    public enum ChildPopulationGroup
    {
        腹内12月 = 1010,
        腹外1_6岁 = 1020,
        腹外7_12岁 = 1030,
        腹外13_18岁 = 1040
    }

    /// <summary>
    /// 妈妈人群分组，值为 PopulationGroup 表的 popg_iId
    /// </summary>
    public enum MotherPopulationGroup
    {
        孕早期19_49岁 = 2010,
        孕中期19_49岁 = 2020,
        孕晚期19_49岁 = 2030,
        哺乳期19_49岁 = 2040
    }

    /// <summary>
    /// 食物大类，值为 FoodCategory 表中大类的 FoodCategory_iId：小类编号的前两位（见 FoodHelper 的
    /// 小类编号），所以菌藻归在蔬菜类下（2540），蛋类与畜禽肉类同在 45 之下（4510 鸡蛋）。
    /// </summary>
    public enum FoodCategory
    {
        乳类及制品 = 10,
        谷类及制品 = 20,
        蔬菜类及制品 = 25,
        菌藻类 = 25,
        水果类及制品 = 30,
        坚果种子类 = 40,
        畜禽肉类及制品 = 45,
        蛋类及制品 = 45,
        水产品类及制品 = 50
    }
}

namespace Cyriza.WinApp.GrowthCurve.DomainModel
{
    /// <summary>
    /// 数据库表名
    /// </summary>
    public static class Table
    {
        public const string PopulationGroup = "PopulationGroup";
        public const string FoodCategory = "FoodCategory";
        public const string Food = "Food";
        public const string FoodArrangement = "FoodArrangement";
        public const string FoodList = "FoodList";
        public const string FoodNutrition = "FoodNutrition";
    }
}
