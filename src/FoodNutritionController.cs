/*
 * Holds a FoodNutritionView and forwards the loading and clearing of child and food arrangement
 * data to the model that the view exposes.
 */
namespace Cyriza.WinApp.GrowthCurve
{
    public class FoodNutritionController
    {
        private FoodNutritionView _view;

        public FoodNutritionController()
        {
        }

        public void SetView(FoodNutritionView view)
        {
            _view = view;
        }

        public FoodNutritionView GetView()
        {
            return _view;
        }

        public void LoadCommandBinding()
        {
        }

        public void LoadData(ChildModel child, FoodArrangementModel foodArrangement)
        {
            // SetView must run first, because with no view attached _view is null and this call
            // throws.
            _view.GetModel().LoadData(child, foodArrangement);
        }

        public void ClearData()
        {
            _view.GetModel().ClearData();
        }
    }
}
