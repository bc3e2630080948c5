/*
 * Checks the category and patient group pickers, which take a pick as an assignment to Category or
 * Group. The assigned object carries only a name: the model finds the entry of that name in its
 * full list, adds it to the selected list or removes it if it is already there, keeps the selected
 * list in Order, flags the entry with IsSelected, and sets the property back to null. A name equal
 * to the manage-categories resource text calls the callback instead of picking.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using CommonControlsLibrary.Implementation;
using CommonControlsLibrary.ViewModel;
using Privevex.Noah.BusinessAPI;
using Xunit;

namespace CommonControlsLibrary.ViewModel.Tests
{
    public class PickerTests
    {
        private static List<PatientCategory> Categories()
        {
            // Listed out of order, so the sorted result shows that the model sorts by Order: Child
            // 1, Private 2, Tinnitus 3.
            return new List<PatientCategory>
            {
                new PatientCategory { Name = "Tinnitus", Order = 3 },
                new PatientCategory { Name = "Child", Order = 1 },
                new PatientCategory { Name = "Private", Order = 2 }
            };
        }

        [Fact]
        public void CategoryPicker_PicksAndUnpicksByNameKeepingTheOrder()
        {
            var all = Categories();
            var vm = new CategoryControlModelView(null, 7, true, true, null)
            {
                IsRequired = true,
                CategoriesTot = all,
                CategoriesSelected = new List<PatientCategory>()
            };
            // Required with nothing picked yet, so the border shows.
            Assert.True(vm.ShowRequiredBorder);

            vm.Category = new PatientCategory { Name = "Tinnitus" };
            vm.Category = new PatientCategory { Name = "Child" };
            vm.Category = new PatientCategory { Name = "Private" };

            Assert.Equal(new[] { "Child", "Private", "Tinnitus" }, vm.CategoriesSelected.Select(c => c.Name));
            Assert.True(all.All(c => c.IsSelected));
            Assert.Equal(all, vm.Categories);
            Assert.Null(vm.Category);
            Assert.Equal(Visibility.Hidden, vm.IsRequiredAndNoOneSelected);

            // Picking a selected name again unpicks it, and the entry in the full list loses
            // IsSelected; all[2] is Private.
            vm.Category = new PatientCategory { Name = "Private" };
            Assert.Equal(new[] { "Child", "Tinnitus" }, vm.CategoriesSelected.Select(c => c.Name));
            Assert.False(all[2].IsSelected);

            vm.Category = new PatientCategory { Name = "Child" };
            vm.Category = new PatientCategory { Name = "Tinnitus" };
            Assert.Empty(vm.CategoriesSelected);
            // Required with nothing left picked, so the warning is Visible again.
            Assert.Equal(Visibility.Visible, vm.IsRequiredAndNoOneSelected);
        }

        [Fact]
        public void CategoryPicker_ManageEntryFiresTheCallbackInsteadOfPicking()
        {
            object sender = null;
            var vm = new CategoryControlModelView(null, 7, true, true, s => sender = s)
            {
                CategoriesTot = Categories(),
                CategoriesSelected = new List<PatientCategory>()
            };

            // This name is the resource text of the manage entry, so it reaches the callback with
            // the model as sender and picks nothing; afterwards IsEdit and IsReadOnly read false.
            vm.Category = new PatientCategory { Name = DefaultConfigurationData.GetResourceByName("MiscRes:txtManageCategories") };

            Assert.Same(vm, sender);
            Assert.False(vm.IsEdit);
            Assert.False(vm.IsReadOnly);
            Assert.Empty(vm.CategoriesSelected);
            Assert.Null(vm.Category);
        }

        [Fact]
        public void GroupPicker_PicksByNameInOrderAndEnablesTheBoxForTwoSelectableGroups()
        {
            var all = new List<PatientGroup>
            {
                new PatientGroup { Name = "Clinic B", Order = 2, IsSelectable = true },
                new PatientGroup { Name = "Clinic A", Order = 1, IsSelectable = true },
                new PatientGroup { Name = "Manage", Order = 9, IsSelectable = true, IsEditor = true }
            };
            var vm = new PatientGroupControlModelView(null, 7, true, true, null)
            {
                IsRequired = true,
                GroupsTot = all,
                GroupsSelected = new List<PatientGroup>()
            };

            vm.Group = new PatientGroup { Name = "Clinic B" };
            vm.Group = new PatientGroup { Name = "Clinic A" };

            Assert.Equal(new[] { "Clinic A", "Clinic B" }, vm.GroupsSelected.Select(g => g.Name));
            Assert.False(vm.ShowRequiredBorder);
            Assert.True(vm.IsComboboxEnabled);

            all[1].IsSelectable = false;
            // With Clinic A unselectable, only Clinic B and the editor entry Manage remain
            // selectable, and the box turns off, so Manage does not count toward the two.
            Assert.False(vm.IsComboboxEnabled);

            vm.Group = new PatientGroup { Name = "Clinic B" };
            vm.Group = new PatientGroup { Name = "Clinic A" };
            Assert.Empty(vm.GroupsSelected);
            Assert.True(vm.ShowRequiredBorder);
        }

        [Fact]
        public void GroupPicker_IsVisibleOnlyOnNoahES()
        {
            var vm = new PatientGroupControlModelView();
            NoahProperties properties = BusinessAPI.GetNoahProperties();
            try
            {
                properties.ServerType = NoahServerType.NoahES;
                Assert.Equal(Visibility.Visible, vm.AreGroupsVisible);
                properties.ServerType = NoahServerType.Noah;
                Assert.Equal(Visibility.Hidden, vm.AreGroupsVisible);
            }
            finally
            {
                // The model reads these properties, so the server type is set back to Noah even
                // when an assertion fails.
                properties.ServerType = NoahServerType.Noah;
            }
        }
    }
}
