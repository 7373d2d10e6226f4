// Stand-in for the library that shows the plug-in's windows in the host: there is no host UI here,
// so both calls do nothing.
namespace Awesome.Iiko.ViewSession
{
    public static class ViewSession
    {
        public static void Initialize()
        {
        }

        public static void Shutdown()
        {
        }
    }
}
