using System;
using System.Collections.Generic;
using System.IO;
using Talrono.Evsatia.NET.FileSwarm;
using Xunit;

public class FileSwarmTests : IDisposable
{
	// The swarm stores live under the local application data folder; XDG_DATA_HOME points it here.
	readonly string m_Folder = Path.Combine(Path.GetTempPath(), "swarm-" + Guid.NewGuid().ToString("N"));
	readonly string? m_DataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");

	public FileSwarmTests()
	{
		Directory.CreateDirectory(m_Folder);
		Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(m_Folder, "data"));
	}

	public void Dispose()
	{
		Environment.SetEnvironmentVariable("XDG_DATA_HOME", m_DataHome);
		Directory.Delete(m_Folder, true);
	}

	string NewFile(string name)
	{
		var path = Path.Combine(m_Folder, name);
		File.WriteAllText(path, name);
		File.SetLastWriteTimeUtc(path, new DateTime(2001, 1, 1, 0, 0, 0, DateTimeKind.Utc));
		return path;
	}

	[Fact]
	public void ASwarmStoresItsFilesAndTouchesThemOnce()
	{
		IFileSwarmService service = new FileSwarmServiceProvider();
		var a = NewFile("a.txt");
		var b = NewFile("b.txt");

		var swarm = service.OpenFileSwarm("project one");
		swarm.AttachFile(a);
		swarm.AttachFile(b);
		swarm.AttachFile(a);
		long size = swarm.StorageSize;

		// Another opening of the same swarm sees the files through the store.
		var other = service.OpenFileSwarm("project one");
		Assert.True(other.HasFiles);
		Assert.Equal(size, other.StorageSize);
		Assert.False(service.OpenFileSwarm("project two").HasFiles);

		var before = DateTime.UtcNow.AddMinutes(-1);
		other.TouchFiles();
		Assert.True(File.GetLastWriteTimeUtc(a) > before);
		Assert.True(File.GetLastWriteTimeUtc(b) > before);
		Assert.False(swarm.HasFiles);
		Assert.Equal(0, swarm.StorageSize);
	}

	[Fact]
	public void DetachingKeepsTheOtherFilesAndTheLastOneRemovesTheStore()
	{
		var swarm = new FileSwarmServiceProvider().OpenFileSwarm("detach");
		var files = new[] { NewFile("a"), NewFile("b"), NewFile("c") };
		foreach (var f in files)
			swarm.AttachFile(f);

		swarm.DetachFile(files[1]);
		swarm.DetachFile(files[0]);
		Assert.True(swarm.HasFiles);
		swarm.DetachFile(files[2]);
		Assert.False(swarm.HasFiles);
		Assert.Equal(0, swarm.StorageSize);
	}

	[Fact]
	public void TouchingSkipsVanishedFilesTakesTheLimitAndGoesNewestFirst()
	{
		var swarm = new FileSwarmServiceProvider().OpenFileSwarm("options");
		var files = new[] { NewFile("a"), NewFile("b"), NewFile("c"), NewFile("d") };
		foreach (var f in files)
			swarm.AttachFile(f);
		File.Delete(files[0]);

		var seen = new List<string>();
		swarm.TouchFiles(new FileSwarmOperationOptions { FileCountLimit = 2, AutoClear = false, CustomAction = seen.Add });

		Assert.Equal(new[] { files[2], files[1] }, seen);
		Assert.True(swarm.HasFiles);
	}

	[Fact]
	public void ALimitedTouchLeavesTheEntriesBeyondTheLimitForTheNextRun()
	{
		var swarm = new FileSwarmServiceProvider().OpenFileSwarm("limit");
		var files = new[] { NewFile("a"), NewFile("b"), NewFile("c") };
		foreach (var f in files)
			swarm.AttachFile(f);

		var seen = new List<string>();
		var options = new FileSwarmOperationOptions { FileCountLimit = 2, CustomAction = seen.Add };
		swarm.TouchFiles(options);
		Assert.True(swarm.HasFiles);
		swarm.TouchFiles(options);

		Assert.Equal(new[] { files[1], files[0], files[2] }, seen);
		Assert.False(swarm.HasFiles);
	}
}
