using System;
using System.Configuration;
using System.IO;
using System.Security.Cryptography;

/// <summary>
/// The <c>license</c> job: shows the license dialog (DocumentLoadForm) for the license kept in FILE
/// (by default license.xml in the user's application data) and writes the status of the license it
/// returns. The license server's address is the setting LicenseServiceUrl, which points at this
/// machine, where the stand-in LicenseServer runs (<c>licenseserver</c> job).
/// </summary>
static class LicenseJob
{
    internal const string DefaultServiceUrl = "http://localhost:8731/AuthenticationService.asmx";

    internal static string ServiceUrl => ConfigurationManager.AppSettings["LicenseServiceUrl"] ?? DefaultServiceUrl;

    internal static DocumentRepository OpenRepository(string storePath)
    {
        // The real server's key can't be had: a fresh key, which nothing outside signs for, stands
        // in its place, so no authentication key verifies and nothing counts as licensed.
        var serverKey = new RSACryptoServiceProvider();
        var context = new ProductContext(typeof(LicenseJob).Assembly.GetName().Name, ServiceUrl, serverKey);
        return new DocumentRepository(context, storePath, Environment.MachineName);
    }

    internal static int Run(TextWriter output, string[] arguments)
    {
        if (arguments.Length > 1)
            throw new ArgumentException("license: give at most the license file.");
        string storePath = arguments.Length > 0 ? arguments[0] : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Security", "license.xml");
        DocumentRepository repository = OpenRepository(storePath);
        using (var form = new DocumentLoadForm())
        {
            Document2 document = form.ShowDocumentDialog(repository, repository.Load());
            output.WriteLine(repository.__nf0106b03ec2cbf3c43396d7f(document));
            return document != null && document.arzk() == ValidationStatus.Valid ? 0 : 1;
        }
    }

    /// <summary>
    /// The <c>licenseserver</c> job: runs the stand-in license server until the input ends.
    /// </summary>
    internal static int Serve(TextReader input, TextWriter output)
    {
        using (var server = new LicenseServer(ServiceUrl))
        {
            output.WriteLine(ServiceUrl);
            while (input.ReadLine() != null)
            {
            }
        }
        return 0;
    }
}
