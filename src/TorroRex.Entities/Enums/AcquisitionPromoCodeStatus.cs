namespace TorroRex.Entities.Enums
{
    // The parts name each state of a code's log in several ways: one value. Added: applied to a number;
    // Reserved: used on an order; Paid: the order paid; Activated: the line activated.
    public enum AcquisitionPromoCodeStatus
    {
        Reserved = 1,
        Paid = 2,
        /// <summary>
        /// No member has the value 3, since Paid is 2 and Activated is 4.
        /// </summary>
        Activated = 4,
        Applied = 5,
        Canceled = 6,
        Done = 7,
        Added = Applied,
        Cancelled = Canceled,
        Used = Reserved,
        Redeemed = Reserved,
        Pending = Paid,
        Released = Activated
    }
}
