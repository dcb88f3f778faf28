using System;
using System.Collections.ObjectModel;
using Daltemex.Script.Extensions;

namespace Daltemex.Script
{
    /// <summary>
    /// Names must be unique regardless of case, so adding "Count" after "count" throws.
    /// </summary>
    public class ScriptItemVariableCollection : ObservableCollection<ScriptItemVariable>
    {
        // prevents other classes from instantiating instance
        internal ScriptItemVariableCollection() : base() { }

        // helper methods

        public ScriptItemVariable Add(String type, String name, String value)
        {
            ScriptItemVariable variable = new ScriptItemVariable(type, name, value);
            this.Add(variable);
            return variable;
        }

        /// <summary>
        /// This hides Add rather than overriding it, so only calls made through this type run the
        /// duplicate check.
        /// </summary>
        public new void Add(ScriptItemVariable item)
        {
            if (this.Exists(i => i.Name.ToLower() == item.Name.ToLower()))
            {
                // not localized since this is an implementation error by a developer not an error caused by the user
                throw new Exception("A Variable Already Exists With The Name " + item.Name);
            }

            base.Add(item);
        }
    }
}
