using System;
using System.Security.Cryptography;
using System.Text;
using Talrono.Evsatia.NET.Deployment;

/// <summary>
/// Source of the deployment ID: one ID per deployment folder, the same on every run (a name-based
/// GUID made from the folder's full path).
/// </summary>
static class DeploymentIdProvider
{
	public static readonly DeploymentIdSource Default = new();

	public sealed class DeploymentIdSource
	{
		public Guid GetDeploymentId()
		{
			var path = ProductDeploymentService.Default.DeploymentPath;
			using var md5 = MD5.Create();
			var hash = md5.ComputeHash(Encoding.UTF8.GetBytes(path.ToUpperInvariant()));
			hash[6] = (byte)((hash[6] & 0x0F) | 0x30);
			hash[8] = (byte)((hash[8] & 0x3F) | 0x80);
			return new Guid(hash);
		}
	}
}
