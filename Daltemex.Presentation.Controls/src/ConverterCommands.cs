/*
 * Declares static routed commands for a converter editor. Six carry user-facing text for copying,
 * binding, saving as, saving, clearing and deleting a converter. Four cover moving, inserting and
 * deleting clauses of a lookup converter. Every command is a RoutedUICommand owned by
 * ConverterCommands and carries no behaviour itself. An element acts on a command only when a
 * CommandBinding for it is in scope.
 */
namespace Daltemex.Presentation.Controls
{
    using System.Windows.Input;

    public static class ConverterCommands
    {
        public static readonly RoutedUICommand CopyConverter = new RoutedUICommand(
            text: "Copy from existing converter", name: "CopyConverter", ownerType: typeof(ConverterCommands));

        public static readonly RoutedUICommand BindToConverter = new RoutedUICommand(
            text: "Bind to existing table", name: "BindToConverter", ownerType: typeof(ConverterCommands));

        public static readonly RoutedUICommand SaveAsConverter = new RoutedUICommand(
            text: "Save As", name: "SaveAsConverter", ownerType: typeof(ConverterCommands));

        public static readonly RoutedUICommand SaveConverter = new RoutedUICommand(
            text: "Save", name: "SaveConverter", ownerType: typeof(ConverterCommands));

        public static readonly RoutedUICommand ClearConverter = new RoutedUICommand(
            text: "Clear", name: "ClearConverter", ownerType: typeof(ConverterCommands));

        public static readonly RoutedUICommand DeleteConverter = new RoutedUICommand(
            text: "Delete", name: "DeleteConverter", ownerType: typeof(ConverterCommands));

        /// <summary>
        /// Typed as ICommand rather than RoutedUICommand, so code that needs Text or Name must
        /// cast. The text of these four is just the command name.
        /// </summary>
        public static readonly ICommand MoveLookupConverterClauseUp = new RoutedUICommand(
            text: "MoveLookupConverterClauseUp", name: "MoveLookupConverterClauseUp", ownerType: typeof(ConverterCommands));

        public static readonly ICommand MoveLookupConverterClauseDown = new RoutedUICommand(
            text: "MoveLookupConverterClauseDown", name: "MoveLookupConverterClauseDown", ownerType: typeof(ConverterCommands));

        public static readonly ICommand InsertLookupConverterClause = new RoutedUICommand(
            text: "InsertLookupConverterClause", name: "InsertLookupConverterClause", ownerType: typeof(ConverterCommands));

        public static readonly ICommand DeleteLookupConverterClause = new RoutedUICommand(
            text: "DeleteLookupConverterClause", name: "DeleteLookupConverterClause", ownerType: typeof(ConverterCommands));
    }
}
