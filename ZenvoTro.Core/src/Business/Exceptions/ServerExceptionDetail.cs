/*
 * Detail codes a server error can carry, mostly about rejected input: password rules (digit,
 * letter, case and special-character counts, forbidden words, reuse, login inside), lengths,
 * ranges, duplicates and folder creation. Values run from 0 in declaration order, so inserting a
 * member shifts every later value.
 */
namespace ZenvoTro.Core.Business.Exceptions
{
    public enum ServerExceptionDetail
    {
        NotEnoughDigits,
        NotEnoughLetters,
        NotEnoughLettersLower,
        NotEnoughLettersUpper,
        NotEnoughSpecialChars,
        ForbiddenWord,
        AlreadyUsed,
        OldPasswordMismatch,
        ContainsLogin,
        UnauthorizedSharingType,
        ContainsDuplicates,
        InvalidValue,
        GeneratedPassword,
        Empty,
        TooLong,
        OutOfRange,
        TooShort,
        Inactive,
        InvalidCharacters,
        TooManyElements,
        Required,
        FolderCreation,
    }
}
