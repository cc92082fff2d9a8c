// Stand-in for the ClickOnce upgrade infrastructure: there is no deployment here, so there is no
// environment to switch to.
namespace ClickonceUpgradeInfra
{
    public static class UpgradeHandler
    {
        public static bool HandleApplicationEnvironmentSwitch(string sEnvironment = null)
        {
            return false;
        }
    }
}
