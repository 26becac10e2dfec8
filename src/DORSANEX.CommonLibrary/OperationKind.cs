namespace DORSANEX.CommonLibrary
{
    // the kind of document that made a voucher (SanadModel.OperKind)
    public enum OperationKind : byte
    {
        دریافت_پرداخت_خودکار = 118,
        واگذاری_چک = 120,
        پاس_چکدهنده = 121,
        وصول_چک = 122
    }
}
