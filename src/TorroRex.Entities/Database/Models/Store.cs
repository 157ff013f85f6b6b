/*
 * Models a store with its coordinates, its country, region, city, address and opening time text in
 * English and Arabic, contact details, pickup location code, status and audit fields.
 * ExtractDetails copies every request field onto the entity and overwrites any existing value,
 * including with null when the request field is null. It leaves Id, IsDeleted and the four audit
 * fields with whatever values they already had.
 */
using System;
using TorroRex.Entities.API.Models.StoreModels.Mobile;
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.Database.Models
{
    public class Store
    {
        public int Id { get; set; }
        public int StoreTypeId { get; set; }
        public string NameEN { get; set; }
        public string NameAR { get; set; }
        public string Latitude { get; set; }
        public string Longitude { get; set; }
        public string CountryEN { get; set; }
        public string CountryAR { get; set; }
        public string RegionEN { get; set; }
        public string RegionAR { get; set; }
        public string CityEN { get; set; }
        public string CityAR { get; set; }
        public string AddressEN { get; set; }
        public string AddressAR { get; set; }
        public string OperatingTimeEN { get; set; }
        public string OperatingTimeAR { get; set; }
        public string PhoneNumber { get; set; }
        public string Email { get; set; }
        public string PickupLocationCode { get; set; }
        public ActiveStatus Status { get; set; }
        public bool IsDeleted { get; set; }
        public int? AddedBy { get; set; }
        public DateTime AddedDate { get; set; }
        public int? ModifiedBy { get; set; }
        public DateTime? ModifiedDate { get; set; }

        public void ExtractDetails(AddStoreRequest request)
        {
            // The request must not be null, or this first access throws a NullReferenceException
            // before any field changes.
            StoreTypeId = request.StoreTypeId;
            NameEN = request.NameEN;
            NameAR = request.NameAR;
            // Latitude and Longitude are copied as strings, with no parsing or range check, so a
            // value such as "91" is stored unchanged.
            Latitude = request.Latitude;
            Longitude = request.Longitude;
            CountryEN = request.CountryEN;
            CountryAR = request.CountryAR;
            RegionEN = request.RegionEN;
            RegionAR = request.RegionAR;
            CityEN = request.CityEN;
            CityAR = request.CityAR;
            AddressEN = request.AddressEN;
            AddressAR = request.AddressAR;
            OperatingTimeEN = request.OperatingTimeEN;
            OperatingTimeAR = request.OperatingTimeAR;
            PhoneNumber = request.PhoneNumber;
            Email = request.Email;
            PickupLocationCode = request.PickupLocationCode;
            Status = request.Status;
        }
    }
}
