// Stand-in for MvvmCross 3 (Cirrious) CrossCore.Exceptions: MvxException and Exception.ToLongString().
using System;
using System.Text;

namespace Cirrious.CrossCore.Exceptions
{
	public class MvxException : Exception
	{
		public MvxException()
		{
		}

		public MvxException(string message)
			: base(message)
		{
		}

		/// <summary>
		/// A format that does not fit its arguments gives the format with the arguments appended,
		/// where MvvmCross's string.Format throws FormatException.
		/// </summary>
		public MvxException(string messageFormat, params object[] args)
			: base(Platform.MvxTrace.Format(messageFormat, args))
		{
		}

		public MvxException(Exception innerException, string messageFormat, params object[] args)
			: base(Platform.MvxTrace.Format(messageFormat, args), innerException)
		{
		}
	}

	public static class MvxExceptionExtensionMethods
	{
		/// <summary>Type, message and stack of the exception and of each inner exception.</summary>
		public static string ToLongString(this Exception exception)
		{
			if (exception == null)
				return "null exception";
			var text = new StringBuilder();
			var depth = 0;
			for (var current = exception; current != null; current = current.InnerException, depth++)
			{
				if (depth > 0)
					text.AppendLine().Append("InnerException: ");
				text.Append(current.GetType().Name).Append(": ").Append(current.Message);
				if (current.StackTrace != null)
					text.AppendLine().Append(current.StackTrace);
			}
			return text.ToString();
		}
	}
}
