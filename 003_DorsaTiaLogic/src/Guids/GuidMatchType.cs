/*
 * Two-value enum choosing how GUID matches are classified.
 */
namespace DorsaTia.Logic.Guids
{
    public enum GuidMatchType
    {
        IdenticalsIgnoringOtherChars,
        IdenticalsAndOtherChars
    }
}
