/*
 * Parses ProductInfo.Version into a new Version on every read; a malformed string throws.
 */
using System;
using DorsaTia.Product;

namespace DorsaTia.Core.Resources
{
    public static class AppEnvironment
    {
        public static Version ApplicationVersion
        {
            get { return new Version(ProductInfo.Version); }
        }
    }
}
