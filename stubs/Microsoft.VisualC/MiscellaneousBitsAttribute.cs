// Stands in for the Microsoft.VisualC assembly of the C++/CLI compiler, whose namespace MainF
// imports: its attribute marking compiler-generated types.
using System;

namespace Microsoft.VisualC
{
	[AttributeUsage(AttributeTargets.All)]
	internal sealed class MiscellaneousBitsAttribute : Attribute
	{
		public int m_dwAttrs;

		public MiscellaneousBitsAttribute(int miscellaneousBits)
		{
			m_dwAttrs = miscellaneousBits;
		}
	}
}
