/*
 * Exception type whose only constructor requires both a message and the causing exception.
 */
using System;

namespace dordaVik.Type
{
    public class DecodeBase64Exception : Exception
    {
        public DecodeBase64Exception(string message, Exception innerException) : base(message, innerException)
        {

        }
    }
}
