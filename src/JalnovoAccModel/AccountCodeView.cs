/*
 * Declares AccountCodeView, which adds nothing to AccountCodeModel and is a separate type with the
 * same properties.
 */
namespace JalnovoAccModel
{
    public class AccountCodeView : AccountCodeModel
    {
    }
}
