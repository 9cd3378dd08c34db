/*
 * Abstraction over GUID creation, so callers can be given a substitute source.
 */
using System;

namespace ZenvoTro.Core
{
    public interface IGuidProvider
    {
        Guid CreateGuid(); 
    }
}
