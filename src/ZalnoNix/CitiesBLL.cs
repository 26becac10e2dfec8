/*
 * Passes CitiesModel operations to CitiesDAL with null connection and transaction and an optional
 * DatabaseName. Insert, Update and Delete wrap their single call in try blocks whose catch only
 * rethrows, so exceptions reach the caller unchanged. Delete also asks CanDelete first, which
 * approves every input.
 */
using System;
using System.ComponentModel;
using JalnovoAccData;
using JalnovoAccModel;

using System.Transactions;

namespace ZalnoNix
{
    [DataObject]
    public class CitiesBLL
    {
        public CitiesBLL()
        {
        }

        public Guid Insert(CitiesModel citiesModel, string DatabaseName = "")
        {

            // Holds Guid.Empty only until the DAL returns; a failure rethrows, so the empty value
            // is never returned.
            Guid retVal = new Guid();

            try
            {

                retVal = CitiesDAL.Insert(citiesModel.GProvinceID, 
                    citiesModel.CityNameFarsi, citiesModel.CityNameLatin, 
                    citiesModel.CityTelCode, citiesModel.GCompanyID, null, null, DatabaseName);


            }
            catch
            {


                // A bare throw keeps the original stack trace, and no cleanup is needed because no
                // connection is opened here.
                throw;

            }
            return retVal;
        }

        public CitiesModel Select(CitiesModel citiesModel, string DatabaseName = "")
        {
            if (citiesModel != null)
                return CitiesDAL.Select(citiesModel.GCitiesID, null, null, DatabaseName);
            else
                return null;
        }

        public System.Collections.Generic.List<CitiesModel> SelectAll(string DatabaseName = "")
        {
            return CitiesDAL.SelectAll(null, null, DatabaseName);
        }

        public System.Collections.Generic.List<CitiesModel> SelectAllByProvince(Guid GprovinceID, string DatabaseName = "")
        {
            return CitiesDAL.SelectAllByProvince(GprovinceID, null, null, DatabaseName);
        }

        public void Update(CitiesModel citiesModel, string DatabaseName = "")
        {

            try
            {

                // GCompanyID is sent only on insert; Update writes province, names and telephone
                // code for the row given by GCitiesID.
                CitiesDAL.Update(citiesModel.GCitiesID, citiesModel.GProvinceID,
                        citiesModel.CityNameFarsi, citiesModel.CityNameLatin,
                        citiesModel.CityTelCode,
                        null, null, DatabaseName);

            }
            catch
            {
               
                throw;

            }


        }

        /// <summary>
        /// Returns true for every input, so Delete always proceeds to the DAL call.
        /// </summary>
        bool CanDelete(CitiesModel citiesModel, string DatabaseName = "")
        {
            return true;
        }

        public void Delete(CitiesModel citiesModel, string DatabaseName = "")
        {

            if (!CanDelete(citiesModel, DatabaseName))
                return;

            try
            {

                CitiesDAL.Delete(citiesModel.GCitiesID, null, null, DatabaseName);

            }
            catch
            {

                throw;

            }
        }

    }
}
