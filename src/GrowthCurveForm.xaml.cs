/*
 * Hosts the growth curve window and several WPF helpers used with it. The window copies its
 * constructor arguments into the shared GrowthCurveModel and hands itself to the controller, which
 * binds commands and loads data. After that it reloads the model whenever one of five
 * curve-setting properties changes. Printing rebuilds the curve at page size on an off-screen
 * canvas. Alongside are a validation rule for optional numeric text, a range check for nullable
 * doubles, a solver that turns knots into smooth cubic Bezier control points, and two one-way
 * binding converters.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.ComponentModel;

namespace Cyriza.WinApp.GrowthCurve
{
    public partial class GrowthCurveForm : Window
    {
        /// <summary>
        /// Shared with the controller through GetModel, and used as DataContext until the window
        /// closes.
        /// </summary>
        private GrowthCurveModel _model;
        private GrowthCurveController _controller;

        private ChildModel _child;
        private ICollectionView _visitCardsView;
        private VisitCardModel _visitCard;
        private GrowthCompareModel _compareResult;

        /// <summary>
        /// Passed to the curve plotter when printing and exposed to the controller through
        /// GetConfig.
        /// </summary>
        private ConfigModel _config;

        public GrowthCurveForm(GrowthCurveModel model, GrowthCurveController controller,
            CalculateType type, ChildModel child, ICollectionView visitCardsView, VisitCardModel visitCard,
            GrowthCompareModel compareResult, ConfigModel config)
        {
            InitializeComponent();

            _child = child;
            _visitCardsView = visitCardsView;
            _visitCard = visitCard;
            _compareResult = compareResult;
            _config = config;

            _model = model;
            _model.CurveType = type;
            _model.Child = child;
            _model.VisitCard = visitCard;
            _model.VisitCardsView = visitCardsView;
            _model.CompareResult = compareResult;

            _controller = controller;
            _controller.SetView(this);
            _controller.LoadCommandBinding();
            _controller.LoadData();

            // Subscribed after the property assignments and the controller's first load, so none
            // of those trigger a reload through this handler.
            _model.PropertyChanged += new PropertyChangedEventHandler(GrowthCurveMoel_PropertyChanged);

            this.DataContext = _model;
        }

        private void GrowthCurveMoel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Reads DataContext rather than _model, so that events arriving after Window_Closed
            // has cleared it are ignored.
            GrowthCurveModel model = (GrowthCurveModel)this.DataContext;
            if (model == null)
            {
                return;
            }

            // Changes to any other property name do not reload the model.
            if (e.PropertyName == "CurveType" || e.PropertyName == "CurveMethod" || e.PropertyName == "CurvePoint"
                || e.PropertyName == "CurvePeriod" || e.PropertyName == "ShowMarkedline")
            {
                model.LoadData();
            }
        }

        public GrowthCurveModel GetModel()
        {
            return _model;
        }

        public ConfigModel GetConfig()
        {
            return _config;
        }

        private void PrintButton_Click(object sender, RoutedEventArgs e)
        {
            PrintDialog pd = new PrintDialog();
            // Only the all-pages choice is offered; the user cannot type a page range.
            pd.PageRangeSelection = PageRangeSelection.AllPages;
            pd.UserPageRangeEnabled = false;
            if (pd.ShowDialog() == true)
            {
                // The printed visual is built fresh at the printable area size rather than reused
                // from the on-screen plotter.
                Visual curve = CreatePrintableCurves(pd.PrintableAreaWidth, pd.PrintableAreaHeight, GetModel());
                pd.PrintVisual(curve, "打印“" + _child.NickName + "”的成长曲线");
            }
        }

        private Visual CreatePrintableCurves(double width, double height, GrowthCurveModel model)
        {
            Canvas canvas = new Canvas();

            double padding = 20;
            double marginV = 20;
            double printWidth = width;
            double printHeight = height;
            // On a portrait page the plot height is cut to three quarters of the width, giving a
            // 4:3 landscape plot; on a landscape page the full height is kept.
            if (printWidth < printHeight)
            {
                printHeight = printWidth * 0.75;
            }
            printWidth = printWidth - padding * 2;
            printHeight = printHeight - marginV * 2;
            Canvas curveCanvas = growthCurvePlotter.CreateGrowthCurves(printWidth, printHeight, model, GetConfig(), true);
            // Offsets centre the plot in the full area. For an 816 by 1056 area the plot becomes
            // 776 by 572, so the left offset is 20 and the top offset is 242.
            double marginH = (height - printHeight) / 2;
            double marginWidth = (width - printWidth) / 2;
            curveCanvas.Margin = new Thickness(marginWidth, marginH, 0, 0);
            canvas.Children.Add(curveCanvas);

            Size canvasSize = new Size(width, height);
            // The canvas is never shown in a window, so it must be measured and arranged here or
            // it would print without layout.
            canvas.Measure(canvasSize);
            canvas.Arrange(new Rect(new Point(), canvasSize));
            canvas.UpdateLayout();

            return canvas;
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // Leaves the model subscribed, but the PropertyChanged handler now returns early.
            this.DataContext = null;
        }
    }

    public class NullableDoubleValidationRule : ValidationRule
    {
        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            // Null or empty text is valid, so an optional field can be left blank.
            if (value == null || value.ToString() == string.Empty)
            {
                return ValidationResult.ValidResult;
            }
            try
            {
                // Parsed as a decimal with the thread's current culture, not the cultureInfo
                // argument; any parse exception gives the result asking for a number.
                decimal.Parse(value.ToString());
            }
            catch (Exception)
            {
                return new ValidationResult(false, "请输入数值。");
            }
            return ValidationResult.ValidResult;
        }
    }

    public class DoubleValidationHelper : ValidationHelperBase
    {
        /// <summary>
        /// Returns true when the value is null and nulls are allowed, or when it lies between
        /// minValue and maxValue inclusive; e is created on every call and gets a description only
        /// on failure. With bounds 0 and 200, a value of 200 passes, while 200.5 sets the
        /// greater-than message and returns false.
        /// </summary>
        public static bool DoubleScopeRule(string propertyName, string propertyFriendlyName, double? propertyValue,
            double minValue, double maxValue, bool allowNullValue,
            out ValidationErrArgs e)
        {
            string ruleName = "StringLengthRule";
            bool valid = true;
            e = CreateValidationErrArgs(propertyName, propertyFriendlyName, ruleName);
            //The value can be null
            if (allowNullValue == true && propertyValue == null)
            {
                return valid;
            }
            if (propertyValue == null)
            {
                e.ErrorDescription = string.Format("{0} 不能为空。", propertyFriendlyName);
                valid = false;
                return valid;
            }
            // Both bounds are inclusive, and a value that breaks one sets the description for that
            // side.
            if (propertyValue < minValue)
            {
                e.ErrorDescription = string.Format("{0} 的数值不能小于 {1}。", propertyFriendlyName, minValue);
                valid = false;
            }
            if (propertyValue > maxValue)
            {
                e.ErrorDescription = string.Format("{0} 的数值不能大于 {1}。", propertyFriendlyName, maxValue);
                valid = false;
            }
            return valid;
        }
    }

    /// <summary>
    /// Controls intermediate control points of cubic bezier segments for closed or 
    /// open-ended path.
    /// </summary>
    public static class BesizerSplineHelper
    {
        /// <summary>
        /// Get open-ended Bezier Spline Control Points.
        /// </summary>
        /// <param name="knots">Input Knot Bezier spline points.</param>
        /// <param name="firstControlPoints">Output First Control points 
        /// array of knots.Length - 1 length.</param>
        /// <param name="secondControlPoints">Output Second Control points 
        /// array of knots.Length - 1 length.</param>
        public static void GetCurveControlPoints(Point[] knots,
            out Point[] firstControlPoints,
            out Point[] secondControlPoints)
        {
            // n counts spans, one fewer than knots, so fewer than two knots yield empty arrays.
            int n = knots.Length - 1;
            if (n < 1)
            {
                firstControlPoints = new Point[0];
                secondControlPoints = new Point[0];
                return;
            }
            // Two knots give one span, the straight line between them.
            if (n == 1)
            {
                // The first control sits one third of the way from the first knot to the second,
                // and the second control is the first knot reflected through it. Knots (0,0) and
                // (3,3) give (1,1) and (2,2).
                firstControlPoints = new Point[] { new Point((2 * knots[0].X + knots[1].X) / 3, (2 * knots[0].Y + knots[1].Y) / 3) };
                secondControlPoints = new Point[] { new Point(2 * firstControlPoints[0].X - knots[0].X, 2 * firstControlPoints[0].Y - knots[0].Y) };
                return;
            }

            // Calculate first Bezier control points
            // Right hand side vector
            double[] rhs = new double[n];

            // Set right hand side X values
            for (int i = 1; i < n - 1; ++i)
                rhs[i] = 4 * knots[i].X + 2 * knots[i + 1].X;
            rhs[0] = knots[0].X + 2 * knots[1].X;
            // The last row is halved so that its diagonal is 3.5 and its left neighbour 1, the
            // shape GetFirstControlPoints expects.
            rhs[n - 1] = (8 * knots[n - 1].X + knots[n].X) / 2.0;


            // Get first control points X-values
            double[] x = GetFirstControlPoints(rhs);
            // Set right hand side Y values
            for (int i = 1; i < n - 1; ++i)
                rhs[i] = 4 * knots[i].Y + 2 * knots[i + 1].Y;
            // rhs is reused for Y, and every entry is overwritten, by the loop for rows 1 to n-2
            // and here for the first and last rows, so no X value carries over.
            rhs[0] = knots[0].Y + 2 * knots[1].Y;
            rhs[n - 1] = (8 * knots[n - 1].Y + knots[n].Y) / 2.0;


            // Get first control points Y-values
            double[] y = GetFirstControlPoints(rhs);

            // Fill output arrays.
            firstControlPoints = new Point[n];
            secondControlPoints = new Point[n];

            // Each second control reflects the next span's first control through their shared
            // knot, so the spans meet with matching tangents. The last span's second control is
            // the midpoint of the end knot and that span's first control. In the example the X
            // values are 2 - 4/3 = 2/3 and (2 + 4/3)/2 = 5/3.
            for (int i = 0; i < n; ++i)
            {
                // First control point
                firstControlPoints[i] = new Point(x[i], y[i]);
                // Second control point
                if (i < n - 1)
                    secondControlPoints[i] = new Point(2 * knots[i + 1].X - x[i + 1], 2 * knots[i + 1].Y - y[i + 1]);
                else
                    secondControlPoints[i] = new Point((knots[n].X + x[n - 1]) / 2, (knots[n].Y + y[n - 1]) / 2);
            }
        }

        /// <summary>
        /// Solves a tridiagonal system for one of coordinates (x or y) 
        /// of first Bezier control points.
        /// </summary>
        /// <param name="rhs">Right hand side vector.</param>
        /// <returns>Solution vector.</returns>
        private static double[] GetFirstControlPoints(double[] rhs)
        {
            // Thomas algorithm with diagonal 2 at the first row, 3.5 at the last and 4 inside, and 1
            // off the diagonal; it runs in O(n).
            int n = rhs.Length;
            double[] x = new double[n]; // Solution vector.
            double[] tmp = new double[n]; // Temp workspace.

            // b holds the current modified diagonal, and tmp keeps each row's eliminated
            // coefficient for back substitution. With rhs 2 and 5, x[0] is 1, then b = 3.5 - 0.5 =
            // 3 and x[1] = (5 - 1)/3 = 4/3. Back substitution gives x[0] = 1 - 0.5 * 4/3 = 1/3.
            double b = 2.0;
            x[0] = rhs[0] / b;
            for (int i = 1; i < n; i++) // Decomposition and forward substitution.
            {
                tmp[i] = 1 / b;
                b = (i < n - 1 ? 4.0 : 3.5) - tmp[i];
                x[i] = (rhs[i] - x[i - 1]) / b;
            }
            for (int i = 1; i < n; i++)
                x[n - i - 1] -= tmp[n - i] * x[n - i]; // Backsubstitution.

            return x;
        }
    }

    /// <summary>
    /// Any non-null value gets the normal pointer image and null gets the gray one. OnLoad reads
    /// the file fully during EndInit, and any failure returns an empty BitmapImage instead of
    /// throwing. ConvertBack throws, so the binding can only be one-way.
    /// </summary>
    [ValueConversion(typeof(double?), typeof(BitmapImage))]
    public class DashboardPointerImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string imageUri = "pack://application:,,,/Images/Dashboard_Pointer.png";
            if (value == null)
            {
                imageUri = "pack://application:,,,/Images/Dashboard_Pointer_Gray.png";
            }

            Uri pointerUri = new Uri(imageUri, UriKind.Absolute);

            BitmapImage bitmap;
            try
            {
                bitmap = new BitmapImage();
                bitmap.BeginInit();
                bitmap.CacheOption = BitmapCacheOption.OnLoad;
                bitmap.UriSource = pointerUri;
                bitmap.EndInit();
            }
            catch
            {
                bitmap = new BitmapImage();
            }

            return bitmap;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    [ValueConversion(typeof(string), typeof(string))]
    public class ChildNumberToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Wraps non-empty text in parentheses, so "12" becomes "(12)"; null or empty text
            // gives an empty string, so nothing is shown.
            string inputValue = (string)value;
            if (!string.IsNullOrEmpty(inputValue))
            {
                return string.Format("({0})", inputValue);
            }
            else
            {
                return string.Empty;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
