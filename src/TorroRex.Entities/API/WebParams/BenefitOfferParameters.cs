/*
 * An empty type that, unlike most query types here, does not derive from WebParameters.
 */
namespace TorroRex.Entities.API.WebParams
{
    public class BenefitOfferParameters
    {
    }
}
