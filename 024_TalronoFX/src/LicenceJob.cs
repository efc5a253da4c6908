using System;
using System.Configuration;
using System.IO;
using System.Security.Cryptography;

/// <summary>
/// The <c>licence</c> job: shows the licence dialog (DocumentLoadForm) for the licence kept in FILE
/// (by default licence.xml in the user's application data) and writes the status of the licence it
/// returns. The licence server's address and public key are the settings LicenceServiceUrl and
/// LicenceServerKey; the address points at this machine, where the stand-in LicenceServer runs
/// (<c>licenceserver</c> job).
/// </summary>
static class LicenceJob
{
    internal const string DefaultServiceUrl = "http://localhost:8731/AuthenticationService.asmx";

    internal static string ServiceUrl => ConfigurationManager.AppSettings["LicenceServiceUrl"] ?? DefaultServiceUrl;

    internal static DocumentRepository OpenRepository(string storePath)
    {
        string keyXml = ConfigurationManager.AppSettings["LicenceServerKey"];
        // Without the server's key no authentication key can verify, so nothing counts as licensed.
        RSACryptoServiceProvider serverKey = keyXml != null ? CryptoHelper.bjgb(keyXml) : new RSACryptoServiceProvider();
        var context = new ProductContext(typeof(LicenceJob).Assembly.GetName().Name, ServiceUrl, serverKey);
        return new DocumentRepository(context, storePath, Environment.MachineName);
    }

    internal static int Run(TextWriter output, string[] arguments)
    {
        if (arguments.Length > 1)
            throw new ArgumentException("licence: give at most the licence file.");
        string storePath = arguments.Length > 0 ? arguments[0] : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Security", "licence.xml");
        DocumentRepository repository = OpenRepository(storePath);
        using (var form = new DocumentLoadForm())
        {
            Document2 document = form.ShowDocumentDialog(repository, repository.Load());
            output.WriteLine(repository.__nf0106b03ec2cbf3c43396d7f(document));
            return document != null && document.arzk() == ValidationStatus.Valid ? 0 : 1;
        }
    }

    /// <summary>
    /// The <c>licenceserver</c> job: runs the stand-in licence server until the input ends.
    /// </summary>
    internal static int Serve(TextReader input, TextWriter output)
    {
        using (var server = new LicenceServer(ServiceUrl))
        {
            output.WriteLine(ServiceUrl);
            while (input.ReadLine() != null)
            {
            }
        }
        return 0;
    }
}
