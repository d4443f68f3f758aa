using System.Windows;
using System.Windows.Controls;

namespace Cyriza.WinApp.GrowthCurve
{
	/// <summary>
	/// GrowthCurveForm的Controller类
	/// </summary>
	public class GrowthCurveController
	{
		private GrowthCurveForm _view;
		/// <summary>
		/// GrowthCurveController构造函数
		/// </summary>
		public GrowthCurveController()
		{
		}
		public void SetView(GrowthCurveForm view)
		{
			_view = view;
		}
		/// <summary>
		/// 装载Command绑定
		/// </summary>
		public void LoadCommandBinding()
		{
		}
		/// <summary>
		/// GrowthCurveForm数据加载方法
		/// </summary>
		public void LoadData()
		{
			// Delegates loading to the view's model. SetView must have been called first.
			_view.GetModel().LoadData();
		}
	}
}
