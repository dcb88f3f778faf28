/*
 * Turns a method name and an argument list into a call string such as name("a", "b"), and parses
 * such a string back into the two bound values. Arguments are written in quotes and read back as
 * the text between quote pairs, so every argument returns as a string whatever its original type.
 */
namespace Daltemex.Presentation.Design
{
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows.Controls;
using System.Windows.Data;


    public class FlashActionMethodConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // A non-string first value yields an empty string, and values[1] is then never read.
            string methodName = values[0] as string;
            System.Text.StringBuilder returnValue = new StringBuilder();

            if (methodName != null)
            {
                // values[1] is expected to be a List<object> whenever a name is present; any other
                // type is treated as an empty argument list.
                List<object> parms = values[1] as List<object> ?? new List<object>();

                returnValue.AppendFormat("{0}(", methodName);
                for (Int32 i = 0; i < parms.Count; i++)
                {

                    // Each argument is written as its ToString text in quotes. For example, name
                    // "play" with arguments 1 and "x" gives play("1", "x").
                    returnValue.AppendFormat("\"{0}\"", parms[i]);
                    if (i < parms.Count - 1)
                    {
                        returnValue.Append(", ");

                    }

                }
                returnValue.Append(")");
            }
            return returnValue.ToString();
        }
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            string methodCall = value as string;
            // Both slots stay null when the value is not a string or contains no '('. Otherwise
            // slot 0 is the text before the first '(' and slot 1 is the argument list.
            object[] retval = new object[2];
            if (methodCall != null)
            {
                Int32 leftParenIndex = methodCall.IndexOf('(');
                if (leftParenIndex != -1)
                {
                    retval[0] = methodCall.Substring(0, leftParenIndex);
                    Int32 subIndex = leftParenIndex;
                    List<object> parms = new List<object>();
                    // Each pass finds an opening quote, then the next quote, and keeps the text
                    // between them. An opening quote that is the last character, or that has no
                    // partner, ends the scan and that fragment is dropped. For example, play("1",
                    // "x") yields "1" and "x".
                    while (subIndex < methodCall.Length && (subIndex = methodCall.IndexOf("\"", subIndex)) != -1)
                    {
                        subIndex++;
                        if (subIndex >= methodCall.Length)
                        {
                            break;
                        }
                        Int32 endParmIndex = methodCall.IndexOf("\"", subIndex);
                        if (endParmIndex == -1)
                        {
                            break;
                        }
                        parms.Add(methodCall.Substring(subIndex, endParmIndex - subIndex));
                        subIndex = endParmIndex + 1;
                    }
                    retval[1] = parms;
                }
            }
            return retval;
        }

    }
}
