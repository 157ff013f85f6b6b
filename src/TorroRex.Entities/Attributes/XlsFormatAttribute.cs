/*
 * Property-only attribute holding a header, a format string and an integer order.
 */
using System;

namespace TorroRex.Entities.Attributes
{
    [AttributeUsage(AttributeTargets.Property)]
    public class XlsFormatAttribute : Attribute
    {
        public string Header { get; set; }
        public string Format { get; set; }
        public int Order { get; set; }
    }
}
