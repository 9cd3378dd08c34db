namespace SelbeVia.SetupActions
{
    public enum SelteVoSetupAction
    {
        SetGeneralInfo=0, GenerateIssFiles=1
    }
}
