namespace TorroRex.Services.Services.Benefits
{
    public class BenefitExperienceValidationStrategy
    {
    }
}
