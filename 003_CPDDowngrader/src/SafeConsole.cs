/*
 * Wraps System.Console so that colour, cursor visibility and the Ctrl+C handler can be switched
 * off together, while text output always goes through.
 */
using System;

namespace CPD.Downgrader {

    internal class SafeConsole {

        /// <summary>
        /// When true, the four decoration methods return without doing anything; Write and
        /// WriteLine ignore it.
        /// </summary>
        private readonly bool _suppressIO;

        public SafeConsole(bool suppressIO) {
            _suppressIO = suppressIO;
        }

        public void SetForegroundColor(ConsoleColor color) {
            if (_suppressIO)
                return;
            Console.ForegroundColor = color;

        }

        public void SetCursorVisible(bool value) {
            if (_suppressIO)
                return;
            Console.CursorVisible = value;

        }

        public void SetCancelKeyPress(ConsoleCancelEventHandler handler) {
            if (_suppressIO)
                return;
            Console.CancelKeyPress += handler;

        }

        public void ResetColor() {
            if (_suppressIO)
                return;
            Console.ResetColor();

        }

        public void WriteLine() {
            Console.WriteLine();
        }

        public void WriteLine(string format, params object[] args) {
            Console.WriteLine(format, args);
        }

        public void Write(string format, params object[] args) {
            Console.Write(format, args);
        }

    }

}
