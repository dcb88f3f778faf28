/*
 * Exposes a ComponentResourceKey, built anew on each read, for looking up a split button style.
 */
using System.Windows;

namespace Daltemex.Controls
{
	public class SplitButtonResources
	{
		public static ComponentResourceKey VistaSplitButtonStyleKey { get { return new ComponentResourceKey(typeof(SplitButtonResources), "vistaSplitButtonStyle"); } }
	}
}
