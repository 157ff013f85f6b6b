namespace TorroRex.Entities.Enums
{
    public enum ServiceLanguage
    {
        English,
        Arabic,
        /// <summary>
        /// Default is 2, after English at 0 and Arabic at 1, and no alias names it.
        /// </summary>
        Default,

        // The code names each language in several ways: every name is the same language.
        En = English,
        EN = English,
        en = English,
        AR = Arabic,
        Ar = Arabic
    }
}
