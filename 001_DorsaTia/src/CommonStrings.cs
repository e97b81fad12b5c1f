/// <summary>
/// Argument messages of EncryptionProvider.Protect/Unprotect.
/// </summary>
public static class CommonStrings
{
    public const string kJintAssertPropertyKey = "The entropy must be 16 characters long.";
    public const string kJintAssertFunctionKey = "The salt must be 8 characters long.";
}
