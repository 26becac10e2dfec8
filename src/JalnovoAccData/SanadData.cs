using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using DORSANEX.CommonLibrary;
using JalnovoAccModel;

namespace JalnovoAccData
{
    // Vouchers (tblSanad) and their rows (tblSanadrad). Status "0" is a temporary voucher, "1" an approved one;
    // a deleted voucher stays in the table with IsDeleted set.
    public static class SanadData
    {
        private const string Live = "IsDeleted = 0";

        // Saves a new voucher, or replaces an existing one (header and rows, and a deleted one comes back);
        // an empty SanadNo keeps the voucher's number or takes the next number of the year.
        public static Guid Insert(SanadModel Sanad, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            if (Sanad.FinancialYear == 0)
                Sanad.FinancialYear = int.Parse(Sanad.SanadDate.Substring(0, 4));
            SanadModel old = Sanad.GSanadID == Guid.Empty ? null : DbHelper.SelectOne<SanadModel>("SELECT * FROM tblSanad WHERE GSanadID = @GSanadID",
                new { Sanad.GSanadID }, SqlCon, SqlTran, DatabaseName);
            if (string.IsNullOrEmpty(Sanad.SanadNo))
                Sanad.SanadNo = old != null && old.FinancialYear == Sanad.FinancialYear ? old.SanadNo : MaxSanadNo(Sanad.FinancialYear, Guid.Empty, SqlCon, SqlTran, DatabaseName);
            var args = new
            {
                GSanadID = Sanad.GSanadID != Guid.Empty ? Sanad.GSanadID : Guid.NewGuid(), Sanad.SanadNo, Sanad.SanadDate, SanadDesc = Sanad.SanadDesc ?? "", Sanad.FinancialYear,
                Status = Sanad.Status ?? "0", Sanad.GOperID, Sanad.OperKind, Sanad.CreatedBy, CreatedDate = Sanad.CreatedDate ?? "", Sanad.LastUpdatedBy,
                LastUpdatedDate = Sanad.LastUpdatedDate ?? "", Sanad.OkBy, OkDate = Sanad.OkDate ?? ""
            };
            if (old == null)
                DbHelper.Execute("INSERT INTO tblSanad (GSanadID, SanadNo, SanadDate, SanadDesc, FinancialYear, Status, GOperID, OperKind, CreatedBy, CreatedDate, LastUpdatedBy, " +
                    "LastUpdatedDate, OkBy, OkDate, IsDeleted) VALUES (@GSanadID, @SanadNo, @SanadDate, @SanadDesc, @FinancialYear, @Status, @GOperID, @OperKind, @CreatedBy, " +
                    "@CreatedDate, @LastUpdatedBy, @LastUpdatedDate, @OkBy, @OkDate, 0)", args, SqlCon, SqlTran, DatabaseName);
            else
            {
                DbHelper.Execute("UPDATE tblSanad SET SanadNo = @SanadNo, SanadDate = @SanadDate, SanadDesc = @SanadDesc, FinancialYear = @FinancialYear, Status = @Status, " +
                    "GOperID = @GOperID, OperKind = @OperKind, LastUpdatedBy = @LastUpdatedBy, LastUpdatedDate = @LastUpdatedDate, OkBy = @OkBy, OkDate = @OkDate, " +
                    "IsDeleted = 0, DeletedBy = NULL, DeletedDate = NULL WHERE GSanadID = @GSanadID", args, SqlCon, SqlTran, DatabaseName);
                SanadradData.DeleteBySanadID(args.GSanadID, SqlCon, SqlTran, DatabaseName);
            }
            Sanad.GSanadID = args.GSanadID;
            SanadradData.Insert(Sanad.GSanadID, Sanad.lstSanadrad, SqlCon, SqlTran, DatabaseName);
            return Sanad.GSanadID;
        }

        // Keeps the voucher as deleted, with who deleted it and when.
        public static void Delete(Guid GSanadID, Guid GuCode, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            DbHelper.Execute("UPDATE tblSanad SET IsDeleted = 1, DeletedBy = @GuCode, DeletedDate = @Today WHERE GSanadID = @GSanadID",
                new { GSanadID, GuCode, Today = AHelper.ToShamsi(DateTime.Now) }, SqlCon, SqlTran, DatabaseName);
        }

