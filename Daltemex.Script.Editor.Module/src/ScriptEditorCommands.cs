/*
 * Defines a fixed set of WPF routed commands for the script editor, each created once in a static
 * readonly field and handed out through a read-only static property. A RoutedCommand holds no
 * execution logic of its own. When invoked, it routes through the element tree until a
 * CommandBinding for that exact instance handles it. Because every property returns the same
 * instance for the life of the process, menus, key gestures and bindings that use these properties
 * all refer to one command and match each other.
 */
namespace Daltemex.Script.Editor.Module
{
    using System.Windows;
    using System.Windows.Input;

    /// <summary>
    /// Collects application specific commands for script editor.
    /// </summary>
    public static class ScriptEditorCommands
    {
        /// <summary>
        /// Each command gets a Name string and ScriptEditorCommands as its owner type. These two
        /// values identify the command but do not wire up any behaviour.
        /// </summary>
        private static readonly RoutedCommand _Properties = new RoutedCommand("Properties", typeof(ScriptEditorCommands));
        private static readonly RoutedCommand _EnableScript = new RoutedCommand("EnableScript", typeof(ScriptEditorCommands));
        private static readonly RoutedCommand _DisableScript = new RoutedCommand("DisableScript", typeof(ScriptEditorCommands));
        private static readonly RoutedCommand _CheckScript = new RoutedCommand("CheckScript", typeof(ScriptEditorCommands));
        private static readonly RoutedCommand _TestRunScript = new RoutedCommand("TestRunScript", typeof(ScriptEditorCommands));
        /// <summary>
        /// This command is separate from TestRunScript, so a binding for one never handles the
        /// other.
        /// </summary>
        private static readonly RoutedCommand _TestRunScriptWithContext = new RoutedCommand("TestRunScriptWithContext", typeof(ScriptEditorCommands));
        private static readonly RoutedCommand _AddReferenceToScript = new RoutedCommand("AddReferenceToScript", typeof(ScriptEditorCommands));
        private static readonly RoutedCommand _ShowValidationMessages = new RoutedCommand("ShowValidationMessages", typeof(ScriptEditorCommands));
        private static readonly RoutedCommand _Goto = new RoutedCommand("Goto", typeof(ScriptEditorCommands));
        private static readonly RoutedCommand _Comment = new RoutedCommand("Comment", typeof(ScriptEditorCommands));
        private static readonly RoutedCommand _Uncomment = new RoutedCommand("Uncomment", typeof(ScriptEditorCommands));
        /// <summary>
        /// This is a distinct RoutedCommand instance, not ApplicationCommands.Paste. A binding
        /// registered for the built-in paste command will not receive this one, and the reverse
        /// also holds.
        /// </summary>
        private static readonly RoutedCommand _Paste = new RoutedCommand("Paste", typeof(ScriptEditorCommands));
        private static readonly RoutedCommand _ImportScripts = new RoutedCommand("ImportScripts", typeof(ScriptEditorCommands));

        /// <summary>
        ///  Properties
        /// </summary>
        public static RoutedCommand Properties
        {
            // The getter always returns the same cached instance, so comparing the command by
            // reference is reliable.
            get { return _Properties; }
        }

        /// <summary>
        /// Enable script.
        /// </summary>
        public static RoutedCommand EnableScript
        {
            get { return _EnableScript; }
        }

        /// <summary>
        /// Disable script.
        /// </summary>
        public static RoutedCommand DisableScript
        {
            get { return _DisableScript; }
        }

        /// <summary>
        /// Check script.
        /// </summary>
        public static RoutedCommand CheckScript
        {
            get { return _CheckScript; }
        }

        /// <summary>
        /// Test run script.
        /// </summary>
        public static RoutedCommand TestRunScript
        {
            get { return _TestRunScript; }
        }

        /// <summary>
        /// This property is shaped like the others: it returns the instance created once in the
        /// static field.
        /// </summary>
        public static RoutedCommand TestRunScriptWithContext
        {
            get { return _TestRunScriptWithContext; }
        }

        /// <summary>
        /// Add reference to script
        /// </summary>
        public static RoutedCommand AddReferenceToScript
        {
            get { return _AddReferenceToScript; }
        }

        /// <summary>
        /// ShowValidationMessages
        /// </summary>
        public static RoutedCommand ShowValidationMessages
        {
            get { return _ShowValidationMessages; }
        }

        /// <summary>
        /// Goto
        /// </summary>
        public static RoutedCommand Goto
        {
            get { return _Goto; }
        }

        /// <summary>
        /// Comment and Uncomment are two separate commands, so each one needs its own binding to
        /// run.
        /// </summary>
        public static RoutedCommand Comment
        {
            get { return _Comment; }
        }

        public static RoutedCommand Uncomment
        {
            get { return _Uncomment; }
        }

        public static RoutedCommand Paste
        {
            get { return _Paste; }
        }

        public static RoutedCommand ImportScripts
        {
            get { return _ImportScripts; }
        }
    }
}
