/*
 * Flags choosing which children to list; All is 3, meaning files and folders.
 */
using System;

namespace ZenvoTro.Business {
    [Flags]
    public enum ChildrenType {
        Files = 1,
        Folders = 2,
        All = Files | Folders
    }
}
