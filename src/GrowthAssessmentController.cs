/*
 * Forwards assessment requests to the model of a GrowthAssessmentView: each data method fetches
 * the view's model through GetModel and passes the call through.
 */
namespace Cyriza.WinApp.GrowthCurve
{
    public class GrowthAssessmentController
    {
        private GrowthAssessmentView _view;

        public GrowthAssessmentController() { }

        /// <summary>
        /// SetView must run before LoadAssessmentData, ClearData or SetFetchingText, because each
        /// of them dereferences the stored view.
        /// </summary>
        public void SetView(GrowthAssessmentView view)
        {
            _view = view;
        }

        public GrowthAssessmentView GetView()
        {
            return _view;
        }

        public void LoadCommandBinding()
        {
        }

        public void LoadAssessmentData(GrowthCompareModel compareModel)
        {
            _view.GetModel().LoadAssessmentData(compareModel);
        }

        public void ClearData() 
        {
            _view.GetModel().ClearData();
        }

        public void SetFetchingText() 
        {
            _view.GetModel().SetFetchingText();
        }
    }
}
