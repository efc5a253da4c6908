using System.Runtime.InteropServices;

namespace Talrono.Evsatia.NET.Deployment
{
	// The rest of ProductDeploymentService (src/Talrono/Evsatia/NET/Deployment/
	// ProductDeploymentService.cs): the test that an SDK of the operating system carries the
	// future layout.
	public sealed partial class ProductDeploymentService
	{
		sealed partial class FutureLayoutPredicateCache
		{
			/// <summary>
			/// The future layout is built for x64 only.
			/// </summary>
			internal bool IsX64Sdk(IViewProvisionIntent sdk) => sdk.GetArchitecture() == Architecture.X64;
		}
	}
}
