// Stand-in for the signing server that SelbeVia's ISigningCommunicationService talks to (no build of
// it can be had). It keeps its state in memory, seeded from the folder given with --data, and writes
// the public key of its signature codes into the folder given with --keys.
//
// Start: dotnet run --project stubs/SigningServer -- --urls http://127.0.0.1:5080 --data <folder> [--keys <folder>]
//
// Routes (JSON; header X-Application-Code on the /api/ routes marked [app], X-User-Certificate =
// base64 DER of the signer's certificate on those marked [cert]; errors = HTTP 4xx + {errorMsg, errorLabel}):
//   GET  /api/ping                                          connection check
//   GET  /api/application                           [app]   client info {name, support, cgu, logo, status, clientAppAuthorizations}
//   GET  /api/documents?folderId={id}               [app]   documents of a folder (none without folderId)
//   GET  /api/folders/{folderId}/documents/{documentId}     raw bytes of a folder document (its downloadUrl)
//   POST /api/collects                              [app]   [cert] create a collect {folderId, documents[]} -> collect info
//   POST /api/collects/{collectId}/sign             [app]   [cert] {digestToSigns[]} -> {status}
//   GET  /api/collects/{collectId}                  [app]   [cert] signed documents {collectId, documents[]}
//   GET  /api/collects/{collectId}/status           [app]   [cert] {status}
//   POST /api/collects/{collectId}/cancel           [app]   [cert] {status}
//   GET  /api/update?version={a.b.c.d}              [app]   {downloadUrl, upToDate, versionTo, metadata}
//   POST /api/signature-codes                               {applicationCode, folderId?, validitySeconds?} -> {signatureCode}
namespace SigningServer
{
    internal static class Program
    {
        private static void Main(string[] args)
        {
            SigningServerHost.Build(args).Run();
        }
    }
}
