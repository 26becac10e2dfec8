/*
 * Reads the chart of accounts in tblCoding. It can read accounts of one code length within a code
 * range, either as a model list or as a DataSet built from the same query and arguments. It can
 * also read all accounts of one AccLevel, and it can test whether an account has children by
 * either its int or its Guid parent key.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using JalnovoAccModel;

namespace JalnovoAccData
{
    public static class TblCodingAccountingDAL
    {
        // Accounts whose code has lenCode characters, from FromCode (filled out with 0) to ToCode (filled out with 9).
        private const string RangeSql = "SELECT GAccID, AccID, AccCode, AccName, GParentID, ParentID, AccLevel FROM tblCoding " +
            "WHERE AccCode LIKE @Pattern AND AccCode >= @FromCode AND AccCode <= @ToCode ORDER BY AccCode";

        /// <summary>
        /// Builds the parameters for RangeSql. For lenCode 4, FromCode "1" and ToCode "12": Pattern
        /// is "____", which keeps only four-character codes, FromCode becomes "1000" and ToCode
        /// becomes "1299". Every four-character code from "1000" to "1299" in string order matches.
        /// A null code counts as empty and becomes "0000" or "9999". A code longer than lenCode is
        /// not padded.
        /// </summary>
        private static object RangeArgs(int lenCode, string FromCode, string ToCode)
        {
            return new { Pattern = new string('_', lenCode), FromCode = (FromCode ?? "").PadRight(lenCode, '0'), ToCode = (ToCode ?? "").PadRight(lenCode, '9') };
        }

        public static List<TblCodingAccountingModel> Select(int lenCode, string FromCode, string ToCode, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            return DbHelper.Select<TblCodingAccountingModel>(RangeSql, RangeArgs(lenCode, FromCode, ToCode), SqlCon, SqlTran, DatabaseName);
        }

        /// <summary>
        /// Uses the same SQL and arguments as Select, so both return the same rows; only the result
        /// shape differs.
        /// </summary>
        public static DataSet SelectDataSet(int lenCode, string FromCode, string ToCode, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            return DbHelper.SelectDataSet(RangeSql, RangeArgs(lenCode, FromCode, ToCode), SqlCon, SqlTran, DatabaseName);
        }

        public static List<TblCodingAccountingModel> SelectAll(int Level, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            return DbHelper.Select<TblCodingAccountingModel>("SELECT GAccID, AccID, AccCode, AccName, GParentID, ParentID, AccLevel FROM tblCoding WHERE AccLevel = @Level ORDER BY AccCode",
                new { Level }, SqlCon, SqlTran, DatabaseName);
        }

        /// <summary>
        /// Returns true when at least one row names ParentID as its parent.
        /// </summary>
        public static bool HavingSubGroup(int ParentID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            return Convert.ToInt32(DbHelper.Scalar("SELECT COUNT(*) FROM tblCoding WHERE ParentID = @ParentID", new { ParentID }, SqlCon, SqlTran, DatabaseName)) > 0;
        }

        /// <summary>
        /// Does the same count test as the overload above, but through the Guid parent key
        /// GParentID.
        /// </summary>
        public static bool HavingSubGroup(Guid GParentID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            return Convert.ToInt32(DbHelper.Scalar("SELECT COUNT(*) FROM tblCoding WHERE GParentID = @GParentID", new { GParentID }, SqlCon, SqlTran, DatabaseName)) > 0;
        }
    }
}
