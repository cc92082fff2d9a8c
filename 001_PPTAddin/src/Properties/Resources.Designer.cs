namespace PPTAddIn.Properties
{
    using System.Resources;

    /// <summary>
    /// Strongly typed access to Resources.resx.
    /// </summary>
    internal class Resources
    {
        private static ResourceManager m_oResourceManager;

        internal static ResourceManager ResourceManager =>
            m_oResourceManager ?? (m_oResourceManager = new ResourceManager("PPTAddIn.Properties.Resources", typeof(Resources).Assembly));

        internal static string Product_Name => ResourceManager.GetString("Product_Name");
    }
}
