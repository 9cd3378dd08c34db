using System.Runtime.InteropServices;

// Read by AppInfoProviderBase with the SDK's Company, Product and version attributes.
[assembly: Guid("101a0b62-dd62-4f6c-bc3a-91bd677efdcf")]
