using DORSANEX.CommonLibrary;

namespace Solrevex
{
    // The edition names of the older product line; ArgessAcc is this edition.
    public static class Systems
    {
        public const Aplus ArgessAcc = Aplus.Jalnovo;
    }
}
