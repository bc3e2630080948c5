/*
 * Pairs a patient member name value with the display text shown for it. Each constructor ends with
 * both Id and Translated set. The first takes the enum value directly. The second finds the value
 * by matching a combo box selection's ID1 against PrintConfig.PossiblePatientNames and falls back
 * to Selection. Both get the text by using the value's integer as an index into
 * PrintConfig.PossiblePatientUnicodeTexts and looking that entry up in US.UNICODE_MAP, so those
 * arrays must line up with the enum by position.
 */
using System.ComponentModel;
using System.Reflection;
using System.Windows.Forms;
using System.Runtime.CompilerServices;

using Privevex.Noah.Common.Service.Logging;
using US    = Privevex.Noah.ExternalComponents.Languages.Unicode.Strings;

namespace Privevex.Noah.InternalComponents
{
    public class PatientMemberText : System.ComponentModel.INotifyPropertyChanged
    {
        #region Variables
        /// <summary>
        /// Starts as Selection, and each constructor overwrites it.
        /// </summary>
        private PatientMemberName	_Id = PatientMemberName.Selection;
        private string		_Translated;

        #endregion

        /// <summary>
        /// Occurs when [property changed].
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Called when [property].
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // NoInlining on the method keeps it as its own stack frame, so
            // MethodBase.GetCurrentMethod reports this method to PerformanceLogging, and the using
            // block closes the scope on every exit.
            using (var logger = new PerformanceLogging(MethodBase.GetCurrentMethod()))
            {
                // Copying the delegate to a local first means a handler removed by another thread
                // between the null check and the call cannot turn the invoke into a call on null.
                var handler = this.PropertyChanged;
                if (handler != null)
                {
                    var e = new System.ComponentModel.PropertyChangedEventArgs(propertyName);
                    handler(this, e);
                }
            }
        }

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="PatientMemberText"/> class.
        /// </summary>
        /// <param name="id">The id.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public PatientMemberText(PatientMemberName id)
        {
            using (PerformanceLogging logger = new PerformanceLogging(MethodBase.GetCurrentMethod()))
            {
                // set fields
                _Id = id;
                // This is a two-step lookup: the enum's integer picks an entry of
                // PossiblePatientUnicodeTexts, which then serves as the key into UNICODE_MAP. An
                // id beyond that array's length throws IndexOutOfRangeException.
                Translated = US.UNICODE_MAP[PrintConfig.PossiblePatientUnicodeTexts[(int)id]];
            }
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="PatientMemberText"/> class.
        /// </summary>
        /// <param name="combocSelection">The combocSelection.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public PatientMemberText(PrintConfigurationComboBoxSelection combocSelection)
        {
            using (PerformanceLogging logger = new PerformanceLogging(MethodBase.GetCurrentMethod()))
            {
                // look up the member name of the selection
                PatientMemberName source = PatientMemberName.Selection;
                // The search is a linear scan by position. The index where PossiblePatientNames
                // equals combocSelection.ID1 is cast to the enum, so a match at index 3 gives
                // (PatientMemberName)3. When there are duplicates the first match wins, and when
                // nothing matches source stays Selection.
                for (int i = 0; i < PrintConfig.PossiblePatientNames.Length; ++i)
                {
                    if (PrintConfig.PossiblePatientNames[i] == combocSelection.ID1)
                    {
                        source = (PatientMemberName)i;
                        break;
                    }
                }
                Translated = US.UNICODE_MAP[PrintConfig.PossiblePatientUnicodeTexts[(int)source]];

                // The assignment order has no effect here, because _Id and Translated both derive
                // from the same source value.
                _Id = source;
            }
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets the id.
        /// </summary>
        /// <value>The id.</value>
        public PatientMemberName Id
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                using (PerformanceLogging logger = new PerformanceLogging(MethodBase.GetCurrentMethod()))
                {
                    return this._Id;
                }
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                using (PerformanceLogging logger = new PerformanceLogging(MethodBase.GetCurrentMethod()))
                {
                    // Setting Id only replaces the field. It raises no PropertyChanged and leaves
                    // Translated as it was, so the two can describe different members after this
                    // call.
                    this._Id = value;
                }
            }
        }
        /// <summary>
        /// Gets or sets the translated.
        /// </summary>
        /// <value>The translated.</value>
        public string Translated
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                using (PerformanceLogging logger = new PerformanceLogging(MethodBase.GetCurrentMethod()))
                {
                    return this._Translated;
                }
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                using (PerformanceLogging logger = new PerformanceLogging(MethodBase.GetCurrentMethod()))
                {
                    // Like Id, this setter does not call OnPropertyChanged, so bound views are not
                    // told that the text changed.
                    this._Translated = value;
                }
            }
        }
        #endregion
    }
}
