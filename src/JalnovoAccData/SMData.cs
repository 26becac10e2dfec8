using System.Collections.Generic;
using System.Data.SqlClient;
using JalnovoAccModel;

namespace JalnovoAccData
{
    // Statement lines (tblSM): TCode "SZ..." lines make the profit and loss statement; a formula names accounts as "C<AccCode>" and other lines by TCode.
    public static class SMData
    {
        // An empty line when there is no such code.
        public static SMTarazModel Select(string TCode, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            return DbHelper.SelectOne<SMTarazModel>("SELECT * FROM tblSM WHERE TCode = @TCode", new { TCode }, SqlCon, SqlTran, DatabaseName) ?? new SMTarazModel();
        }

        public static List<SMTarazModel> SelectSZ(SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            return DbHelper.Select<SMTarazModel>("SELECT * FROM tblSM WHERE TCode LIKE 'SZ%' ORDER BY TCode", null, SqlCon, SqlTran, DatabaseName);
        }

        // Each account's amounts in the year: Debit/Credit from FromDate to ToDate, DebitAvaldore/CreditAvaldore before FromDate.
        // Longer codes come first, so that replacing "C41" in a formula does not cut into "C4101".
        public static List<SMTarazModel> SelectSmSodZian(string FromDate, string ToDate, int year, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            return DbHelper.Select<SMTarazModel>("SELECT c.AccCode, SUM(CASE WHEN s.SanadDate >= @FromDate THEN r.Debit ELSE 0 END) AS Debit, " +
                "SUM(CASE WHEN s.SanadDate >= @FromDate THEN r.Credit ELSE 0 END) AS Credit, SUM(CASE WHEN s.SanadDate < @FromDate THEN r.Debit ELSE 0 END) AS DebitAvaldore, " +
                "SUM(CASE WHEN s.SanadDate < @FromDate THEN r.Credit ELSE 0 END) AS CreditAvaldore FROM tblSanadrad r JOIN tblSanad s ON s.GSanadID = r.GSanadID " +
                "JOIN tblCoding c ON c.GAccID = r.GAccID WHERE s.IsDeleted = 0 AND s.FinancialYear = @year AND s.SanadDate <= @ToDate " +
                "AND s.OperKind NOT IN (" + SanadData.CloseTempKind + ", " + SanadData.CloseYearKind + ") GROUP BY c.AccCode ORDER BY c.AccCode DESC",
                new { FromDate, ToDate, year }, SqlCon, SqlTran, DatabaseName);
        }
    }
}
