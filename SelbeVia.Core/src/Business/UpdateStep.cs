/*
 * Stages of an update run; None comes first and is therefore the default value.
 */
namespace SelbeVia.Core.Business
{
    public enum UpdateStep
    {
        None,
        Checking,
        Downloading,
        Installing,
        Completed,
        Cancel,
        Error,
    }
}
