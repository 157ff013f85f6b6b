/*
 * Exception that carries a result object. Its message is the result's description, or the default
 * exception message when the result is null.
 */
using System;

namespace TorroRex.Entities.API.Models.HyperPayModels
{
    public class HyperPayException : Exception
    {
        public HyperPayResult Result { get; set; }

        public HyperPayException(HyperPayResult result) : base(result?.Description)
        {
            Result = result;
        }
    }
}
