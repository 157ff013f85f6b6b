/*
 * Verification states, each with an upper-case Description, so the last member, Failed, carries
 * the text "FAILED".
 */
using System;
using System.ComponentModel;
using System.Reflection;

namespace TorroRex.Entities.Enums
{
    public enum AbsherVerficationStatus
    {
        [Description("PENDING")] PENDING,
        [Description("COMPLETED")] COMPLETED,
        [Description("REJECTED")] REJECTED,
        [Description("EXPIRED")] EXPIRED,
        [Description("FAILED")] Failed
    }
}
