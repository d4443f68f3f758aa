/*
 * Declares an empty abstract factory base and an empty SQL-named subclass of it.
 */
namespace Cyriza.WinApp.GrowthCurve
{
    public abstract class AbstractDALFactory
    {
        protected AbstractDALFactory()
        {
        }
    }

    public class SqlDALFactory : AbstractDALFactory
    {
    }
}
