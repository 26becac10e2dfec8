namespace DORSANEX.CommonLibrary
{
    // what SanadData.CheckCredSanad checks a voucher for
    public enum SanadKind : byte
    {
        MoavaghApplyImmediately = 1
    }
}
