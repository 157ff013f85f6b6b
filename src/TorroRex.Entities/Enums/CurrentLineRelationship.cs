/*
 * Seven line relationships numbered 0 to 6; Dependent, not None, is 0.
 */
namespace TorroRex.Entities.Enums
{
    public enum CurrentLineRelationship
    {
        Dependent,
        None,
        isPrimaryLine,
        isAdditionalLine,
        Secondary,
        Primary,
        Unknown
    }
}
