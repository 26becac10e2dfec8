#region Using

using DORSANEX.CRMData;
using DORSANEX.CRMModel;
#endregion
namespace ZalnoNix
{
    public class TblStatusBLL
    {
        public TblStatusBLL() { }
    }
}
