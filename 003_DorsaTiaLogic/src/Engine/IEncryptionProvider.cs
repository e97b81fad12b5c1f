/*
 * Declares no members; implementers share only this type.
 */
namespace DorsaTia.Logic.Engine
{
    public interface IEncryptionProvider
    {
    }
}
