/*
 * Paged value-added query with an optional service type; null means no type was given.
 */
namespace TorroRex.Entities.API.Models.ValueAddedInfo
{
    public class ValueAddedParameters : TorroRex.Entities.API.WebParams.Base.WebParameters
    {
        public TorroRex.Entities.Enums.ValueAddedType? ServiceType { get; set; }
    }
}
