/*
 * Holds one reference FoodModel for each food group, and the groups can be read and replaced
 * independently. There are fifteen slots: milk, soybean, two cereal kinds, vegetable, fruit, egg,
 * six livestock kinds, fish and cooking oil. Each is a plain field behind a get/set property with
 * no checks and no change notification.
 */
namespace Cyriza.WinApp.GrowthCurve
{
    /// <summary>
    /// Nothing here creates or loads FoodModel instances. Every slot is null until a caller assigns
    /// it, so readers must allow for nulls.
    /// </summary>
    public class FoodConvertReferenceModel
    {
        private FoodModel _milkReference;
        private FoodModel _soybeanReference;
        /// <summary>
        /// Cereal is split into a flour reference and a rice reference rather than one cereal slot.
        /// </summary>
        private FoodModel _cerealFlourReference;
        private FoodModel _cerealRiceReference;
        private FoodModel _vegetableReference;
        private FoodModel _fruitReference;
        private FoodModel _eggReference;
        /// <summary>
        /// Livestock has six separate slots, from pig through goose, each set on its own.
        /// </summary>
        private FoodModel _livestockPigReference;
        private FoodModel _livestockCowReference;
        private FoodModel _livestockSheepReference;
        private FoodModel _livestockChickenReference;
        private FoodModel _livestockDuckReference;
        private FoodModel _livestockGooseReference;
        private FoodModel _fishReference;
        private FoodModel _cookingoilReference;

        /// <summary>
        /// Leaves all fifteen references null.
        /// </summary>
        public FoodConvertReferenceModel()
        {
        }

        public FoodModel MilkReference
        {
            get { return _milkReference; }
            set { _milkReference = value; }
        }

        public FoodModel SoybeanReference
        {
            get { return _soybeanReference; }
            set { _soybeanReference = value; }
        }

        public FoodModel CerealFlourReference
        {
            get { return _cerealFlourReference; }
            set { _cerealFlourReference = value; }
        }

        public FoodModel CerealRiceReference
        {
            get { return _cerealRiceReference; }
            set { _cerealRiceReference = value; }
        }

        public FoodModel VegetableReference
        {
            get { return _vegetableReference; }
            set { _vegetableReference = value; }
        }

        public FoodModel FruitReference
        {
            get { return _fruitReference; }
            set { _fruitReference = value; }
        }

        public FoodModel EggReference
        {
            get { return _eggReference; }
            set { _eggReference = value; }
        }

        public FoodModel LivestockPigReference
        {
            get { return _livestockPigReference; }
            set { _livestockPigReference = value; }
        }

        public FoodModel LivestockCowReference
        {
            get { return _livestockCowReference; }
            set { _livestockCowReference = value; }
        }

        public FoodModel LivestockSheepReference
        {
            get { return _livestockSheepReference; }
            set { _livestockSheepReference = value; }
        }

        public FoodModel LivestockChickenReference
        {
            get { return _livestockChickenReference; }
            set { _livestockChickenReference = value; }
        }

        public FoodModel LivestockDuckReference
        {
            get { return _livestockDuckReference; }
            set { _livestockDuckReference = value; }
        }

        public FoodModel LivestockGooseReference
        {
            get { return _livestockGooseReference; }
            set { _livestockGooseReference = value; }
        }

        public FoodModel FishReference
        {
            get { return _fishReference; }
            set { _fishReference = value; }
        }

        public FoodModel CookingoilReference
        {
            get { return _cookingoilReference; }
            set { _cookingoilReference = value; }
        }
    }
}
