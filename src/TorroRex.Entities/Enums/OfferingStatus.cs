namespace TorroRex.Entities.Enums
{
    // A plan or add-on on sale is one state, whichever name the part gives it; retention is its own.
    public enum OfferingStatus
    {
        Promotion = 0,
        /// <summary>
        /// Retention is 1, and every other name maps to 0.
        /// </summary>
        Retention = 1,
        Active = Promotion,
        Start = Promotion
    }
}
