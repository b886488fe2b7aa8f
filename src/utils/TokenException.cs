/*
 * Exception for an expired session; the parameterless constructor supplies a default Spanish
 * message.
 */
using System;

namespace Belvara.utils
{
    public class TokenException : Exception
    {
        public TokenException() : base("La sesión expiró") { }
        public TokenException(String message) : base(message)
        {
        }
    }
}
