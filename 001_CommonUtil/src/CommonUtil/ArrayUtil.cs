/*
 * Keeps five char arrays that the constructor fills through LoadArrays. The load methods do
 * nothing, so the arrays stay null and both time getters return null.
 */
using System.Resources;

namespace CommonUtil
{
    internal class ArrayUtil
    {
        char[] days;
        char[] months;
        char[] years;
        char[] hours;
        char[] seconds;

        protected internal ArrayUtil()
        {
            LoadArrays();
        }

        bool ValidateCaller()
        {
            // Returns true for any caller, so every check based on it passes.
            return true;
        }

        protected internal string GetTotalTime()
        {
            return null;
        }

        protected internal string GetExtendedTime()
        {
            return null;
        }

        private void LoadDayArray()
        {
            
        }

        private void LoadMonthArray()
        {
            
        }

        private void LoadYearsArray()
        {
            
        }

        private void LoadHoursArray()
        {
         
        }

        private void LoadSecondsArray()
        {
            
        }

        void LoadArrays()
        {
        }
    }
}
