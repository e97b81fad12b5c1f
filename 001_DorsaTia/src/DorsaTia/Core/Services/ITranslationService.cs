/*
 * Supplies the title and message texts for running out of storage.
 */
namespace DorsaTia.Core.Services
{
    public interface ITranslationService
    {
        string OutOfStorageTitle { get; }
        string OutOfStorageMessage { get; }
    }
}
