// Stand-in for the signing server (see Program.cs): builds the web application and maps its routes.
using System;
using System.IO;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace SigningServer
{
    /// <summary>
    /// Builds the signing server from its command line (<c>--urls</c>, <c>--data</c>, <c>--keys</c>):
    /// Program runs it, tests start it in process.
    /// </summary>
    public static class SigningServerHost
    {
        public const string ApplicationCodeHeader = "X-Application-Code";
        public const string CertificateHeader = "X-User-Certificate";

        public static WebApplication Build(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            var dataPath = builder.Configuration["data"] ?? throw new ArgumentException("The data folder is missing: --data <folder>.");
            var keysPath = builder.Configuration["keys"] ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Raltezo", "raltezo_sign", "keys");
            var store = new SigningStore(dataPath);
            var issuer = new SignatureCodeIssuer(keysPath);
            builder.Services.AddSingleton(issuer);

            var app = builder.Build();
            app.Logger.LogInformation("Signature code key {KeyId} written to {Path}", issuer.KeyId, issuer.KeyFilePath);
            app.Use(async (context, next) =>
            {
                try
                {
                    await next(context);
                }
                catch (SignServerError error)
                {
                    context.Response.StatusCode = error.StatusCode;
                    await context.Response.WriteAsJsonAsync(new ErrorMessage(error.Message, error.Label));
                }
            });

            app.MapGet("/api/ping", () => Results.Ok());
            app.MapGet("/api/application", (HttpRequest request) => store.GetApplication(Header(request, ApplicationCodeHeader)));
            app.MapGet("/api/documents", (HttpRequest request) =>
                store.GetDocuments(Header(request, ApplicationCodeHeader), request.Query["folderId"].FirstOrDefault(), $"{request.Scheme}://{request.Host}"));
            app.MapGet("/api/folders/{folderId}/documents/{documentId}", (string folderId, string documentId) =>
                Results.File(store.ReadFolderDocument(folderId, documentId), "application/octet-stream", documentId));
            app.MapPost("/api/collects", (HttpRequest request, CreateCollectMessage body) =>
                store.CreateCollect(Header(request, ApplicationCodeHeader), Header(request, CertificateHeader), body));
            app.MapPost("/api/collects/{collectId}/sign", (HttpRequest request, string collectId, DigestsMessage body) =>
                store.SignCollect(Header(request, ApplicationCodeHeader), Header(request, CertificateHeader), collectId, body));
            app.MapGet("/api/collects/{collectId}", (HttpRequest request, string collectId) =>
                store.GetSignedDocuments(Header(request, ApplicationCodeHeader), Header(request, CertificateHeader), collectId));
            app.MapGet("/api/collects/{collectId}/status", (HttpRequest request, string collectId) =>
                store.GetStatus(Header(request, ApplicationCodeHeader), Header(request, CertificateHeader), collectId));
            app.MapPost("/api/collects/{collectId}/cancel", (HttpRequest request, string collectId) =>
                store.Cancel(Header(request, ApplicationCodeHeader), Header(request, CertificateHeader), collectId));
            app.MapGet("/api/update", (HttpRequest request) => store.CheckForUpdates(Header(request, ApplicationCodeHeader), request.Query["version"].FirstOrDefault()));
            app.MapPost("/api/signature-codes", (SignatureCodeRequestMessage body) =>
            {
                store.GetApplication(body.ApplicationCode);
                if (body.FolderId != null)
                {
                    store.GetFolder(body.FolderId);
                }
                return new SignatureCodeMessage(issuer.Issue(body.ApplicationCode, body.FolderId, TimeSpan.FromSeconds(body.ValiditySeconds ?? 3600)));
            });
            return app;
        }

        private static string Header(HttpRequest request, string name)
        {
            return request.Headers[name].FirstOrDefault();
        }
    }
}
