/*
 * Lists the values AHelper.SystemType takes, Jalnovo being its default.
 */
namespace DORSANEX.CommonLibrary
{
    public enum Aplus
    {
        Jalnovo,
        Argess,
        ARGESS,
        Artina,
        Accounting,
        Hesabdari,
        Standard,
        Debit
    }
}
