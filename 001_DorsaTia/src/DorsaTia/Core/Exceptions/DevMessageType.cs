/*
 * Severity of a developer message: warning or error.
 */
namespace DorsaTia.Core.Exceptions
{
    public enum DevMessageType
    {
        Warning,
        Error
    }
}
