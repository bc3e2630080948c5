/*
 * Adapts the print configuration inherited from PrintConfiguration for data binding. The
 * constructor builds PossibleComboSelections, one PatientMemberText per entry of
 * PossiblePatientNames in index order. The nine CmdDisplayMember properties translate between that
 * list and the enum values stored in _Field1: getters find the entry by Id, while setters map the
 * chosen entry back to an Id by its display text, raise PropertyChanged and set IsDirty. Label,
 * headline, image and format properties read and write backing fields, and the format string
 * setters turn a string back into a PatientNameFormat by its position in the format list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Media.Imaging;
using Privevex.Noah.Common.Service.Logging;

namespace Privevex.Noah.InternalComponents
{
    public partial class PrintConfig : PrintConfiguration, INotifyPropertyChanged
    {
        #region Events
        /// <summary>
        /// The CmdDisplayMember setters raise this with their own property names. The other setters
        /// in these members do not raise it.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// NoInlining here and on every accessor keeps each one a separate frame, so
        /// MethodBase.GetCurrentMethod names the right member for the PerformanceLogging scope.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void OnPropertyChanged(string propertyName)
        {
            using (PerformanceLogging logger = new PerformanceLogging(MethodBase.GetCurrentMethod()))
            {
                // Taking a local copy means a handler removed by another thread after the null
                // check cannot make the invoke fail.
                PropertyChangedEventHandler handler = this.PropertyChanged;
                if (handler != null)
                {
                    var e = new PropertyChangedEventArgs(propertyName);
                    handler(this, e);
                }
            }
        }
        #endregion

        #region Private helper functions

        [MethodImpl(MethodImplOptions.NoInlining)]
        private PatientMemberText FindTranslated(PatientMemberName value)
        {
            using (PerformanceLogging logger = new PerformanceLogging(MethodBase.GetCurrentMethod()))
            {
                // Returns the first entry whose Id equals value, or null when none does. Because
                // the constructor creates exactly one entry per index, any value from 0 to
                // PossiblePatientNames.Length - 1 finds exactly one entry.
                return this.PossibleComboSelections.Find(x => x.Id == value);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private PatientMemberName FindID(PatientMemberText value)
        {
            using (PerformanceLogging logger = new PerformanceLogging(MethodBase.GetCurrentMethod()))
            {
                if (value != null)
                {
                    // Matches on Translated text rather than on object identity. A
                    // PatientMemberText built outside this list, for example by the constructor
                    // taking a combo selection, still resolves when its text equals an entry's. If
                    // two entries share a text, the first one's Id is returned.
                    return PossibleComboSelections.Find(x => x.Translated == value.Translated).Id;
                }
                else
                {
                    // A null selection stores Selection, the same value the PatientMemberText
                    // fallback uses.
                    return PatientMemberName.Selection;
                }
            }
        }
        #endregion
    }

    public partial class PrintConfig : INotifyPropertyChanged
    {
        #region Variables

        /// <summary>
        /// Backing store that the Signature property reads and writes.
        /// </summary>
        public BitmapImage _Signature;

        /// <summary>
        /// All possible Member Names which are printable, ordered by
        /// ID
        /// </summary>
        private readonly List<PatientMemberText> _possibleComboSelections;

        /// <summary>
        /// Holds the array read from _PossiblePatientNameFormatStrings at construction.
        /// PossiblePatientNameFormatStrings exposes it, and the format string setters search it.
        /// </summary>
        private readonly string[] _possiblePatientNameFormatStrings;

        /// <summary>
        /// Starts false. The MaxLabel setters set it true on a real change, and each
        /// CmdDisplayMember setter sets it true on every assignment. Within these members, only
        /// assigning false through IsDirty resets it.
        /// </summary>
        private bool _IsDirty = false;

        /// <summary>
        /// Upper bound that TrimCnfData applies to both patient name labels and to Label1 through
        /// Label9. It starts at 0.
        /// </summary>
        private int _MaxLabelLength;

        /// <summary>
        /// Upper bound that TrimCnfData applies to HeadLine1 and HeadLine2. It starts at 0.
        /// </summary>
        private int _MaxLabelHeadLine;

        /// <summary>
        /// Backing flag for ResetButtonPressed, false by default.
        /// </summary>
        private bool resetButtonPressed;
        #endregion Variables

        /// <summary>
        /// Offers every member (and the empty Selection entry) to the field combo boxes, and the
        /// name formats of the base.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public PrintConfig()
        {
            using (PerformanceLogging logger = new PerformanceLogging(MethodBase.GetCurrentMethod()))
            {
                // Only the count of PossiblePatientNames matters here, since each entry's text
                // comes from the PatientMemberText constructor. Index i becomes the enum value, so
                // list position and Id agree. With five names, the list holds Ids 0 to 4, and
                // PossibleComboSelections[2].Id is (PatientMemberName)2.
                _possibleComboSelections = PossiblePatientNames.Select((name, i) => new PatientMemberText((PatientMemberName)i)).ToList();
                // Captured once, so a later reassignment of _PossiblePatientNameFormatStrings is
                // not seen through PossiblePatientNameFormatStrings. The PatientNameFormatString
                // getters, however, read _PossiblePatientNameFormatStrings directly.
                _possiblePatientNameFormatStrings = _PossiblePatientNameFormatStrings;
            }
        }

        #region Properties

        /// <summary>
        /// MaxLabelLength
        /// </summary>
        public int MaxLabelLength
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                using (PerformanceLogging logger = new PerformanceLogging(MethodBase.GetCurrentMethod()))
                {
                    return _MaxLabelLength;
                }
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                using (PerformanceLogging logger = new PerformanceLogging(MethodBase.GetCurrentMethod()))
                {
                    // Comparing first means assigning the current value leaves IsDirty untouched.
                    // For example, setting 40 when the length is already 40 marks nothing.
                    if (_MaxLabelLength != value)
                    {
                        _MaxLabelLength = value;
                        IsDirty = true;
                    }
                }
            }
        }

        /// <summary>
        /// MaxLabelHeadLine
        /// </summary>
        public int MaxLabelHeadLine
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                using (PerformanceLogging logger = new PerformanceLogging(MethodBase.GetCurrentMethod()))
                {
                    return _MaxLabelHeadLine;
                }
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                using (PerformanceLogging logger = new PerformanceLogging(MethodBase.GetCurrentMethod()))
                {
                    // Like MaxLabelLength, a real change sets IsDirty, for instance going from 30
                    // to 35, while re-assigning 30 leaves the flag as it was.
                    if (_MaxLabelHeadLine != value)
                    {
                        _MaxLabelHeadLine = value;
                        IsDirty = true;
                    }
                }
            }
        }

        /// <summary>
        /// IsDirty
        /// </summary>
        public bool IsDirty
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                using (PerformanceLogging logger = new PerformanceLogging(MethodBase.GetCurrentMethod()))
                {
                    return _IsDirty;
                }
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // Writes the flag with no PropertyChanged, so bindings to IsDirty are not
                // refreshed by this setter.
                using (PerformanceLogging logger = new PerformanceLogging(MethodBase.GetCurrentMethod()))
                {
                    _IsDirty = value;
                }
            }
        }
        #endregion Properties

        #region Public Members

        #region Boolean Flag variables

        public bool ResetButtonPressed { [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                using (PerformanceLogging logger = new PerformanceLogging(MethodBase.GetCurrentMethod()))
                {
                    return resetButtonPressed;
                }
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                using (PerformanceLogging logger = new PerformanceLogging(MethodBase.GetCurrentMethod()))
                {
                    // Stores the flag only, without raising PropertyChanged or touching IsDirty.
                    resetButtonPressed = value;
                }
            }
        }

        #endregion Boolean Flag variables

        #region String variables

        /// <summary>
        /// Gets/sets the Logo image
        /// </summary>
        public BitmapImage UserLogo
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                using (PerformanceLogging logger = new PerformanceLogging(MethodBase.GetCurrentMethod()))
                {
                    return _UserLogo;
                }
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                using (PerformanceLogging logger = new PerformanceLogging(MethodBase.GetCurrentMethod()))
                {
                    // Replacing the logo raises no PropertyChanged and does not set IsDirty.
                    _UserLogo = value;
                }
            }
        }

        /// <summary>
        /// Gets/sets the Signature image
        /// </summary>
        public BitmapImage Signature
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                using (PerformanceLogging logger = new PerformanceLogging(MethodBase.GetCurrentMethod()))
                {
                    return _Signature;
                }
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                using (PerformanceLogging logger = new PerformanceLogging(MethodBase.GetCurrentMethod()))
                {
                    // Like UserLogo, this writes through with no notification and no dirty
                    // marking.
                    _Signature = value;
                }
            }
        }

        /// <summary>
        /// Gets/sets the headline string 
        /// stored in a variable
        /// </summary>
        public string HeadLine1
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                using (PerformanceLogging logger = new PerformanceLogging(MethodBase.GetCurrentMethod()))
                {
                    return _HeadLine1;
                }
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                using (PerformanceLogging logger = new PerformanceLogging(MethodBase.GetCurrentMethod()))
                {
                    // No length check happens here; TrimCnfData is what cuts this value to
                    // MaxLabelHeadLine.
                    _HeadLine1 = value;
                }
            }
        }

        /// <summary>
        /// Gets/sets the headline string 
        /// stored in a variable
        /// </summary>
        public string HeadLine2
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                using (PerformanceLogging logger = new PerformanceLogging(MethodBase.GetCurrentMethod()))
                {
                    return _HeadLine2;
                }
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                using (PerformanceLogging logger = new PerformanceLogging(MethodBase.GetCurrentMethod()))
                {
                    // Unchecked here as well; TrimCnfData applies the same MaxLabelHeadLine cut as
                    // for HeadLine1.
                    _HeadLine2 = value;
                }
            }
        }

        /// <summary>
        /// Gets/sets the patient name label 
        /// stored in a String variable
        /// </summary>
        public string PatientNameLabel
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                using (PerformanceLogging logger = new PerformanceLogging(MethodBase.GetCurrentMethod()))
                {
                    return _PatientNameLabel;
                }
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                using (PerformanceLogging logger = new PerformanceLogging(MethodBase.GetCurrentMethod()))
                {
                    // Stored as given; TrimCnfData limits it to MaxLabelLength.
                    _PatientNameLabel = value;
                }
            }
        }

        /// <summary>
        /// Gets/sets the patient name label 
        /// stored in a String variable
        /// </summary>
        public string PatientNameLabel2
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                using (PerformanceLogging logger = new PerformanceLogging(MethodBase.GetCurrentMethod()))
                {
                    return _PatientNameLabel2;
                }
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                using (PerformanceLogging logger = new PerformanceLogging(MethodBase.GetCurrentMethod()))
                {
                    // Stored as given; TrimCnfData limits it to MaxLabelLength, like
                    // PatientNameLabel.
                    _PatientNameLabel2 = value;
                }
            }
        }
        public string PatientNameContent
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                using (PerformanceLogging logger = new PerformanceLogging(MethodBase.GetCurrentMethod()))
                {
                    // Read-only alias for PatientNameFormatString, the text of the currently
                    // selected name format.
                    return PatientNameFormatString;
                }
            }
        }

        public string PatientNameContent2
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                using (PerformanceLogging logger = new PerformanceLogging(MethodBase.GetCurrentMethod()))
                {
                    // Read-only alias for PatientNameFormatString2, the second name format's text.
                    return PatientNameFormatString2;
                }
            }
        }
        public PatientMemberText CmdDisplayMember1
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                using (PerformanceLogging logger = new PerformanceLogging(MethodBase.GetCurrentMethod()))
                {
                    // The getter returns the PossibleComboSelections object itself for
                    // _Field1.DisplayMemberName1, so a bound combo box can match it against its
                    // items. It is null when the stored value has no entry in the list.
                    return FindTranslated(_Field1.DisplayMemberName1);
                }
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                using (PerformanceLogging logger = new PerformanceLogging(MethodBase.GetCurrentMethod()))
                {
                    // The new Id is stored before PropertyChanged fires, so a handler reading
                    // CmdDisplayMember1 already sees the new entry. IsDirty is set even when the
                    // same entry is chosen again.
                    _Field1.DisplayMemberName1 = FindID(value);
                    OnPropertyChanged("CmdDisplayMember1");
                    IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Gets or sets the label1.
        /// </summary>
        /// <value>The label1.</value>
        public string Label1
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                using (PerformanceLogging logger = new PerformanceLogging(MethodBase.GetCurrentMethod()))
                {
                    return _Field1.DisplayString1;
                }
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                using (PerformanceLogging logger = new PerformanceLogging(MethodBase.GetCurrentMethod()))
                {
                    // Free text for slot 1. It writes through to _Field1 without raising
                    // PropertyChanged or setting IsDirty, and TrimCnfData is what limits its
                    // length.
                    _Field1.DisplayString1 = value;
                }
            }
        }
        public PatientMemberText CmdDisplayMember2
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                using (PerformanceLogging logger = new PerformanceLogging(MethodBase.GetCurrentMethod()))
                {
                    // Same lookup as slot 1, against DisplayMemberName2. If two slots hold the
                    // same Id, both getters return the same list object.
                    return FindTranslated(_Field1.DisplayMemberName2);
                }
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                using (PerformanceLogging logger = new PerformanceLogging(MethodBase.GetCurrentMethod()))
                {
                    // A value not taken from PossibleComboSelections is still accepted if its
                    // Translated text matches an entry, because FindID compares text, not
                    // identity.
                    _Field1.DisplayMemberName2 = FindID(value);
                    OnPropertyChanged("CmdDisplayMember2");
                    IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Gets or sets the label2.
        /// </summary>
        /// <value>The label2.</value>
        public string Label2
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                using (PerformanceLogging logger = new PerformanceLogging(MethodBase.GetCurrentMethod()))
                {
                    return _Field1.DisplayString2;
                }
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                using (PerformanceLogging logger = new PerformanceLogging(MethodBase.GetCurrentMethod()))
                {
                    // Writes slot 2's text straight into _Field1 with no notification or dirty
                    // marking.
                    _Field1.DisplayString2 = value;
                }
            }
        }

        public PatientMemberText CmdDisplayMember3
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                using (PerformanceLogging logger = new PerformanceLogging(MethodBase.GetCurrentMethod()))
                {
                    // If DisplayMemberName3 holds (PatientMemberName)4, Find returns the fifth
                    // list entry, because the constructor built entry i with Id i.
                    return FindTranslated(_Field1.DisplayMemberName3);
                }
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                using (PerformanceLogging logger = new PerformanceLogging(MethodBase.GetCurrentMethod()))
                {
                    // Passing null stores Selection and still raises PropertyChanged and sets
                    // IsDirty.
                    _Field1.DisplayMemberName3 = FindID(value);
                    OnPropertyChanged("CmdDisplayMember3");
                    IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Gets or sets the label3.
        /// </summary>
        /// <value>The label3.</value>
        public string Label3
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                using (PerformanceLogging logger = new PerformanceLogging(MethodBase.GetCurrentMethod()))
                {
                    return _Field1.DisplayString3;
                }
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                using (PerformanceLogging logger = new PerformanceLogging(MethodBase.GetCurrentMethod()))
                {
                    // Slot 3's free text goes to _Field1.DisplayString3 unchecked.
                    _Field1.DisplayString3 = value;
                }
            }
        }

        public PatientMemberText CmdDisplayMember4
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                using (PerformanceLogging logger = new PerformanceLogging(MethodBase.GetCurrentMethod()))
                {
                    // Slot 4 reads DisplayMemberName4 and returns the matching shared entry, or
                    // null when nothing in the list has that Id.
                    return FindTranslated(_Field1.DisplayMemberName4);
                }
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                using (PerformanceLogging logger = new PerformanceLogging(MethodBase.GetCurrentMethod()))
                {
                    // Conversion from entry to Id, notification, then dirty marking, in the same
                    // order as the other slots.
                    _Field1.DisplayMemberName4 = FindID(value);
                    OnPropertyChanged("CmdDisplayMember4");
                    IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Gets or sets the label4.
        /// </summary>
        /// <value>The label4.</value>
        public string Label4
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                using (PerformanceLogging logger = new PerformanceLogging(MethodBase.GetCurrentMethod()))
                {
                    return _Field1.DisplayString4;
                }
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                using (PerformanceLogging logger = new PerformanceLogging(MethodBase.GetCurrentMethod()))
                {
                    // Slot 4's text is not length-checked or notified here.
                    _Field1.DisplayString4 = value;
                }
            }
        }

        public PatientMemberText CmdDisplayMember5
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                using (PerformanceLogging logger = new PerformanceLogging(MethodBase.GetCurrentMethod()))
                {
                    // Slot 5 follows the same Id-to-entry lookup against DisplayMemberName5.
                    return FindTranslated(_Field1.DisplayMemberName5);
                }
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                using (PerformanceLogging logger = new PerformanceLogging(MethodBase.GetCurrentMethod()))
                {
                    // The stored value is the Id of the first entry whose text equals the chosen
                    // entry's text.
                    _Field1.DisplayMemberName5 = FindID(value);
                    OnPropertyChanged("CmdDisplayMember5");
                    IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Gets or sets the label5.
        /// </summary>
        /// <value>The label5.</value>
        public string Label5
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                using (PerformanceLogging logger = new PerformanceLogging(MethodBase.GetCurrentMethod()))
                {
                    return _Field1.DisplayString5;
                }
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                using (PerformanceLogging logger = new PerformanceLogging(MethodBase.GetCurrentMethod()))
                {
                    // Slot 5's text is written through unchanged.
                    _Field1.DisplayString5 = value;
                }
            }
        }

        public PatientMemberText CmdDisplayMember6
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                using (PerformanceLogging logger = new PerformanceLogging(MethodBase.GetCurrentMethod()))
                {
                    // Slot 6 resolves DisplayMemberName6 to its list entry by Id.
                    return FindTranslated(_Field1.DisplayMemberName6);
                }
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                using (PerformanceLogging logger = new PerformanceLogging(MethodBase.GetCurrentMethod()))
                {
                    // Raises PropertyChanged with the name CmdDisplayMember6, so a renamed
                    // property would need this string changed too.
                    _Field1.DisplayMemberName6 = FindID(value);
                    OnPropertyChanged("CmdDisplayMember6");
                    IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Gets or sets the label6.
        /// </summary>
        /// <value>The label6.</value>
        public string Label6
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                using (PerformanceLogging logger = new PerformanceLogging(MethodBase.GetCurrentMethod()))
                {
                    return _Field1.DisplayString6;
                }
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                using (PerformanceLogging logger = new PerformanceLogging(MethodBase.GetCurrentMethod()))
                {
                    // Slot 6's text is written through unchanged.
                    _Field1.DisplayString6 = value;
                }
            }
        }

        public PatientMemberText CmdDisplayMember7
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                using (PerformanceLogging logger = new PerformanceLogging(MethodBase.GetCurrentMethod()))
                {
                    // Slot 7 resolves DisplayMemberName7 to its list entry by Id.
                    return FindTranslated(_Field1.DisplayMemberName7);
                }
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                using (PerformanceLogging logger = new PerformanceLogging(MethodBase.GetCurrentMethod()))
                {
                    // Stores the text-matched Id, notifies, and marks the configuration dirty.
                    _Field1.DisplayMemberName7 = FindID(value);
                    OnPropertyChanged("CmdDisplayMember7");
                    IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Gets or sets the label7.
        /// </summary>
        /// <value>The label7.</value>
        public string Label7
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                using (PerformanceLogging logger = new PerformanceLogging(MethodBase.GetCurrentMethod()))
                {
                    return _Field1.DisplayString7;
                }
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                using (PerformanceLogging logger = new PerformanceLogging(MethodBase.GetCurrentMethod()))
                {
                    // Slot 7's text is written through unchanged.
                    _Field1.DisplayString7 = value;
                }
            }
        }


        public PatientMemberText CmdDisplayMember8
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                using (PerformanceLogging logger = new PerformanceLogging(MethodBase.GetCurrentMethod()))
                {
                    // Slot 8 resolves DisplayMemberName8 to its list entry by Id.
                    return FindTranslated(_Field1.DisplayMemberName8);
                }
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                using (PerformanceLogging logger = new PerformanceLogging(MethodBase.GetCurrentMethod()))
                {
                    // Stores the text-matched Id, notifies, and marks the configuration dirty.
                    _Field1.DisplayMemberName8 = FindID(value);
                    OnPropertyChanged("CmdDisplayMember8");
                    IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Gets or sets the label8.
        /// </summary>
        /// <value>The label8.</value>
        public string Label8
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                using (PerformanceLogging logger = new PerformanceLogging(MethodBase.GetCurrentMethod()))
                {
                    return _Field1.DisplayString8;
                }
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                using (PerformanceLogging logger = new PerformanceLogging(MethodBase.GetCurrentMethod()))
                {
                    // Slot 8's text is written through unchanged.
                    _Field1.DisplayString8 = value;
                }
            }
        }

        /// <summary>
        /// Each string is cut with Substring(0, Math.Min(length, max)), so shorter strings pass
        /// through unchanged. With MaxLabelLength 10, "Date of birth" becomes "Date of bi" and
        /// "Age" stays "Age". With both maxima at their starting value of 0, every headline and
        /// label becomes empty.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void TrimCnfData()
        {
            using (PerformanceLogging logger = new PerformanceLogging(MethodBase.GetCurrentMethod()))
            {
                // cuts headlines and labels to their maximum lengths
                try
                {
                    // Each assignment goes back through the property setter to the field it was
                    // read from. A null string or a negative maximum throws here, and the empty
                    // catch swallows the exception, so every assignment after the failing one is
                    // skipped and those strings stay uncut.
                    HeadLine1 = HeadLine1.Substring(0, Math.Min(HeadLine1.Length, MaxLabelHeadLine));
                    HeadLine2 = HeadLine2.Substring(0, Math.Min(HeadLine2.Length, MaxLabelHeadLine));
                    PatientNameLabel = PatientNameLabel.Substring(0, Math.Min(PatientNameLabel.Length, MaxLabelLength));
                    PatientNameLabel2 = PatientNameLabel2.Substring(0, Math.Min(PatientNameLabel2.Length, MaxLabelLength));
                    // Replace runs after the cut. The verbatim literal is a space, a backslash and
                    // the letter t, and each occurrence becomes four spaces, adding one character.
                    // So a label cut to 10 that contains the sequence once ends up 11 long.
                    Label1 = Label1.Substring(0, Math.Min(Label1.Length, MaxLabelLength)).Replace(@" \t", "    ");
                    Label2 = Label2.Substring(0, Math.Min(Label2.Length, MaxLabelLength)).Replace(@" \t", "    ");
                    Label3 = Label3.Substring(0, Math.Min(Label3.Length, MaxLabelLength)).Replace(@" \t", "    ");
                    Label4 = Label4.Substring(0, Math.Min(Label4.Length, MaxLabelLength)).Replace(@" \t", "    ");
                    Label5 = Label5.Substring(0, Math.Min(Label5.Length, MaxLabelLength)).Replace(@" \t", "    ");
                    Label6 = Label6.Substring(0, Math.Min(Label6.Length, MaxLabelLength)).Replace(@" \t", "    ");
                    Label7 = Label7.Substring(0, Math.Min(Label7.Length, MaxLabelLength)).Replace(@" \t", "    ");
                    Label8 = Label8.Substring(0, Math.Min(Label8.Length, MaxLabelLength)).Replace(@" \t", "    ");
                    Label9 = Label9.Substring(0, Math.Min(Label9.Length, MaxLabelLength)).Replace(@" \t", "    ");

                }
                catch
                {
                }
            }
        }
        public PatientMemberText CmdDisplayMember9
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                using (PerformanceLogging logger = new PerformanceLogging(MethodBase.GetCurrentMethod()))
                {
                    // Slot 9 resolves DisplayMemberName9 to its list entry by Id, like the other
                    // eight slots.
                    return FindTranslated(_Field1.DisplayMemberName9);
                }
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                using (PerformanceLogging logger = new PerformanceLogging(MethodBase.GetCurrentMethod()))
                {
                    // Null stores Selection; any other entry stores the Id found by text. Either
                    // way PropertyChanged fires and IsDirty is set.
                    _Field1.DisplayMemberName9 = FindID(value);
                    OnPropertyChanged("CmdDisplayMember9");
                    IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Gets or sets the label9.
        /// </summary>
        /// <value>The label9.</value>
        public string Label9
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                using (PerformanceLogging logger = new PerformanceLogging(MethodBase.GetCurrentMethod()))
                {
                    return _Field1.DisplayString9;
                }
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                using (PerformanceLogging logger = new PerformanceLogging(MethodBase.GetCurrentMethod()))
                {
                    // Slot 9's text is written through unchanged; TrimCnfData cuts it last of all
                    // the labels.
                    _Field1.DisplayString9 = value;
                }
            }
        }

        /// <summary>
        /// Gets the PossibleComboSelections.
        /// </summary>
        /// <value>The PossibleComboSelections.</value>
        public List<PatientMemberText> PossibleComboSelections
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                using (PerformanceLogging logger = new PerformanceLogging(MethodBase.GetCurrentMethod()))
                {
                    // Returns the list itself, so entries added or removed through it change what
                    // FindTranslated and FindID can match.
                    return _possibleComboSelections;
                }
            }
        }

        /// <summary>
        /// Gets the PossiblePatientNameFormatStrings.
        /// </summary>
        /// <value>The PossiblePatientNameFormatStrings.</value>
        public string[] PossiblePatientNameFormatStrings
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                using (PerformanceLogging logger = new PerformanceLogging(MethodBase.GetCurrentMethod()))
                {
                    // Returns the array captured in the constructor; element changes made through
                    // it affect the format string setters' search.
                    return _possiblePatientNameFormatStrings;
                }
            }
        }

        public PatientNameFormat PatientNameFormat
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                using (PerformanceLogging logger = new PerformanceLogging(MethodBase.GetCurrentMethod()))
                {
                    // Read-only here; the PatientNameFormatString setter changes it through
                    // UpdatePatientNameFormat.
                    return _PatientNameFormat;
                }
            }
        }

        /// <summary>
        /// Gets or sets the PatientNameFormatString.
        /// </summary>
        /// <value>The PatientNameFormatString.</value>
        public string PatientNameFormatString
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                using (PerformanceLogging logger = new PerformanceLogging(MethodBase.GetCurrentMethod()))
                {
                    // The enum's integer is the index into the format strings, so format n shows
                    // the nth string. A value outside the array throws IndexOutOfRangeException.
                    return _PossiblePatientNameFormatStrings[(int)_PatientNameFormat];
                }
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                using (PerformanceLogging logger = new PerformanceLogging(MethodBase.GetCurrentMethod()))
                {
                    // Reverse lookup from text to position: this takes the first index whose
                    // string equals value, or 0 from FirstOrDefault when none matches. With
                    // strings A, B, C, setting B gives 1, and setting an unknown string or null
                    // gives 0, the first format.
                    var index = PossiblePatientNameFormatStrings
                        .Select((val, idx) => new { Value = val, Index = idx })
                        .Where(x => x.Value == value)
                        .Select(x => x.Index)
                        .FirstOrDefault();
                    // Applies the change through UpdatePatientNameFormat rather than assigning
                    // _PatientNameFormat directly.
                    UpdatePatientNameFormat((PatientNameFormat)index);
                }
            }
        }

        public PatientNameFormat PatientNameFormat2
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                using (PerformanceLogging logger = new PerformanceLogging(MethodBase.GetCurrentMethod()))
                {
                    // Read-only here; the PatientNameFormatString2 setter changes it through
                    // UpdatePatientNameFormat2.
                    return _PatientNameFormat2;
                }
            }
        }

        /// <summary>
        /// Gets or sets the PatientNameFormatString.
        /// </summary>
        /// <value>The PatientNameFormatString.</value>
        public string PatientNameFormatString2
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                using (PerformanceLogging logger = new PerformanceLogging(MethodBase.GetCurrentMethod()))
                {
                    // Indexes the same format strings as the first format, with
                    // _PatientNameFormat2's integer.
                    return _PossiblePatientNameFormatStrings[(int)_PatientNameFormat2];
                }
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                using (PerformanceLogging logger = new PerformanceLogging(MethodBase.GetCurrentMethod()))
                {
                    // The same first-match lookup as PatientNameFormatString: a string that is not
                    // in the list selects index 0.
                    var index = PossiblePatientNameFormatStrings
                                .Select((val, idx) => new { Value = val, Index = idx })
                                .Where(x => x.Value == value)
                                .Select(x => x.Index)
                                .FirstOrDefault();
                    // The second format has its own update method, so this leaves
                    // PatientNameFormat unchanged.
                    UpdatePatientNameFormat2((PatientNameFormat)index);
                }
            }
        }
        #endregion
        #region get/set method

        /// <summary>
        /// Gets or sets IncludeFooterOnAdditionalPages
        /// </summary>
        public bool IncludeFooterOnAdditionalPages
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                using (PerformanceLogging logger = new PerformanceLogging(MethodBase.GetCurrentMethod()))
                {
                    return _IncludeFooterOnAdditionalPages;
                }
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                using (PerformanceLogging logger = new PerformanceLogging(MethodBase.GetCurrentMethod()))
                {
                    // Plain write of _IncludeFooterOnAdditionalPages; unlike the CmdDisplayMember
                    // setters, it neither notifies nor sets IsDirty.
                    _IncludeFooterOnAdditionalPages = value;
                }
            }
        }

        #endregion

        #endregion Public Members
    }
}
