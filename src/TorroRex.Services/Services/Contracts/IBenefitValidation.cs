/*
 * Declares validating a benefit's details, returning a details object of the same type.
 */
using TorroRex.Entities.API.Models.BenefitModels;

namespace TorroRex.Services.Services.Contracts
{
    public interface IBenefitValidation
    {
        BenefitWithAttachmentsDetails ValidateBenefit(BenefitWithAttachmentsDetails benefit);
    }
}
