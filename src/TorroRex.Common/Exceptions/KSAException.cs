using System;
using Microsoft.Extensions.Logging;

namespace TorroRex.Common.Exceptions
{
    public class KSAException : Exception
    {
        public Enum Code { get; }

        public string Details { get; }

        public bool Log { get; }

        public KSAException(Enum code) : base(code.ToString())
        {
            Code = code;
            Log = true;
        }

        public KSAException(Enum code, string details, bool logException = true) : base($"{code}: {details}")
        {
            Code = code;
            Details = details;
            Log = logException;
        }

        public KSAException(Enum code, LogLevel logLevel) : base(code.ToString())
        {
            Code = code;
            Log = logLevel >= LogLevel.Error;
        }
    }
}
