/*
 * Draws a one-line text progress bar that each call overwrites in place.
 */
using System;

namespace CPD.Downgrader {

    internal static class ProgressBar {

        public static void ShowProgressBar(int percentage, int lineLength, bool reverse = false) {
            // With lineLength 30, each cell is 100/30 = 3 percent in integer division, so 50%
            // gives 16 cells; the clamps keep any positive value visible, fill the bar only at
            // 100%, and cap 95% (31 cells) at 29.
            int num1 = percentage / (100 / lineLength);
            if (percentage > 0 && num1 == 0)
                num1 = 1;
            else if (percentage == 100)
                num1 = lineLength;
            else if (percentage < 100 && num1 >= lineLength)
                num1 = lineLength - 1;
            string str1;
            if (reverse) {
                var value1 = new string('█', lineLength - num1);
                var value2 = new string('▒', num1);
                str1 = value1 + value2;
            } else {
                var value1 = new string('█', num1);
                var value2 = new string('▒', lineLength - num1);
                str1 = value1 + value2;
            }
            string str2 = string.Format("{0}%", percentage);

            // \r returns to the line start, and padding to four characters erases leftover digits,
            // as when 100% is followed by 5%.
            Console.Write("\r{0} {1}", str1, (object)str2.PadRight(4));
        }

    }

}
