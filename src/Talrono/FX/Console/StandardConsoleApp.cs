using System;
using System.IO;

namespace Talrono.FX.Console
{
	/// <summary>
	/// A console app that reports a failure on its error stream and writes its header, message
	/// and details through writers that decorate its streams.
	/// </summary>
	abstract class StandardConsoleApp : ConsoleAppBase
	{
		/// <summary>The text that <see cref="WriteMessage"/> writes.</summary>
		public string? Message { get; set; }

		/// <summary>The text that <see cref="WriteDetails"/> writes.</summary>
		public string? Details { get; set; }

		protected override void OnStarted()
		{
			base.OnStarted();
			Startup();
			SetOutput(CreateWriter(Output));
			SetError(CreateWriter(Error));
		}

		protected override void HandleFailure(Exception exception) => WriteError(exception);

		protected virtual void WriteError(Exception exception)
		{
			if (exception == null)
				throw new ArgumentNullException(nameof(exception));

			this.GetErrorWriter().WriteLine(exception.Message);
		}

		public virtual void WriteMessage()
		{
			WriteMessageBody();
			this.GetOutputWriter().WriteLine();
		}

		protected void WriteMessageBody()
		{
			string? message = Message;
			if (!string.IsNullOrEmpty(message))
				WriteHighlighted(this.GetOutputWriter(), message!);
		}

		protected virtual void WriteHighlighted(TextWriter writer, string text) => writer.WriteLine(text);

		protected virtual void WriteDetails()
		{
			string? details = Details;
			if (string.IsNullOrEmpty(details))
				return;

			TextWriter writer = this.GetOutputWriter();
			writer.WriteLine(details);
			writer.WriteLine();
		}

		protected virtual void WriteHeader() =>
			this.GetOutputWriter().WriteLine("{0} {1}", this.GetAppInformation(), GetVersionInfo());

		protected string? GetVersionInfo() => AppInformation.InformationalVersion;

		protected virtual MoreTextWriter CreateWriter(TextWriter baseWriter) =>
			new MoreTextWriter { BaseTextWriter = baseWriter };
	}
}
