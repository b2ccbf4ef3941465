using System;

namespace SolmeRen.BCL.Word
{
	/// <summary>
	/// Represents the general form of all error conditions that can occur within the PDF2Word.
	/// </summary>
	public class PDF2WordException : Exception
	{
		/// <summary>
		/// Assigned in every constructor and readonly, so the code cannot change after the
		/// exception is created.
		/// </summary>
		private readonly hrError errorCode;


		/// <summary>
		/// Gets the PDF2Word error code for the current <see cref="SolmeRen.BCL.Word.PDF2WordException"/>.
		/// </summary>
		/// <value>The last error code or result for the PDF2Word API.</value>
		public hrError ErrorCode
		{
			get { return this.errorCode; }
		}


		/// <summary>
		/// Creates a new instance of the <see cref="SolmeRen.BCL.Word.PDF2WordException"/> class.
		/// </summary>
		public PDF2WordException() : base()
		{
			// Without a supplied code, ErrorCode reports ERROR_UNKNOWN instead of being left at
			// its default value.
			this.errorCode = hrError.ERROR_UNKNOWN;
		}

		/// <summary>
		/// Creates a new instance of the <see cref="SolmeRen.BCL.Word.PDF2WordException"/> class.
		/// </summary>
		/// <param name="message">The message describing this <see cref="SolmeRen.BCL.Word.PDF2WordException"/>.</param>
		/// <param name="a_errorCode">The PDF2Word error code for this <see cref="SolmeRen.BCL.Word.PDF2WordException"/>.</param>
		public PDF2WordException(string message, hrError a_errorCode) :
			base(message)
		{
			this.errorCode = a_errorCode;
		}
	}
}
