/*
 * Exception with a fixed unfulfilled-naming-policy message; the parameterless constructor forwards
 * a null inner exception to the other.
 */
using System;

namespace ZenvoTro.Core.Business.Exceptions
{
    public class IncorrectNamePolicyException : Exception
    {
        public IncorrectNamePolicyException() : this(null)
        {
        }

        public IncorrectNamePolicyException(Exception inner = null) : base("Unfulfilled naming policy", inner)
        {
        }
    }
}
