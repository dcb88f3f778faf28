using System;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows.Data;
using Daltemex.Playlists.Builder.Properties;
using Daltemex.Presentation.Playlists;

namespace Daltemex.Playlists.Builder
{
	/// <summary>
	/// Implements the IValueConverter interface for RuleSourceConverter class
	/// </summary>
	public class RuleSourceConverter : IValueConverter
	{
		#region Methods

		/// <summary>
		/// Converts a binding source value to the binding target value.
		/// </summary>
		/// <param name="value">The value produced by the binding source.</param>
		/// <param name="targetType">The type of the binding target property.</param>
		/// <param name="parameter">The converter parameter to use.</param>
		/// <param name="culture">The culture to use in the converter.</param>
		/// <returns>Rule binding collection</returns>
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value != null)
			{
				PlayItem item = value as PlayItem;

				if (item != null)
				{
					switch (item.RuleMode)
					{
						case RuleUsageType.TrueOnly:
							// An entry that always plays shows a single explanatory row rather
							// than an empty rule list.
							ObservableCollection<LogicExpression> expressions = new ObservableCollection<LogicExpression>();
							LogicExpression forcedExpression = new LogicExpression
							{
							    VariableA = Resources.ThisItemWillNotBeFiltered,
							    Evaluator = String.Empty
							};
						    expressions.Add(forcedExpression);
							return expressions;
						case RuleUsageType.UserDefined:
							return ExpressionHelper.LocalizeExpressions(item.PlaybackRules);
						case RuleUsageType.InheritFromParent:
							// This assumes an inheriting item always has a parent; a null
							// ParentPlaylist throws here.
							return ExpressionHelper.LocalizeExpressions(item.ParentPlaylist.DefaultPlaybackRules);
					}
				}
			}
		    // A null value, a value that is not a PlayItem, and an unhandled rule mode all get a
		    // one-row list that reports the build failure.
		    ObservableCollection<LogicExpression> nullExpressions = new ObservableCollection<LogicExpression>();
		    LogicExpression nullExpression = new LogicExpression
		    {
		        VariableA = Resources.FailedToBuildExpression
		    };
		    nullExpressions.Add(nullExpression);
		    return nullExpressions;
		}

		/// <summary>
		/// Converts a binding target value to the binding source value
		/// - Not used
		/// </summary>
		/// <param name="value">The value that is produced by the binding target.</param>
		/// <param name="targetType">The array of types to convert to. 
		/// The array length indicates the number and types of values that are suggested for the method to return.</param>
		/// <param name="parameter">The converter parameter to use.</param>
		/// <param name="culture">The culture to use in the converter.</param>
		[SuppressMessage("Microsoft.Usage", "CA2249:ConsiderUsingStringCompareToCheckEquality", Justification = "Standard practice")]
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return null;
		}

		#endregion	// Methods
	}
}
