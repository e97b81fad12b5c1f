namespace DorsaTia.Logic.Base
{
    public interface IPinnable
    {
        bool Pinned { get; set; }

        bool PreventScrollToTop { get; set; }
    }
}
