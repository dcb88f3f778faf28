namespace Daltemex.Moxie.LogServer.Database.Math
{
    using System;

    public static class BaseConverter
    {
        #region Methods (1)(1)

        // Public Methods (1)(1) 

        public static string GetBase26(int value)
        {
            if (value <= 0) throw new ArgumentOutOfRangeException("value", "Value must be 1 or greater.");

            //number = 1, 2, 3, ..., 26, 27, 28 ...
            //letter = A, B, C, ..., Y, Z, AA, ...
            int number = value;
            string letter = string.Empty;
            while (number > 0)
            {
                // Subtracting one first maps 26 to Z rather than to a carry; for 27, (27-1)%26 = 0
                // gives A and then (27-0)/26 = 1 gives another A.
                int modulo = (number - 1) % 26;//for a given column number, this is what we are left with once we subtract off all 26^1 place values
                letter = Convert.ToChar('A' + modulo).ToString() + letter;
                number = (number - modulo) / 26;// reduce our number by the part we just handled. Must round down
            }

            return letter;
        }

        #endregion Methods
    }
}
