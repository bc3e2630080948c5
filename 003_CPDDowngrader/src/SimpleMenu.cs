/*
 * Shows a numbered console menu and returns the zero-based index of the chosen entry, or null when
 * the list is empty or Escape is pressed.
 */
using System;
using System.Collections.Generic;

namespace CPD.Downgrader {

    internal static class SimpleMenu {

        public static int? UserMenu(IList<string> choices, string headline) {
            if (choices.Count == 0)
                return null;
            while (true) {
                Console.WriteLine();
                Console.WriteLine(" {0} ", headline);
                // The underline is two longer than the headline, to match the spaces around it.
                Console.WriteLine(new string('=', headline.Length + 2));
                int num1 = 1;
                for (int index = 0; index < choices.Count; ++index) {
                    Console.WriteLine("{0}. {1}", num1, choices[index]);
                    // Stops after the eighth entry, so at most eight are numbered.
                    if (++num1 >= 9)
                        break;
                }
                Console.WriteLine();
                Console.WriteLine("Choose one: ");
                var key = Console.ReadKey();
                if (key.Key == ConsoleKey.Escape)
                    return null;
                char ch = key.KeyChar;
                if (char.IsDigit(ch)) {
                    // 49 is the character code of '1', so key '1' maps to index 0 and '0' to -1,
                    // which is rejected; any rejected key redraws the menu.
                    int num2 = (int)ch - 49;
                    if (num2 >= 0 && num2 < choices.Count)
                        return new int?(num2);
                }
                Console.WriteLine("Bad choice. Try again!");
            }
        }

    }

}
