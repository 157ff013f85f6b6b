namespace TorroRex.Entities.Enums
{
    public enum ServiceLanguage
    {
        English,
        Arabic,
        En,
        EN,
        Default,
        AR,
        Ar,
        en
    }
}
