using System;
using Xunit;

public class ActivationTests
{
	[Fact]
	public void TheActivationGuardDeactivatesOnlyAnActivatedContext()
	{
		var guard = new ActivationGuard();
		var context = new ServiceContext2();
		Assert.ThrowsAny<Exception>(() => guard.TryDeactivate(context));

		guard.Activate(context);
		Assert.Equal(AssemblyKind.Activated, context.GetResolver());
		Assert.True(guard.TryDeactivate(context));
		Assert.Equal(AssemblyKind.None, context.GetResolver());
		Assert.ThrowsAny<Exception>(() => guard.TryDeactivate(context));
	}
}
