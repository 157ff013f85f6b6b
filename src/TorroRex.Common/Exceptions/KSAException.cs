/*
 * An exception carrying an enum code, optional details and a Log flag that each constructor sets
 * its own way.
 */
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

        // Callers name the flag either log or logException.
        public KSAException(Enum code, string details, bool log = true, bool? logException = null) : base($"{code}: {details}")
        {
            Code = code;
            Details = details;
            // An explicit logException wins: log false with logException true gives Log true.
            Log = logException ?? log;
        }

        public KSAException(Enum code, LogLevel logLevel) : base(code.ToString())
        {
            Code = code;
            // Error, Critical and None set Log; Warning and below clear it.
            Log = logLevel >= LogLevel.Error;
        }
    }
}
