using System.IO;
using System.Threading;

/// <summary>
/// The lease is an exclusively opened lock file: other leases on the same path (in this or in
/// another process) wait until it is closed.
/// </summary>
sealed partial class PathLease
{
	public void Lock()
	{
		while (true)
		{
			try
			{
				if (!string.IsNullOrEmpty(_directoryPath))
					Directory.CreateDirectory(_directoryPath);

				_stream = new FileStream(_filePath, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
				return;
			}
			catch (IOException)
			{
				// Held by another lease: wait and try again.
				Thread.Sleep(10);
			}
		}
	}

	public void Unlock()
	{
		var stream = _stream;
		_stream = null;
		stream?.Dispose();
	}
}
