/*
 * Turns one field, value and operator condition into the text of a SQL-style predicate. The field
 * name is put in brackets with any ] doubled, and the value is rendered according to its runtime
 * type. The operand then chooses how the name and the value are joined. Under the Equals and
 * NotEqualTo operands, a null value becomes IS NULL or IS NOT NULL; the other operands build on
 * the rendered value text.
 */
using System;
using System.Globalization;

namespace ComponentArt.Win.UI.Input
{
    public class ComboBoxDataCondition
    {
        public string DataFieldName;
        public object DataFieldValue;
        public ComboBoxDataConditionOperand Operand;
        /// <summary>
        /// Sets the operand to Equals, so a condition built with a null value here produces an IS
        /// NULL test.
        /// </summary>
        public ComboBoxDataCondition(string sName, object oValue)
        {
            this.DataFieldName = sName;
            this.DataFieldValue = oValue;
            this.Operand = ComboBoxDataConditionOperand.Equals;
        }
        public ComboBoxDataCondition(string sName, object oValue, ComboBoxDataConditionOperand oOperand)
        {
            this.DataFieldName = sName;
            this.DataFieldValue = oValue;
            this.Operand = oOperand;
        }
        public string ToSqlString()
        {
            // Doubling ] keeps the name inside one bracket pair, so a]b becomes [a]]b]; a null
            // name gives [].
            string tmpStr = "[" + (DataFieldName == null ? "" : DataFieldName.Replace("]", "]]")) + "]";
            string valStr;
            // Only int and double are left unquoted. Other numeric types, such as long or decimal,
            // fall through to the quoted branch at the end.
            if (this.DataFieldValue is int || this.DataFieldValue is double)
            {
                valStr = Convert.ToString(this.DataFieldValue, CultureInfo.InvariantCulture);
            }
            else if (this.DataFieldValue is DateTime)
            {
                // A DateTime is quoted using the invariant culture, so its text does not depend on
                // the current culture's date format.
                valStr = "'" + ((DateTime)this.DataFieldValue).ToString(CultureInfo.InvariantCulture) + "'";
            }
            else if (this.DataFieldValue is object[])
            {
                // Builds a parenthesised list for In, so { "x", "o'k" } becomes ('x','o''k'). The
                // length check puts a comma before each element after the first, and an empty
                // array gives ().
                valStr = "(";
                foreach (object o in (object[])this.DataFieldValue)
                {
                    if (valStr.Length > 1)
                        valStr += ",";
                    valStr += "'" + Convert.ToString(o, CultureInfo.InvariantCulture).Replace("'", "''") + "'";
                }
                valStr += ")";
            }
            else if (this.DataFieldValue == null)
            {
                valStr = "";
            }
            else
            {
                // Any other value uses its own ToString, and single quotes are doubled so the text
                // stays one literal.
                valStr = "'" + this.DataFieldValue.ToString().Replace("'", "''") + "'";
            }

            string operandStr = "";
            switch (this.Operand)
            {
                case ComboBoxDataConditionOperand.Equals:
                    if (this.DataFieldValue != null)
                        operandStr = tmpStr + " = " + valStr;
                    else
                        operandStr = tmpStr + " IS NULL";
                    break;
                case ComboBoxDataConditionOperand.NotEqualTo:
                    if (this.DataFieldValue != null)
                        operandStr = tmpStr + " <> " + valStr;
                    else
                        operandStr = tmpStr + " IS NOT NULL";
                    break;
                case ComboBoxDataConditionOperand.GreaterThan:
                    operandStr = tmpStr + " > " + valStr;
                    break;
                case ComboBoxDataConditionOperand.LessThan:
                    operandStr = tmpStr + " < " + valStr;
                    break;
                case ComboBoxDataConditionOperand.GreaterThanOrEqual:
                    operandStr = tmpStr + " >= " + valStr;
                    break;
                case ComboBoxDataConditionOperand.LessThanOrEqual:
                    operandStr = tmpStr + " <= " + valStr;
                    break;
                case ComboBoxDataConditionOperand.Contains:
                    // Contains and StartsWith ignore valStr and convert the raw value again, so a
                    // number is quoted here. A null value converts to empty text, which gives LIKE
                    // '%%' or LIKE '%'.
                    operandStr = tmpStr + " LIKE '%" + Convert.ToString(DataFieldValue, CultureInfo.InvariantCulture).Replace("'", "''") + "%'";
                    break;
                case ComboBoxDataConditionOperand.StartsWith:
                    operandStr = tmpStr + " LIKE '" + Convert.ToString(DataFieldValue, CultureInfo.InvariantCulture).Replace("'", "''") + "%'";
                    break;
                case ComboBoxDataConditionOperand.In:
                    // A single value is wrapped as a one-item list, so 5 gives [Id] IN (5); an
                    // array's valStr already carries its parentheses.
                    operandStr = tmpStr + " IN " + (DataFieldValue is object[] ? valStr : "(" + valStr + ")");
                    break;
                default:
                    throw new NotImplementedException("Filtering with operand " + Operand + " is not yet supported.");
            }
            return operandStr;
        }
    }
}
