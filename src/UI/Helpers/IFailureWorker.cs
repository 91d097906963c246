using System;
using System.Text;

namespace Cyrotor.Mercury.UI.Helpers
{
	/// <summary>
	/// Builds failure text from flags; calls return the worker so they can be chained.
	/// </summary>
	public interface IFailureWorker
	{
		/// <summary>
		/// Moves on to another enum type, so a chain can mix flag types.
		/// </summary>
		IFailureWorker<TOtherEnumType> GenerateFailures<TOtherEnumType>(TOtherEnumType flags) where TOtherEnumType : Enum;

		/// <summary>
		/// With displayOnlyFirstFailure, only the first failure line is written.
		/// </summary>
		string Translate(bool useErrorColor = false, bool displayOnlyFirstFailure = false);

		/// <summary>
		/// The overload that takes a StringBuilder appends to it and does not return a string;
		/// without append, the builder is cleared first.
		/// </summary>
		void Translate(StringBuilder stringBuilder, bool useErrorColor = false, bool append = true);
	}
	public interface IFailureWorker<TEnumType> : IFailureWorker where TEnumType : Enum
	{
		/// <summary>
		/// Attaches a parameter, string and/or float, to one flag of the message.
		/// </summary>
		IFailureWorker<TEnumType> AppendParam(TEnumType flag, string stringValue, float floatValue);

		IFailureWorker<TEnumType> AppendParam(TEnumType flag, string stringValue);

		IFailureWorker<TEnumType> AppendParam(TEnumType flag, float floatValue);
	}
}
