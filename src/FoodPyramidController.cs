/*
 * Holds a FoodPyramidView and forwards loading and clearing of food-arrangement data to that
 * view's model, so SetView must be called before LoadData or ClearData, because the view starts
 * null.
 */
using System.Windows;
using System.Windows.Controls;

namespace Cyriza.WinApp.GrowthCurve
{
    public class FoodPyramidController
    {
        FoodPyramidView _view = null;

        public FoodPyramidController()
        {

        }

        public FoodPyramidView GetView()
        {
            return _view;
        }

        public void SetView(FoodPyramidView view)
        {
            _view = view;
        }

        public void LoadCommandBinding()
        {
        }

        /// <summary>
        /// The view's model is fetched on each call, so a view replaced through SetView takes
        /// effect immediately.
        /// </summary>
        public void LoadData(FoodArrangementModel foodArrangement)
        {
            _view.GetModel().LoadData(foodArrangement);
        }

        public void ClearData() {
            _view.GetModel().ClearData();
        }
    }
}
