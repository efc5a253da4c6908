using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using Talrono.FX.Data.Json.Dom;
using Talrono.FX.Data.Json.Serialization;
using Talrono.FX.Diagnostics;
using Talrono.FX.Scripting.Lisp;
using Talrono.FX.Security.Cryptography;
using Xunit;

/// <summary>
/// The code of the README section "Library example", as it stands there.
/// </summary>
public class LibraryExampleTests
{
	sealed class ConsoleSink : LogSink
	{
		public override void EmitEvent(ILog source, LogEvent e) =>
			Console.WriteLine(source.Name + ": " + string.Format(e.Message, e.Details));
	}

	[Fact]
	public void TheReadmeExampleRunsAndPrintsItsValues()
	{
		var output = new StringWriter();
		TextWriter console = Console.Out;
		Console.SetOut(output);
		try
		{
			// Lisp: the caller names the functions it offers.
			var lisp = new LispMachine(null) { Environment = new LispEnvironment() };
			lisp.Environment.DefineFunction("twice", (Func<object[], object>)(a => 2 * (int)a[0]));
			Console.WriteLine(lisp.Visualize(lisp.Evaluate("(define f (lambda (x) (twice x))) (f 21)")));  // 42

			// Random numbers: the same seed gives the same numbers.
			using var rng = new NonZeroRng(new MersenneTwisterManaged(5489));
			Console.WriteLine(rng.Next(6) + 1);  // a die roll

			// A positional cipher decrypts from any position of the data.
			using PositionalSymmetricAlgorithm aes = new CounterModeAes();  // random key and IV
			byte[] data = Encoding.UTF8.GetBytes("hello, world");
			byte[] secret = aes.CreateEncryptor().TransformFinalBlock(data, 0, data.Length);
			IPositionalCryptoTransform decryptor = aes.CreateDecryptor();
			decryptor.Position = 7;
			Console.WriteLine(Encoding.UTF8.GetString(decryptor.TransformFinalBlock(secret, 7, secret.Length - 7)));  // world

			// A log hands its enabled events to its sink.
			var log = new Log { Name = "example", Sink = new ConsoleSink() };
			log.Event(TraceEventType.Information, "{0} of {1} done", new object[] { 3, 4 }, null);  // example: 3 of 4 done
			// JSON: a document is loaded, changed and saved back; an object goes to JSON and back.
			var doc = JsonDocument.Parse("{\"a\": [1, 2] /* note */}");
			((JsonArray)doc.Root["a"]).Add(3);
			doc.Root["b"] = 4;
			Console.WriteLine(doc);  // {"a":[1,2,3]/* note */,"b":4}
			var serializer = new JsonSerializer();
			string json = serializer.Serialize(new[] { 1, 2 });
			Console.WriteLine(json + " " + serializer.Deserialize<int[]>(json).Length);  // [1,2] 2
		}
		finally
		{
			Console.SetOut(console);
		}

		Assert.Equal("42\n5\nworld\nexample: 3 of 4 done\n{\"a\":[1,2,3]/* note */,\"b\":4}\n[1,2] 2\n", output.ToString().Replace("\r\n", "\n"));
	}
}
