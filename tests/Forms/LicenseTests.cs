using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using Xunit;

public class LicenseTests
{
	static string ScratchFile() => Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xml");

	static string LocalUrl()
	{
		var probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		return "http://localhost:" + port + "/AuthenticationService.asmx";
	}

	[Fact]
	public void TheLicenseJobShowsTheDialogForTheStoredLicenseAndWritesItsStatus()
	{
		string store = ScratchFile();
		new Document2("KEY-1", Environment.MachineName, Convert.ToBase64String(new byte[128])).Save(store);
		string shown = null;
		var timer = new Timer { Interval = 200 };
		timer.Tick += (sender, e) =>
		{
			var form = Application.OpenForms.OfType<DocumentLoadForm>().FirstOrDefault();
			if (form == null)
				return;
			timer.Stop();
			shown = form.GetDocument()?.LicenseKey;
			form.Close();
		};
		timer.Start();
		try
		{
			var output = new StringWriter();
			using var program = new Program();
			program.SetOutput(output);
			program.SetArguments(new[] { "license", store });
			program.Run();
			Assert.Equal("KEY-1", shown);
			Assert.Equal(nameof(ValidationStatus.InvalidSignature), output.ToString().Trim());
			Assert.Equal(1, program.ExitCode);
		}
		finally
		{
			timer.Dispose();
			File.Delete(store);
		}
	}

	[Fact]
	public void TheLicenseServerStandInRefusesAKeySoNothingIsLicensed()
	{
		string url = LocalUrl();
		using var server = new LicenseServer(url);
		var repository = new DocumentRepository(new ProductContext("Security", url, new RSACryptoServiceProvider()), ScratchFile(), "computer");
		Assert.ThrowsAny<Exception>(() => repository.__nbe4c0f21eefe067328ab1577("KEY-1"));
		Assert.Equal(1, server.Refused);
	}

	[Fact]
	public void ALicenseIsValidOnlyWithTheServersSignatureForThisComputer()
	{
		var serverKey = new RSACryptoServiceProvider();
		var repository = new DocumentRepository(new ProductContext("Security", "http://localhost/", serverKey), ScratchFile(), "here");
		string Sign(string computer) => Convert.ToBase64String(serverKey.SignData(Encoding.UTF8.GetBytes("Security\nKEY-1\n" + computer), new SHA1CryptoServiceProvider()));
		ValidationStatus Check(Document2 document)
		{
			repository.__n9339953eef031113b0ba0b6e(document);
			return document.arzk();
		}

		Assert.Equal(ValidationStatus.Valid, Check(new Document2("KEY-1", "here", Sign("here"))));
		Assert.Equal(ValidationStatus.InvalidComputer, Check(new Document2("KEY-1", "elsewhere", Sign("elsewhere"))));
		Assert.Equal(ValidationStatus.InvalidSignature, Check(new Document2("KEY-2", "here", Sign("here"))));
		Assert.Equal(ValidationStatus.InvalidKey, Check(new Document2("KEY-1", "here", "not base64!")));
		Assert.Equal(ValidationStatus.Unauthenticated, Check(repository.__n8b87f9f5fab3978405e97ed0("KEY-1")));
	}
}
