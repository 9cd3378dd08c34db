/*
 * Describes a workspace: its name, default and available languages, and web application URL.
 */
using System.Collections.Generic;

namespace ZenvoTro.Core.Business
{
    public class WorkspaceInfo
    {
        public string Name { get; set; }
        public string DefaultLanguage { get; set; }
        public IReadOnlyList<string> Languages { get; set; }
        public string WebAppUrl { get; set; }
    }
}
