namespace DorsaTia.UI.Wpf2D
{
    /// <summary>
    /// Stand-in for the hidden string constants: each holds its id as invariant decimal text.
    /// </summary>
    internal static class Consts
    {
        internal const string _1358 = "1358";
        internal const string _1359 = "1359";
    }
}
