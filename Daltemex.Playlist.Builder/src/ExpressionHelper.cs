using System.Collections.ObjectModel;
using Daltemex.Controls;
using Daltemex.Controls.Dialogs;
using Daltemex.Presentation.Playlists;
using System;
using System.Windows;

namespace Daltemex.Playlists.Builder
{
	public static class ExpressionHelper
	{
		/// <summary>
		/// Transfers logic expressions
		/// </summary>
		/// <param name="sourceExpressions">Source Expressions to add to target</param>
		/// <param name="targetExpressions">Target Expressions to dupllicate source expressions into</param>
		/// <param name="append">Specify if you wish to append the copied to target or create new observable</param>
		/// <returns>Copied Expressions</returns>
		public static ObservableCollection<LogicExpression> TransferExpressions(
			ObservableCollection<LogicExpression> sourceExpressions,
			ObservableCollection<LogicExpression> targetExpressions, bool append)
		{
			// A null source returns an empty collection even when append is set, so target items
			// are dropped.
			if (sourceExpressions == null)
			{
				return new ObservableCollection<LogicExpression>();
			}

			// With append, existing target items are shared by reference, and only the source
			// items are copied.
			var dupExp = append
				             ? new ObservableCollection<LogicExpression>(targetExpressions)
				             : new ObservableCollection<LogicExpression>();

			foreach (var source in sourceExpressions)
			{
				dupExp.Add(source.GetCopy());
			}

			return dupExp;
		}

		/// <summary>
		/// Duplicates logic expressions
		/// </summary>
		/// <param name="expressions">Expressions to duplicate</param>
		/// <returns>Copied expressions</returns>
		public static ObservableCollection<LogicExpression> TransferExpressions(
			ObservableCollection<LogicExpression> expressions)
		{
			if (expressions == null)
			{
				return new ObservableCollection<LogicExpression>();
			}

			var dupExp = new ObservableCollection<LogicExpression>();

			foreach (var source in expressions)
			{
				dupExp.Add(source.GetCopy());
			}

			return dupExp;
		}
		
		/// <summary>
		/// Provides localized values for expressions
		/// </summary>
		/// <param name="expressions">Expressions to convert to localized</param>
		/// <returns>Localized expressions </returns>
		public static ObservableCollection<LogicExpression> LocalizeExpressions(
			ObservableCollection<LogicExpression> expressions)
		{
			// Works on copies, so the caller's expressions keep their stored form.
			var dupExp = TransferExpressions(expressions);

			foreach (var expression in dupExp)
			{
				// Day conversion applies only when VariableB is a literal, not a value bound
				// through a data server path.
				if (expression.VariableA.Equals("DayOfTheWeek") && string.IsNullOrEmpty(expression.VariableBDataServerPath))
				{
					int numVal = 0;
					// A non-numeric value leaves numVal at 0, which is cast to DaysEnum like any
					// other number.
					int.TryParse(expression.VariableB.ToString(), out numVal);

					// The day name is wrapped in single quotes, which ConvertLocalizedExpressions
					// removes again.
					expression.VariableB = string.Format("'{0}'", Localized.GetStringFromEnum((Localized.DaysEnum)numVal, "Sunday"));
				}
				else if (expression.VariableB.Equals("True"))
				{
					expression.VariableB = string.Format("{0}", Localized.GetStringFromEnum(Localized.YesNoEnum.Yes, "Yes"));
				}
				else if (expression.VariableB.Equals("False"))
				{
					expression.VariableB = string.Format("{0}", Localized.GetStringFromEnum(Localized.YesNoEnum.No, "No"));
				}
			}

			return dupExp;
		}

		/// <summary>
		/// Converts localized expressions back to the XML storageable format
		/// </summary>
		/// <param name="expressions">Localized expressions to convert back to storageable</param>
		/// <returns>Storageable format versions of the expressions</returns>
		public static ObservableCollection<LogicExpression> ConvertLocalizedExpressions(
			ObservableCollection<LogicExpression> expressions)
		{
			var dupExp = TransferExpressions(expressions);
			// Looked up once so every expression is compared against the same localized texts.
			var yesValue = Localized.GetStringFromEnum(Localized.YesNoEnum.Yes, "Yes");
			var noValue = Localized.GetStringFromEnum(Localized.YesNoEnum.No, "No");

			foreach (var expression in dupExp)
			{
				if (expression.VariableA.Equals("DayOfTheWeek") && string.IsNullOrEmpty(expression.VariableBDataServerPath))
				{
					// Quotes added by LocalizeExpressions are stripped first; unmatched text falls
					// back to Sunday, stored as its integer value.
					var day = Localized.GetEnumFromString(expression.VariableB.Replace("'", ""), Localized.DaysEnum.Sunday);
					expression.VariableB = string.Format("{0}", (int)day);
				}

				// Not an else branch: a weekday value rewritten to digits above can never equal
				// the yes or no text, so the checks fall through harmlessly.
				if (expression.VariableB.Equals(yesValue))
				{
					expression.VariableB = "True";
				}
				else if (expression.VariableB.Equals(noValue))
				{
					expression.VariableB = "False";
				}
			}

			return dupExp;
		}
	}
}
