/*
 * Values start at 1, so default(PopUpStatus), 0, names neither member.
 */
using System.ComponentModel;

namespace TorroRex.Common.Enums
{
    public enum PopUpStatus
    {
        [Description("Active")]
        Active = 1,
        [Description("InActive")]
        InActive = 2
    }
}
