/*
 * Signals parameters that break a policy, holding lists of server exception details grouped by
 * key, like the field variant.
 */
using System;
using System.Collections.Generic;

namespace ZenvoTro.Core.Business.Exceptions
{
    public class InvalidParameterException : Exception
    {
        /// <summary>
        /// The caller's dictionary is stored by reference, not copied.
        /// </summary>
        public IDictionary<string, IList<ServerExceptionDetail>> Details { get; }

        public InvalidParameterException(IDictionary<string, IList<ServerExceptionDetail>> details, string message = "At least one of the parameters is not conformed to the policy", Exception inner = null) : base(message, inner)
        {
            Details = details;
        }
    }
}
