// Stand-in for MvvmCross (not served here): the trace contract the setup registers.
namespace MvvmCross.Platform.Platform
{
    public enum MvxTraceLevel
    {
    }

    public interface IMvxTrace
    {
    }
}
