using System;
using Xunit;

public class TrialStateTests
{
	[Fact]
	public void TheEncryptedTrialStateCountsEachRunAndIsResetByDelete()
	{
		string name = "trial-" + Guid.NewGuid().ToString("N");
		using (var first = new EncryptedFileStore(name, false, false))
			Assert.Equal(1, first.GetAccessCount());
		using (var second = new EncryptedFileStore(name, false, false))
		{
			Assert.Equal(2, second.GetAccessCount());
			Assert.False(second.IsExpired());
			second.Delete(false);
			Assert.Equal(1, second.GetAccessCount());
		}
	}
}
