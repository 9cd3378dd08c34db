/*
 * Reports signing progress: Initialize takes a total count, and the other members raise step
 * changes and per-document sign and download events.
 */
namespace SelbeVia.Core.Business
{
    public interface ISignatureProgressHelper
    {
        void RaiseNewStep(ProgressStep progressStep);
        void RaiseSignDocument();
        void RaiseDownloadedDocument();
        void Initialize(int total);
        void Dispose();
    }
}
