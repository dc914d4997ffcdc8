/*
 * Internal interface with a fixed Guid that sets a data source and runs sizing and selection
 * calculations on caller-supplied structs.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace RegCalc
{
	[Guid("4B3D97D8-0823-4709-BC8B-EA179C6BFACF")]
	internal interface IRegCalc
	{
		void SetDataSource(string sourceFile);

		/// <summary>
		/// Passing the struct by ref lets the implementation write results back into the caller's
		/// copy.
		/// </summary>
		int ValSpeQIxvavanSizing(ref CRegCalc.ValSpeQIxvavanSizingData vsData);

		int ValSpeQIxvavanSelection(ref CRegCalc.ValSpeQIxvavanSelectionData vsData);
	}
}
