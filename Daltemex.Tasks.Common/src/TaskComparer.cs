/*
 * Orders ScriptTask rows by several columns in turn. Each key of the sort dictionary is read
 * through ScriptTask.TryGetValue and compared as numbers when both values parse, or as
 * case-insensitive text otherwise; the first non-zero result wins, and null items sort first.
 */
using System.Windows.Controls;

namespace Daltemex.Tasks.Common
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Text.RegularExpressions;

	public class TaskComparer : IComparer
	{
		/// <summary>
		/// The field is per instance, so each comparer keeps its own sort keys.
		/// </summary>
		private Dictionary<string, ListSortDirection?> _sortDescriptions;

		/// <summary>
		/// Keeps the caller's dictionary itself, not a copy, so later changes to it affect later
		/// comparisons; keys run in the dictionary's enumeration order.
		/// </summary>
		public TaskComparer(Dictionary<string, ListSortDirection?> sortDescriptions)
		{
			_sortDescriptions = sortDescriptions;
		}

		int IComparer.Compare(object x, object y)
		{
			if ((x == null) && (y == null))
			{
			    return 0;
			}
			if (x == y)
			{
			    return 0;
			}
			if (x == null)
			{
			    return -1;
			}
			if (y == null)
			{
			    return 1;
			}
			var result = 0;
			foreach (var key in _sortDescriptions.Keys)
			{
			    // Non-null items must be ScriptTask instances, because the casts throw otherwise.
			    var leftValue = this.GetChildItemValue((ScriptTask) x, key);
			    var rightValue = this.GetChildItemValue((ScriptTask) y, key);
			    var direction = _sortDescriptions[key];
			    // Descending swaps the operands; a null direction counts as ascending.
			    result = (direction.HasValue && (direction.GetValueOrDefault() == ListSortDirection.Descending)) ? this.CompareTokens(rightValue, leftValue) : this.CompareTokens(leftValue, rightValue);
			    if (result != 0)
			    {
			        break;
			    }
			}
			return result;
		}

		private string CapturedStringFromMatch(Match match)
		{
			return match.Captures[0].Value;
		}

		private int CompareTokens(string left, string right)
		{
			double leftNumber;
			double rightNumber;
			var leftIsNumber = double.TryParse(left, out leftNumber);
			var rightIsNumber = double.TryParse(right, out rightNumber);
			if (leftIsNumber)
			{
				if (!rightIsNumber)
				{
					return -1;
				}
				if (leftNumber < rightNumber)
				{
					return -1;
				}
				if (rightNumber < leftNumber)
				{
					return 1;
				}
				// Equal numbers are tie-broken by text length, longer first: for "1.0" against
				// "1", Math.Sign(1 - 3) = -1, so "1.0" sorts first. Numbers sort before
				// non-numeric text.
				return Math.Sign(right.Length - left.Length);
			}
			if (rightIsNumber)
			{
				return 1;
			}
			return string.Compare(left, right, StringComparison.OrdinalIgnoreCase);
		}

		private string GetChildItemValue(ScriptTask task, string itemToFind)
		{
			string value;
			if (task.TryGetValue(itemToFind, out value))
			{
				return value;
			}
			return string.Empty;
		}
	}
}
