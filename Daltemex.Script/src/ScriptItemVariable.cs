/*
 * Holds one script variable made of a type name, a name and a value. The Type and Name setters
 * check their input with the static helpers and throw if it fails, so a set value has passed those
 * checks. A type is accepted only when it matches the simple System.Type name of an entry in one
 * of the two allowed-type arrays. ResolvedType maps that type string back to its System.Type. Each
 * successful set raises PropertyChanged with the name of the property.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Serialization;

namespace Daltemex.Script
{
    public class ScriptItemVariable : INotifyPropertyChanged
    {
        #region fields/ctor

        /// <summary>
        /// Must start with an ASCII letter or underscore, then letters, digits or underscores only:
        /// "_a1" matches, "2x" and "my-var" do not.
        /// </summary>
        public const String VariableNamePattern = "^[A-Za-z_][A-Za-z0-9_]*$";

        /// <summary>
        /// Type strings are matched against Type.Name, so the accepted spellings are "String" and
        /// "Int32", not the C# aliases "string" or "int".
        /// </summary>
        public static readonly Type[]   ValidClrTypes = new[] { typeof(string), typeof(int) };
        public static readonly Type[]   ValidMoxieBackboneDataItemTypes = new[] { typeof(Daltemex.Data.BackboneDataItem) };

        /// <summary>
        /// Matched case-insensitively in GetInvaidVariableNameReason, so "Class" or "PRINT" are
        /// rejected as well.
        /// </summary>
        public static readonly String[] reservedPythonKeywords = new[] {      "and", "assert", "break",  "class",  "continue", "def",  "del",    "elif",   "else",   "except",
                                                                              "exec", "finally", "for",    "from",   "global",   "if",   "import", "in",     "is",     "lambda",
                                                                              "not",  "or",      "pass",   "print",  "raise",    "return","try",   "while",    "yield"};

        public static readonly String[] reservedKeywords = new[] { "Application", "Context", "Debug", "clr" };

        
        /// <summary>
        /// Value starts as an empty string, while _Type and _Name stay null until set, e.g. after
        /// the parameterless constructor.
        /// </summary>
        private String _Value = String.Empty;

        private string _Type;
        private string _Name;

        public ScriptItemVariable()
        {
        }

        /// <summary>
        /// Assigns through the validating setters in this order, so an invalid type throws before
        /// the name or value is stored.
        /// </summary>
        public ScriptItemVariable(String type, String name, String value)
        {
            this.Type  = type;
            this.Name  = name;
            this.Value = value;
        }

        #endregion

        #region properties

        public String Type
        {
            get
            {
                return _Type;
            }
            set
            {
                // The check is case-sensitive, so "string" or null fail here while "String"
                // passes.
                if (!IsValidType(value))
                {
                    // not localized since this is an implementation error by a developer not an error caused by the user
                    throw new Exception("The Type " + value + " Is Not Valid");
                }

                _Type = value;
                OnPropertyChanged("Type");
            }
        }

        public String Name
        {
            get
            {
                return _Name;
            }
            set
            {
                // Surrounding whitespace is removed before validation and storage, so " count " is
                // stored as "count".
                String trimmedValue = value.Trim();

                if (!IsValidVariableName(trimmedValue))
                {
                    throw new Exception(ScriptItemVariable.GetInvaidVariableNameReason(trimmedValue));
                }

                _Name = trimmedValue;
                OnPropertyChanged("Name");
            }
        }

        public String Value
        {
            get
            {
                return _Value;
            }
            set
            {
                // No validation is done on Value, whatever the variable's type.
                _Value = value;
                OnPropertyChanged("Value");
            }
        }

        public Boolean IsClrType
        {
            get
            {
                return IsValidClrType(Type);
            }
        }

        public Boolean IsMoxieBackboneDataItemType
        {
            get
            {
                return IsValidMoxieBackboneDataItemType(this.Type);
            }
        }

        public Type ResolvedType
        {
            get
            {
                // The Type setter only stores names that pass these checks, so the final throw is
                // reached only while Type has never been set and is null.
                if (ScriptItemVariable.IsValidClrType(this.Type))
                {
                    // First cannot fail here because IsValidClrType has just found a matching
                    // entry.
                    return ValidClrTypes.First(t => t.Name == this._Type);
                }

                if (ScriptItemVariable.IsValidMoxieBackboneDataItemType(this.Type))
                {
                    return ValidMoxieBackboneDataItemTypes.First(t => t.Name == this._Type);
                }

                // not localized since this is an implementation error by a developer not an error caused by the user
                throw new InvalidOperationException("The Variable's Type " + this.Type + " Is Invalid");
            }
        }
        

        #endregion

        #region static methods

        public static Boolean IsValidType(String type)
        {
            return IsValidClrType(type) || IsValidMoxieBackboneDataItemType(type);
        }

        public static Boolean IsValidClrType(String type)
        {
            // Uses exact, case-sensitive name equality, so a null type finds no match and returns
            // false.
            return ValidClrTypes.FirstOrDefault(t => t.Name == type) != null;
        }

        public static Boolean IsValidMoxieBackboneDataItemType(String type)
        {
            return ValidMoxieBackboneDataItemTypes.FirstOrDefault(t => t.Name == type) != null;
        }

        /// <summary>
        /// Runs the checks in order and returns the message for the first one that fails, or null
        /// when the name passes them all.
        /// </summary>
        public static String GetInvaidVariableNameReason(String variableName)
        {
            // check against variable name pattern
            if (!Regex.IsMatch(variableName, ScriptItemVariable.VariableNamePattern))
            {
                return "The Variable Name " + variableName + " Is Not Valid";
            }

            // check variable name length
            if (variableName.Length > 30)
            {
                // Reached only for names that match the pattern; a name of 30 characters is
                // accepted and one of 31 is rejected.
                return "The Variable Name " + variableName + " Is Longer Than 30 Characters";
            }

            // check variable name against reserved python keywords
            if (ScriptItemVariable.reservedPythonKeywords.FirstOrDefault(s => s.ToLower() == variableName.ToLower()) != null)
            {
                // not localized since this is an implementation error by a developer not an error caused by the user
                return "The Variable Name " + variableName + " Is A Reserved Python Keyword";
            }

            // check variable name against backbone keywords
            if (ScriptItemVariable.reservedKeywords.FirstOrDefault(s => s.ToLower() == variableName.ToLower()) != null)
            {
                // not localized since this is an implementation error by a developer not an error caused by the user
                return "The Variable Name " + variableName + " Is A Reserved Variable Name";
            }

            // A null result means valid, which IsValidVariableName relies on.
            return null;
        }

        public static Boolean IsValidVariableName(String variableName)
        {
            // Valid exactly when GetInvaidVariableNameReason returns no reason, so "my_var" is
            // true and "if" is false.
            return String.IsNullOrEmpty(ScriptItemVariable.GetInvaidVariableNameReason(variableName));
        }
        
        #endregion
        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;
        
        private void OnPropertyChanged(string propertyName)
        {
            // PropertyChanged is null while no handler is attached, so without this check raising
            // it would throw.
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
