namespace TorroRex.Entities.Enums
{
    // The state of a person's answer to a Semati (Nafath) activation request; the token carries it by name.
    public enum SematiTokenStatus
    {
        /// <summary>
        /// Names are lower case, so a case-sensitive parse of Pending finds no member.
        /// </summary>
        pending,
        completed,
        denied
    }
}
