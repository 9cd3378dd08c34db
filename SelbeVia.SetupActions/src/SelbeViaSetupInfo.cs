/*
 * Holds the parsed command-line arguments for one setup run. Each optional text argument arrives
 * Base64-encoded and is exposed twice: the raw property ending in 64, which the parser fills, and
 * a read-only property that returns the decoded text. Decoding runs on every read, not at parse
 * time, so a malformed or missing value only fails when its decoded property is accessed.
 */
using CommandLine.Attributes;
using System;
using System.Text;

namespace SelbeVia.SetupActions
{
    public class SelbeViaSetupInfo
    {
        /// <summary>
        /// Action is positional argument 0, and the parser maps its text onto a SelbeViaSetupAction
        /// value.
        /// </summary>
        [RequiredArgument(0, "action", "Action to perform", false)]
        public SelbeViaSetupAction Action { get; set; }

        [OptionalArgument("", "language", "Language", false)]
        public string Language64 { get; set; }

        public string Language
        {
            // If the language argument was not given, this getter throws ArgumentNullException
            // rather than returning null, because FromBase64String rejects null.
            get { return DecodeBase64String(Language64); }
        }

        [OptionalArgument("", "serverURL", "ServerURL", false)]
        public string ServerURL64 { get; set; }

        public string ServerURL
        {
            get { return DecodeBase64String(ServerURL64); }
        }

        [OptionalArgument("", "applicationName", "ApplicationName", false)]
        public string ApplicationName64 { get; set; }

        public string ApplicationName
        {
            get { return DecodeBase64String(ApplicationName64); }
        }

        [OptionalArgument("", "companyName", "CompanyName", false)]
        public string CompanyName64 { get; set; }

        public string CompanyName
        {
            get { return DecodeBase64String(CompanyName64); }
        }

        [OptionalArgument("", "publisher", "Publisher", false)]
        public string Publisher64 { get; set; }

        public string Publisher
        {
            get { return DecodeBase64String(Publisher64); }
        }

        [OptionalArgument("", "applicationURL", "ApplicationURL", false)]
        public string ApplicationURL64 { get; set; }

        public string ApplicationURL
        {
            get { return DecodeBase64String(ApplicationURL64); }
        }

        [OptionalArgument("", "applicationIconFile", "ApplicationIconFile", false)]
        public string ApplicationIconFile64 { get; set; }

        public string ApplicationIconFile
        {
            get { return DecodeBase64String(ApplicationIconFile64); }
        }

        /// <summary>
        /// Converts Base64 to bytes and reads them as UTF-8. For example, "aGk=" yields the bytes
        /// 0x68 0x69, which decode to "hi". Text that is not valid Base64 throws FormatException.
        /// </summary>
        protected string DecodeBase64String(string base64EncodedString)
        {
            byte[] convertedBytes = Convert.FromBase64String(base64EncodedString);
            return Encoding.UTF8.GetString(convertedBytes);
        }
    }
}
