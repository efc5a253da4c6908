// Stand-in for the license server that AuthenticationService (src/IceDragon.Web.cs)
// calls over SOAP; the real server can't be had. It listens on this machine at the address of the
// setting LicenseServiceUrl and refuses every call with a SOAP fault, so no license is ever
// authenticated, renewed or given back through it.

using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

sealed class LicenseServer : IDisposable
{
	readonly HttpListener m_Listener = new HttpListener();
	readonly Thread m_Thread;

	public LicenseServer(string serviceUrl)
	{
		var uri = new Uri(serviceUrl);
		m_Listener.Prefixes.Add(uri.GetLeftPart(UriPartial.Authority) + "/");
		m_Listener.Start();
		m_Thread = new Thread(Serve) { IsBackground = true, Name = "LicenseServer" };
		m_Thread.Start();
	}

	/// <summary>
	/// The number of calls refused so far.
	/// </summary>
	public int Refused { get; private set; }

	void Serve()
	{
		while (m_Listener.IsListening)
		{
			HttpListenerContext context;
			try
			{
				context = m_Listener.GetContext();
			}
			catch (HttpListenerException)
			{
				return;
			}
			catch (ObjectDisposedException)
			{
				return;
			}
			using (var reader = new StreamReader(context.Request.InputStream))
				reader.ReadToEnd();
			byte[] fault = Encoding.UTF8.GetBytes(
				"<?xml version=\"1.0\" encoding=\"utf-8\"?>" +
				"<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body><soap:Fault>" +
				"<faultcode>soap:Server</faultcode><faultstring>The license server refuses every call.</faultstring>" +
				"</soap:Fault></soap:Body></soap:Envelope>");
			context.Response.StatusCode = 500;
			context.Response.ContentType = "text/xml; charset=utf-8";
			context.Response.ContentLength64 = fault.Length;
			context.Response.OutputStream.Write(fault, 0, fault.Length);
			context.Response.Close();
			Refused++;
		}
	}

	public void Dispose()
	{
		m_Listener.Close();
		m_Thread.Join(5000);
	}
}
