/*
 * Extends the food nutrient model with an optional protein upper bound that raises change
 * notification through the base setter and is carried along by CopyFrom.
 */
using System.ComponentModel;

namespace Cyriza.WinApp.GrowthCurve
{
    public class FoodNutrientRNIModel : FoodNutrientModel
    {
        private double? _protein_upper;

        public FoodNutrientRNIModel()
        {
        }

        [Bindable(true)]
        public double? Protein_Upper 
        {
            get { return _protein_upper; }
            set
            {
                SetPropertyValue<double?>("Protein_Upper", ref _protein_upper, value);
            }
        }

        public override void CopyFrom(FoodNutrientModel source)
        {
            base.CopyFrom(source);
            // When the source is a plain FoodNutrientModel, the cast yields null and Protein_Upper
            // keeps its current value.
            FoodNutrientRNIModel rniModel = source as FoodNutrientRNIModel;
            if(rniModel != null)
            {
                Protein_Upper = rniModel.Protein_Upper;
            }
        }
    }
}
