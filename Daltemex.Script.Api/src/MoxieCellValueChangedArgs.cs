using System;
using System.Collections.Generic;
using Daltemex.Backbone;
using Daltemex.Configuration;

namespace Daltemex.Script.Api
{
	/// <summary>
	/// A context class for representing a list of cell locations that have changed
	/// during processing
	/// </summary>
	public sealed class MoxieCellValueChangedArgs : EventArgs
	{
		/// <summary>
		/// The list of string representations of the cell locations that have changed
		/// </summary>
		public string[] CellLocations { get; private set; }
		/// <summary>
		/// Constructor requiring the cell location of at least one cell that has changed
		/// </summary>
		/// <param name="cellLocation">the cell location that has changed</param>
		public MoxieCellValueChangedArgs(string cellLocation)
		{
			// Null and empty are reported with different exception types.
			if (cellLocation == null)
				throw new ArgumentNullException("cellLocation");
			if (string.IsNullOrEmpty(cellLocation))
				throw new ArgumentException("empty", "cellLocation");
			CellLocations = new[] { cellLocation };
		}
		/// <summary>
		/// Constructor requiring the cell location of at least one cell that has changed
		/// </summary>
		/// <param name="cellLocations">the list of cell locations that have changed</param>
		public MoxieCellValueChangedArgs(string[] cellLocations)
		{
			if (cellLocations == null)
				throw new ArgumentNullException("cellLocations");
			var checkedLocations = new List<string>();
			foreach (var cellLocation in cellLocations)
			{
				// The value is added before the check, but a null still throws, so a built object
				// never holds a null; empty strings and an empty array are accepted.
				checkedLocations.Add(cellLocation);
				if (cellLocation == null)
					throw new ArgumentNullException("cellLocation");
			}
			CellLocations = checkedLocations.ToArray();
		}
	}
}
