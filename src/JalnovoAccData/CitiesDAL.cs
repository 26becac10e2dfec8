/*
 * Keeps tblCities rows. Insert makes a new GCitiesID and returns it, and Update, Delete and Select
 * address a row by that id. The list reads order cities by CityNameFarsi, returning either all of
 * them or those of one GProvinceID. Each call forwards the optional connection, transaction and
 * database name to DbHelper.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using JalnovoAccModel;

namespace JalnovoAccData
{
    public static class CitiesDAL
    {
        /// <summary>
        /// GCompanyID is written only here. Update can move a city to another province but cannot
        /// change its company.
        /// </summary>
        public static Guid Insert(Guid GProvinceID, string CityNameFarsi, string CityNameLatin, string CityTelCode, Guid GCompanyID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // The id is always new, so inserting the same names twice stores two separate rows.
            Guid GCitiesID = Guid.NewGuid();
            DbHelper.Execute("INSERT INTO tblCities (GCitiesID, GProvinceID, CityNameFarsi, CityNameLatin, CityTelCode, GCompanyID) VALUES (@GCitiesID, @GProvinceID, @CityNameFarsi, @CityNameLatin, @CityTelCode, @GCompanyID)",
                new { GCitiesID, GProvinceID, CityNameFarsi, CityNameLatin, CityTelCode, GCompanyID }, SqlCon, SqlTran, DatabaseName);
            return GCitiesID;
        }

        /// <summary>
        /// Overwrites all four editable columns at once. A caller changing one field must still
        /// pass the current values of the others.
        /// </summary>
        public static void Update(Guid GCitiesID, Guid GProvinceID, string CityNameFarsi, string CityNameLatin, string CityTelCode, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            DbHelper.Execute("UPDATE tblCities SET GProvinceID = @GProvinceID, CityNameFarsi = @CityNameFarsi, CityNameLatin = @CityNameLatin, CityTelCode = @CityTelCode WHERE GCitiesID = @GCitiesID",
                new { GCitiesID, GProvinceID, CityNameFarsi, CityNameLatin, CityTelCode }, SqlCon, SqlTran, DatabaseName);
        }

        public static void Delete(Guid GCitiesID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            DbHelper.Execute("DELETE FROM tblCities WHERE GCitiesID = @GCitiesID", new { GCitiesID }, SqlCon, SqlTran, DatabaseName);
        }

        public static CitiesModel Select(Guid GCitiesID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            return DbHelper.SelectOne<CitiesModel>("SELECT * FROM tblCities WHERE GCitiesID = @GCitiesID", new { GCitiesID }, SqlCon, SqlTran, DatabaseName);
        }

        public static List<CitiesModel> SelectAll(SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            return DbHelper.Select<CitiesModel>("SELECT * FROM tblCities ORDER BY CityNameFarsi", null, SqlCon, SqlTran, DatabaseName);
        }

        /// <summary>
        /// Same ordering as SelectAll, restricted to one province.
        /// </summary>
        public static List<CitiesModel> SelectAllByProvince(Guid GProvinceID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            return DbHelper.Select<CitiesModel>("SELECT * FROM tblCities WHERE GProvinceID = @GProvinceID ORDER BY CityNameFarsi", new { GProvinceID }, SqlCon, SqlTran, DatabaseName);
        }
    }
}
