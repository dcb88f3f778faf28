/*
 * Observable collection of completion items exposed through the completion item collection
 * interface.
 */
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using QuaneniaSoftware.Text.Utility;

namespace QuaneniaSoftware.Windows.Controls.SyntaxEditor
{
	internal class CompletionItemCollection : QuaneniaSoftware.Text.Utility.SimpleObservableCollection<QuaneniaSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.ICompletionItem>, QuaneniaSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.ICompletionItemCollection
	{
		/// <summary>
		/// Explicit ICollection implementation that reports the base collection's IsReadOnly value.
		/// </summary>
		bool ICollection<QuaneniaSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.ICompletionItem>.IsReadOnly => IsReadOnly;
	}
}
