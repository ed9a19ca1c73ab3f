using System;
using System.Text;

namespace LanvaVan.MelnoFen.Lib
{
	/// <summary>
	/// Extension methods for <see cref="Exception">Exceptions</see>.
	/// </summary>
	public static class ExceptionExtension
	{
		#region Gets
		/// <summary>
		/// Gets the complete information about exception including the stack trace.
		/// </summary>
		/// <param name="ex">The <see cref="Exception"/>.</param>
		/// <returns>All information of a <see cref="Exception"/> as <see cref="string"/></returns>
		public static string GetCompletInformation(this Exception ex)
		{
			// The output is the outer message, type name, a blank line and the stack trace,
			// followed by every inner exception.
			var sb = new StringBuilder();

			sb.AppendLine(ex.Message);
			sb.AppendLine(ex.GetType().Name);
			sb.AppendLine();
			sb.AppendLine(ex.StackTrace);

			sb.Append(GetCompleteInnerExceptionInformations(ex));

			return sb.ToString();
		}
		
		/// <summary>
		/// Gets the inner <see cref="Exception"/>'s complete information, including the inner exceptions stack trace.
		/// </summary>
		/// <param name="ex">The <see cref="Exception"/>.</param>
		/// <returns>All information of the inner <see cref="Exception">Exceptions</see> included the stack trace as <see cref="string"/></returns>
		/// <seealso cref="Exception.InnerException"/>
		public static string GetCompleteInnerExceptionInformations(this Exception ex)
		{
			var sb = new StringBuilder();

			// Follows the InnerException chain down to the innermost exception. For an
			// AggregateException this reaches only its first inner exception.
			while (ex.InnerException != null)
			{
				ex = ex.InnerException;
				Append2EmptyLines(sb);

				sb.AppendLine(ex.Message);
				Append2EmptyLines(sb);

				sb.AppendLine(ex.GetType().Name);
				Append2EmptyLines(sb);

				// No line break follows the trace. The next entry's leading empty lines provide
				// the separation.
				sb.Append(ex.StackTrace);
			}

			return sb.ToString();
		}
		#endregion

		#region Others
		/// <summary>
		/// Appends two empty line onto a <see cref="StringBuilder"/>.
		/// </summary>
		/// <param name="builder"></param>
		private static void Append2EmptyLines(StringBuilder builder)
		{
			builder.AppendLine();
			builder.AppendLine();
		}
		#endregion
	}
}
