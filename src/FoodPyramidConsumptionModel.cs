/*
 * Holds one set of food consumption amounts as fifteen double values, one per food category, each
 * stored in its own private field and exposed through a get/set property. Nothing is computed or
 * checked here: values go in through the setters and come back unchanged through the getters, so
 * callers can set and read them in any order.
 */
using System.Windows;
using System.Windows.Controls;

namespace Cyriza.WinApp.GrowthCurve
{
    public class FoodPyramidConsumptionModel
    {
        /// <summary>
        /// Each field is 0.0 until its property is set, so a category never assigned reads back as
        /// zero consumption.
        /// </summary>
        private double _milk;
        private double _soybean;
        private double _cereal;
        private double _vegetable;
        private double _fruit;
        private double _nut;
        private double _egg;
        private double _livestockPig;
        private double _livestockCow;
        private double _livestockSheep;
        private double _livestockChicken;
        private double _livestockDuck;
        private double _livestockGoose;
        private double _fish;
        private double _cookingoil;

        /// <summary>
        /// The constructor sets nothing, so a new instance starts with all fifteen amounts at 0.0.
        /// </summary>
        public FoodPyramidConsumptionModel()
        {

        }

        /// <summary>
        /// The setters do no range checks, so negative, NaN or infinite values are stored exactly
        /// as given.
        /// </summary>
        public double Milk
        {
            get { return _milk; }
            set { _milk = value; }
        }

        public double Soybean
        {
            get { return _soybean; }
            set { _soybean = value; }
        }

        public double Cereal
        {
            get { return _cereal; }
            set { _cereal = value; }
        }

        public double Vegetable
        {
            get { return _vegetable; }
            set { _vegetable = value; }
        }

        public double Fruit
        {
            get { return _fruit; }
            set { _fruit = value; }
        }

        public double Nut
        {
            get { return _nut; }
            set { _nut = value; }
        }

        public double Egg
        {
            get { return _egg; }
            set { _egg = value; }
        }

        /// <summary>
        /// The six Livestock properties are independent values; no total across them is kept, so a
        /// caller needing one must add them itself.
        /// </summary>
        public double LivestockPig
        {
            get { return _livestockPig; }
            set { _livestockPig = value; }
        }

        public double LivestockCow
        {
            get { return _livestockCow; }
            set { _livestockCow = value; }
        }

        public double LivestockSheep
        {
            get { return _livestockSheep; }
            set { _livestockSheep = value; }
        }

        public double LivestockChicken
        {
            get { return _livestockChicken; }
            set { _livestockChicken = value; }
        }

        public double LivestockDuck
        {
            get { return _livestockDuck; }
            set { _livestockDuck = value; }
        }

        public double LivestockGoose
        {
            get { return _livestockGoose; }
            set { _livestockGoose = value; }
        }

        public double Fish
        {
            get { return _fish; }
            set { _fish = value; }
        }

        /// <summary>
        /// Like every property above, this one only reads and writes its own backing field.
        /// </summary>
        public double Cookingoil
        {
            get { return _cookingoil; }
            set { _cookingoil = value; }
        }
    }
}
