/*
 * Exposes the icons folder; IconServiceBase returns the store-relative name Icons.
 */
namespace DorsaTia.Core.Services
{
    public interface IIconService
    {
        string LocalIconsFolder { get; }
    }
}