        public static void DeleteByGOperId(Guid GOperID, int OperKind, Guid GuCode, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            DbHelper.Execute("UPDATE tblSanad SET IsDeleted = 1, DeletedBy = @GuCode, DeletedDate = @Today WHERE GOperID = @GOperID AND OperKind = @OperKind AND " + Live,
                new { GOperID, OperKind, GuCode, Today = AHelper.ToShamsi(DateTime.Now) }, SqlCon, SqlTran, DatabaseName);
        }

        public static SanadModel Select(Guid GSanadID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            return WithRows(DbHelper.SelectOne<SanadModel>("SELECT * FROM tblSanad WHERE GSanadID = @GSanadID AND " + Live, new { GSanadID }, SqlCon, SqlTran, DatabaseName),
                SqlCon, SqlTran, DatabaseName);
        }

        public static SanadModel SelectByOperID_OperKind(Guid GOperID, int OperKind, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            return WithRows(DbHelper.SelectOne<SanadModel>("SELECT * FROM tblSanad WHERE GOperID = @GOperID AND OperKind = @OperKind AND " + Live,
                new { GOperID, OperKind }, SqlCon, SqlTran, DatabaseName), SqlCon, SqlTran, DatabaseName);
        }

        // Refuses to save or delete (Kind 2) a voucher that is approved, or one dated before an approved voucher.
        public static void CheckCredSanad(SanadModel Sanad, byte Kind, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            CheckCredSanad(Sanad.GSanadID, Sanad.SanadDate, Kind, SqlCon, SqlTran, DatabaseName);
            CheckDate(Sanad.SanadDate, Kind, SqlCon, SqlTran, DatabaseName);
        }

        public static void CheckCredSanad(Guid GSanadID, string SanadDate, byte Kind, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            SanadModel old = DbHelper.SelectOne<SanadModel>("SELECT * FROM tblSanad WHERE GSanadID = @GSanadID AND " + Live, new { GSanadID }, SqlCon, SqlTran, DatabaseName);
            if (old == null)
                return;
            if (old.Status == "1")
                throw new Exception("سند شماره " + old.SanadNo + " تایید شده است و امکان " + ActionName(Kind) + " آن وجود ندارد.");
            CheckDate(string.CompareOrdinal(old.SanadDate, SanadDate ?? old.SanadDate) < 0 ? old.SanadDate : SanadDate ?? old.SanadDate, Kind, SqlCon, SqlTran, DatabaseName);
        }

        private static void CheckDate(string SanadDate, byte Kind, SqlConnection SqlCon, SqlTransaction SqlTran, string DatabaseName)
        {
            object last = DbHelper.Scalar("SELECT MAX(SanadDate) FROM tblSanad WHERE Status = '1' AND " + Live, null, SqlCon, SqlTran, DatabaseName);
            if (last != null && string.CompareOrdinal(last.ToString(), SanadDate) > 0)
                throw new Exception("اسناد تا تاریخ " + last + " تایید شده اند و امکان " + ActionName(Kind) + " سند در تاریخ " + SanadDate + " وجود ندارد.");
        }

        private static string ActionName(byte Kind)
        {
            return Kind == (byte)FormConstant.SanadRadif.FromDarLast ? "حذف" : "ثبت";
        }

        // Next voucher number of the year, six digits.
        public static string MaxSanadNo(int FinancialYear, Guid gCompanyID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            object max = DbHelper.Scalar("SELECT MAX(CAST(SanadNo AS INT)) FROM tblSanad WHERE FinancialYear = @FinancialYear AND " + Live,
                new { FinancialYear }, SqlCon, SqlTran, DatabaseName);
            return (Convert.ToInt64(max ?? 0) + 1).ToString().PadLeft(6, '0');
        }

        private static SanadModel WithRows(SanadModel Sanad, SqlConnection SqlCon, SqlTransaction SqlTran, string DatabaseName)
        {
            if (Sanad != null)
                Sanad.lstSanadrad = SanadradData.SelectAll(Sanad.GSanadID, "SanadradId", SqlCon, SqlTran, DatabaseName);
            return Sanad;
        }
    }
}
