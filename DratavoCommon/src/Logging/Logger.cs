/*
 * Writes the program's log lines through System.Diagnostics.Trace. The static Logger writes
 * uncategorised lines, and each LogCategory writes lines tagged with its name; both go through
 * Logger.Write, which formats the message and puts the local time, level and category in front of
 * it. A LogCategory can also drop a message that repeats within its Throttle time.
 */
using System;
using System.Diagnostics;
using System.Globalization;

namespace Dratavo.Logging
{
	/// <summary>
	/// The level's name is printed as it stands in each line, for example Warn.
	/// </summary>
	public enum LogLevel
	{
		Trace,
		Debug,
		Info,
		Warn,
		Error
	}

	/// <summary>The program's log: each call writes one line (time, level, category, message, exception) through Trace.</summary>
	public static class Logger
	{
		public static void Debug(string message, params object[] args) { Write(LogLevel.Debug, null, null, message, args); }
		public static void Debug(Exception ex, string message = null, params object[] args) { Write(LogLevel.Debug, null, ex, message, args); }
		public static void Info(string message, params object[] args) { Write(LogLevel.Info, null, null, message, args); }
		public static void Info(Exception ex, string message = null, params object[] args) { Write(LogLevel.Info, null, ex, message, args); }
		public static void Warn(string message, params object[] args) { Write(LogLevel.Warn, null, null, message, args); }
		public static void Warn(Exception ex, string message = null, params object[] args) { Write(LogLevel.Warn, null, ex, message, args); }
		public static void Error(string message, params object[] args) { Write(LogLevel.Error, null, null, message, args); }
		public static void Error(Exception ex, string message = null, params object[] args) { Write(LogLevel.Error, null, ex, message, args); }

		/// <summary>
		/// The message is formatted with args in the invariant culture only when both are present;
		/// a FormatException, such as "{1}" with one argument, leaves the raw template in the line.
		/// </summary>
		internal static string Write(LogLevel level, string category, Exception ex, string message, object[] args)
		{
			if (message != null && args != null && args.Length > 0)
			{
				try { message = string.Format(CultureInfo.InvariantCulture, message, args); }
				catch (FormatException) { }
			}
			// A null category prints as General and a null message as empty text; an exception
			// follows after a space as its ToString text, which includes the stack trace.
			string line = string.Format(CultureInfo.InvariantCulture, "{0:yyyy-MM-dd HH:mm:ss.fff} {1} [{2}] {3}{4}",
				DateTime.Now, level, category ?? "General", message, ex == null ? "" : " " + ex);
			Trace.WriteLine(line);
			return line;
		}
	}

	/// <summary>A named logger: the same calls as <see cref="Logger"/>, its lines tagged with the category's name.</summary>
	public class LogCategory
	{
		private string _lastMessage;
		private DateTime _lastWritten;

		public LogCategory(string name)
		{
			Name = name;
		}

		public string Name { get; private set; }

		/// <summary>The lowest level this category writes in beta builds.</summary>
		public LogLevel BetaLevel { get; set; }

		/// <summary>The same message is not written again within this time.</summary>
		public TimeSpan Throttle { get; set; }

		public void Debug(string message, params object[] args) { Write(LogLevel.Debug, null, message, args); }
		public void Debug(Exception ex, string message = null, params object[] args) { Write(LogLevel.Debug, ex, message, args); }
		public void Info(string message, params object[] args) { Write(LogLevel.Info, null, message, args); }
		public void Info(Exception ex, string message = null, params object[] args) { Write(LogLevel.Info, ex, message, args); }
		public void Warn(string message, params object[] args) { Write(LogLevel.Warn, null, message, args); }
		public void Warn(Exception ex, string message = null, params object[] args) { Write(LogLevel.Warn, ex, message, args); }
		public void Error(string message, params object[] args) { Write(LogLevel.Error, null, message, args); }
		public void Error(Exception ex, string message = null, params object[] args) { Write(LogLevel.Error, ex, message, args); }

		/// <summary>
		/// Throttling applies only when Throttle is positive, and it compares the unformatted
		/// template, so the same template with different arguments is still dropped.
		/// </summary>
		private void Write(LogLevel level, Exception ex, string message, object[] args)
		{
			if (Throttle > TimeSpan.Zero)
			{
				lock (this)
				{
					// With Throttle 5 s, a message written at 0 s is dropped at 3 s and written at
					// 6 s; a drop does not restart the window, because _lastWritten changes only
					// on a write.
					if (message == _lastMessage && DateTime.UtcNow - _lastWritten < Throttle)
						return;
					_lastMessage = message;
					_lastWritten = DateTime.UtcNow;
				}
			}
			Logger.Write(level, Name, ex, message, args);
		}
	}
}
