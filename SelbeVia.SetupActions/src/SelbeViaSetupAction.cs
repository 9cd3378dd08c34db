/*
 * Names the actions a setup command line can request, with fixed numeric values zero and one.
 */
namespace SelbeVia.SetupActions
{
    public enum SelbeViaSetupAction
    {
        SetGeneralInfo=0, GenerateIssFiles=1
    }
}
