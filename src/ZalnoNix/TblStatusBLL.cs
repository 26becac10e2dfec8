/*
 * Empty class with only a parameterless constructor and no state.
 */
#region Using

#endregion
namespace ZalnoNix
{
    public class TblStatusBLL
    {
        public TblStatusBLL() { }
    }
}
