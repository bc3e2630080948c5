/*
 * Checks PrintConfig's patient field pickers, its name format choice, its dirty flag, and how
 * PatientMemberText resolves a stored selection. The pickers hold entries of
 * PossibleComboSelections, one per PossiblePatientNames item, and each test starts from a new
 * config.
 */
using System;
using System.Collections.Generic;
using Privevex.Noah.ExternalComponents;
using Privevex.Noah.InternalComponents;
using Xunit;

namespace Privevex.Noah.InternalComponents.Tests
{
    public class PrintConfigTests
    {
        [Fact]
        public void FieldPicker_StoresTheMemberChosenByItsTextAndMarksTheConfigDirty()
        {
            var config = new PrintConfig();
            var changed = new List<string>();
            // Collects the names of raised PropertyChanged events; the later assert expects one
            // from the picker and none from the label.
            config.PropertyChanged += (s, e) => changed.Add(e.PropertyName);

            Assert.Equal(PrintConfig.PossiblePatientNames.Length, config.PossibleComboSelections.Count);
            Assert.Equal(PatientMemberName.Selection, config.CmdDisplayMember3.Id);
            Assert.False(config.IsDirty);

            // A new PatientMemberText is passed in, but the config is expected to keep the list's
            // own entry, found by its text and indexed by the enum value.
            config.CmdDisplayMember3 = new PatientMemberText(PatientMemberName.LastName);
            config.Label3 = "Name";

            Assert.Same(config.PossibleComboSelections[(int)PatientMemberName.LastName], config.CmdDisplayMember3);
            Assert.Equal("Last name", config.CmdDisplayMember3.Translated);
            Assert.Equal("Name", config.Label3);
            Assert.Equal(new[] { "CmdDisplayMember3" }, changed);
            Assert.True(config.IsDirty);

            // Null resets the picker to the Selection entry.
            config.CmdDisplayMember3 = null;
            Assert.Equal(PatientMemberName.Selection, config.CmdDisplayMember3.Id);
        }

        [Fact]
        public void FieldPicker_TextThatNoEntryHasThrows()
        {
            var config = new PrintConfig();
            // Changing Translated leaves an entry whose text no list entry has, so the setter's
            // lookup finds nothing and throws NullReferenceException.
            var unknown = new PatientMemberText(PatientMemberName.City) { Translated = "Town" };

            Assert.Throws<NullReferenceException>(() => config.CmdDisplayMember1 = unknown);
        }

        [Fact]
        public void NameFormats_FollowTheChosenStringAndFallBackToTheFirst()
        {
            var config = new PrintConfig();

            // Indexes 2 and 3 map to LastNameCommaFirstName and FirstNameMiddleNameLastName. A
            // string not in the list falls back to FirstNameLastName.
            config.PatientNameFormatString = config.PossiblePatientNameFormatStrings[2];
            config.PatientNameFormatString2 = config.PossiblePatientNameFormatStrings[3];

            Assert.Equal(PatientNameFormat.LastNameCommaFirstName, config.PatientNameFormat);
            Assert.Equal("Last name, First name", config.PatientNameContent);
            Assert.Equal(PatientNameFormat.FirstNameMiddleNameLastName, config.PatientNameFormat2);
            Assert.Equal("First name Middle name Last name", config.PatientNameContent2);

            config.PatientNameFormatString = "no such format";
            Assert.Equal(PatientNameFormat.FirstNameLastName, config.PatientNameFormat);
        }

        [Fact]
        public void DirtyFlag_SetByChangedLimitsOnlyUntilClearedByTheCaller()
        {
            var config = new PrintConfig();

            // Neither the headline text nor a zero MaxLabelLength marks the config dirty.
            // MaxLabelHeadLine does, but setting it again to the same 40 does not.
            config.HeadLine1 = "Clinic";
            config.MaxLabelLength = 0;
            Assert.False(config.IsDirty);

            config.MaxLabelHeadLine = 40;
            Assert.True(config.IsDirty);

            config.IsDirty = false;
            config.MaxLabelHeadLine = 40;
            Assert.False(config.IsDirty);
        }

        [Fact]
        public void MemberText_FromAStoredSelectionFindsItsMemberOrFallsBackToSelection()
        {
            // A stored selection is resolved by the member name in ID1; a name with no matching
            // member gives Selection.
            var known = new PatientMemberText(new PrintConfigurationComboBoxSelection { ID1 = "BirthDate" });
            var unknown = new PatientMemberText(new PrintConfigurationComboBoxSelection { ID1 = "ShoeSize" });

            Assert.Equal(PatientMemberName.BirthDate, known.Id);
            Assert.Equal("Birth date", known.Translated);
            Assert.Equal(PatientMemberName.Selection, unknown.Id);
        }
    }
}
