using DorsaTia.Product;

namespace DorsaTia.Windows.Common.App
{
    public static class Common
    {
        /// <summary>
        /// The title of the main window.
        /// </summary>
        public static string Name
        {
            get { return ProductInfo.ProductNameDesktop; }
        }
    }
}
