// Stand-in for AutoUpdater.NET, which the registry does not serve. Its update server can't be had
// here, so Start checks nothing and never offers an update.
namespace AutoUpdaterDotNET
{
    public static class AutoUpdater
    {
        public static void Start(string appCast)
        {
        }
    }
}
