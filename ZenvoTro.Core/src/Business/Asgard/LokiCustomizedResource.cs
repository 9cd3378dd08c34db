/*
 * Names customizable resources, currently only LogoFlex, that can be downloaded for a workspace.
 */
namespace ZenvoTro.Core.Business.Asgard
{
    public enum LokiCustomizedResource
    {
        LogoFlex
    }
}
