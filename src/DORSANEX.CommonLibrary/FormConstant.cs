/*
 * Holds two nested enums with explicit numbers; SanadRadif is byte-backed and DaryaftType
 * int-backed.
 */
namespace DORSANEX.CommonLibrary
{
    public static class FormConstant
    {
        public enum SanadRadif : byte
        {
            FromDarFirst = 1,
            FromDarLast = 2
        }

        public enum DaryaftType
        {
            Tamin = 3
        }
    }
}
