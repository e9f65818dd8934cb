/*
 * Abstract base whose subclasses report a named screen view.
 */
namespace PriviNix.Interfaces
{
    public abstract class GoogleAnalyticsAbstract
    {
        public abstract void SendView(string viewName);
    }
}
