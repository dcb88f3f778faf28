/*
 * Starts an IntelliPrompt completion session by asking each completion provider in the order given
 * by OrderableHelper.Sort, stopping at the first one that accepts. Both methods require the
 * document to have a language. CanExecute also requires the list returned by SyntaxEditor.h to be
 * non-null and non-empty.
 */
using QuaneniaSoftware.Text;
using QuaneniaSoftware.Text.Utility;
using QuaneniaSoftware.Windows.Controls.SyntaxEditor.Implementation;
using QuaneniaSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
namespace QuaneniaSoftware.Windows.Controls.SyntaxEditor.EditActions
{
    [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Intelli")]
    public class RequestIntelliPromptCompletionSessionAction : EditActionBase
    {
        public override bool CanExecute(IEditorView view)
        {
            ISyntaxLanguage language = view.SyntaxEditor.Document.Language;
            if (language != null)
            {
                IList<ICompletionProvider> providers = view.SyntaxEditor.h<ICompletionProvider>();
                if (providers != null)
                {
                    return providers.Count > 0;
                }
            }
            return false;
        }
        public override void Execute(IEditorView view)
        {
            ISyntaxLanguage language = view.SyntaxEditor.Document.Language;
            if (language == null)
            {
                return;
            }
            // The view is activated before any provider is asked, so this happens even when no
            // provider starts a session.
            view.Activate();
            foreach (ICompletionProvider current in OrderableHelper.Sort<ICompletionProvider>(view.SyntaxEditor.h<ICompletionProvider>()))
            {
                // The first provider returning true ends the search, and later providers are never
                // asked.
                if (current.RequestSession(view, false))
                {
                    return;
                }
            }
        }
    }
}
