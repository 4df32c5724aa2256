// Stands in for the third-party SourceLibrary assembly (helper of SourceGrid2, not served by NuGet):
// only the numeric-input style and the validator interface the editor names.
using System;

namespace SourceLibrary.Windows.Forms
{
	/// <summary>Where a minus sign may be typed in a numeric editor.</summary>
	public enum NumericCharStyle
	{
		None = 0,
		NegativeToLeft = 1,
		DecimalSeparator = 2,
	}
}

namespace SourceLibrary.ComponentModel.Validator
{
	/// <summary>Checks and converts the values typed into a cell.</summary>
	public interface IValidator
	{
		bool AllowNull { get; set; }
		/// <summary>When false, typed text must match an allowed value exactly (combo boxes).</summary>
		bool AllowStringConversion { get; set; }
		Type ValueType { get; }
		/// <summary>Converts text into a value; false when it is not valid.</summary>
		bool TryParse(string text, out object value);
	}
}
