/*
 * Builds the API free-unit model from a FreeUnit record by copying its fields one by one. Because
 * it derives from UpdateFreeUnitRequest, the same shape also carries the update Id. A field added
 * to the record or the request must be copied here too, or it stays at its default.
 */
using TorroRex.Entities.Database.Models;

namespace TorroRex.Entities.API.Models.AccountModels
{
    public class FreeUnitDTO : UpdateFreeUnitRequest
    {
        public FreeUnitDTO(FreeUnit freeUnit)
        {
            Id = freeUnit.Id;
            TypeId = freeUnit.TypeId;
            TypeName = freeUnit.TypeName;
            NameEN = freeUnit.NameEN;
            NameAR = freeUnit.NameAR;
            MeasureUnitId = freeUnit.MeasureUnitId;
            Division = freeUnit.Division;
            IsUnlimited = freeUnit.IsUnlimited;
            IsUnlimitedExpirationDate = freeUnit.IsUnlimitedExpirationDate;
            PrepaidOrder = freeUnit.PrepaidOrder;
            PostpaidOrder = freeUnit.PostpaidOrder;
            MBBOrder = freeUnit.MBBOrder;
            GuestOrder = freeUnit.GuestOrder;
        }
    }
}
