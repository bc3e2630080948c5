/*
 * Backs a multi-select patient-group picker with the same flow as the category picker. Setting
 * Group to a picked item calls UpdateGroups, which toggles that item's IsSelected in GroupsTot,
 * copies GroupsTot into Groups and replaces GroupsSelected with the selected items sorted by
 * Order. It then resets Group to null. Unlike the category picker, no picked name leads to the
 * management callback; OpenGroupDialog holds that callback path. AreGroupsVisible and
 * IsComboboxEnabled are recomputed on each read from the server type and from Groups.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using log4net;
using CommonControlsLibrary.Implementation;
using CommonControlsLibrary.ViewModel;
using CommonUtil;
using Privevex.Noah.BusinessAPI;
using BusinessSystemExternalControlsLibrary;
using NoahDataInterfaces;
using BusinessSystemExternalControlsLibrary.Implementation;

namespace CommonControlsLibrary.ViewModel
{
  public class PatientGroupControlModelView : ViewModelBase
  {
    #region Variables

    private static readonly ILog log = LogManager.GetLogger(typeof(PatientGroupControlModelView));

    private List<PatientGroup> _Groups;
    private List<PatientGroup> _GroupsSelected;

    /// <summary>
    /// Full group set scanned by UpdateGroups; it and GroupsSelected must be non-null before a
    /// non-null Group with a new name is set.
    /// </summary>
    private List<PatientGroup> _GroupsTot;

    private Privevex.Noah.BusinessAPI.BusinessAPI _businessApi;

    private Nullable<int> _PatientId;
    private PatientGroup _Group = new PatientGroup { Name = string.Empty };
    /// <summary>
    /// Invoked by OpenGroupDialog; may be null, in which case only the edit flags change.
    /// </summary>
    private PatientFieldsSetupConfiguration.GroupFieldsChanged GroupFieldsChangedEvent = null;

    private bool _allowGroupManagement;
    private bool _isRead = true;
    private bool _isEdit = true;
    private bool _isRequired = false;
    private bool _showRequiredBorder;
    private System.Windows.Visibility _isRequiredAndNoOneSelected;

    #endregion

    #region Constructor

    public PatientGroupControlModelView()
    {

    }

    /// <summary>
    /// Leaves all group lists null; they must be assigned through the properties.
    /// </summary>
    public PatientGroupControlModelView(Privevex.Noah.BusinessAPI.BusinessAPI businessApi,
                                            Nullable<int> patientId,
                                            bool isEdit,
                                            bool allowGroupManagement,
                                            PatientFieldsSetupConfiguration.GroupFieldsChanged onGroupFieldsChangedEvent)
    {
      _allowGroupManagement = allowGroupManagement;
      _businessApi = businessApi;
      _PatientId = patientId;
      _isEdit = isEdit;
      GroupFieldsChangedEvent = onGroupFieldsChangedEvent;
    }


    #endregion

      #region Public Properties

    public System.Windows.Visibility AreGroupsVisible
    {
        get
        {
            // Read fresh on every access: Visible only when the server type is NoahES, Hidden for
            // any other type.
            if (BusinessAPI.GetNoahProperties().ServerType != NoahServerType.NoahES) return Visibility.Hidden;
            return Visibility.Visible;
        }
    }

    public List<PatientGroup> GroupsSelected
    {
      get { return _GroupsSelected; }

      set
      {
        _GroupsSelected = value;
        // The value must not be null, since Count is read. The required-border state is recomputed
        // only here, not when IsRequired changes.
        ShowRequiredBorder = value.Count == 0 && IsRequired;
        OnPropertyChanged("GroupsSelected");
      }

    }

    public List<PatientGroup> Groups
    {
      get { return _Groups; }
      set
      {

        _Groups = value;
        OnPropertyChanged("Groups");

      }

    }

    public bool IsComboboxEnabled
    {
      get
      {
        // True only when at least two groups are selectable and not editors. For example, three
        // selectable groups, one of them an editor, give a count of 2 and enable the combo box.
        // Reads _Groups directly, so Groups must be assigned first.
        return _Groups.Where(g => g.IsSelectable && !g.IsEditor).Count() > 1;
      }
    }

    public PatientGroup Group
    {
      get { return _Group; }

      set
      {
        if (value != null)
        {
          // A same-name pick only raises the change notice. Since UpdateGroups ends by setting
          // Group to null, _Group is usually null here and each pick toggles.
          if (_Group == null || (value.Name != _Group.Name))
          {

            _Group = value;
            UpdateGroups(value);
          }
        }
        else //workaround for reset
        {
          _Group = value;
        }

        OnPropertyChanged("Group");

      }
    }

    public bool AllowGroupManagement
    {
      get { return _allowGroupManagement; }
      set
      {
        if (value == _allowGroupManagement) return;
        _allowGroupManagement = value;
        OnPropertyChanged("AllowGroupManagement");
      }
    }

    public bool IsEdit
    {
      get { return _isEdit; }
      set
      {
        _isEdit = value;
        OnPropertyChanged("IsEdit");
      }
    }

    public bool IsReadOnly
    {
      get { return _isRead; }
      set
      {
        _isRead = value;
        OnPropertyChanged("IsReadOnly");
      }
    }

    public bool IsRequired
    {
      get { return _isRequired; }
      set
      {
        _isRequired = value;
        OnPropertyChanged("IsRequired");
      }
    }

    public bool ShowRequiredBorder
    {
      get { return _showRequiredBorder; }
      set
      {
        _showRequiredBorder = value;
        // Visible while the border shows, otherwise Hidden.
        IsRequiredAndNoOneSelected = _showRequiredBorder ? Visibility.Visible : Visibility.Hidden;
        OnPropertyChanged("ShowRequiredBorder");
      }
    }

    public Visibility IsRequiredAndNoOneSelected
    {
      get { return _isRequiredAndNoOneSelected; }
      set
      {
        _isRequiredAndNoOneSelected = value;
        OnPropertyChanged("IsRequiredAndNoOneSelected");
      }
    }

    public List<PatientGroup> GroupsTot
    {
     
        // No change notice is raised when this list is replaced.
        get { return _GroupsTot; }
        set { _GroupsTot = value; }
    }

    #endregion

    #region private Methodsss
    private void UpdateGroups(PatientGroup value)
    {
      if (value == null) return;

      List<PatientGroup> selGroups = new List<PatientGroup>();
      List<PatientGroup> defGroups = new List<PatientGroup>();
      PatientGroup pcRemove = null;
      // Toggle pass. The group matching by name flips IsSelected and is either added to
      // GroupsSelected or found there by name for removal. All groups go into defGroups in
      // GroupsTot order. Example: with A selected, picking A clears it and picking B adds B.
      foreach (PatientGroup cg in GroupsTot)
      {
        if (value.Name == cg.Name)
        {
          if (!cg.IsSelected)
          {
            cg.IsSelected = true;
            GroupsSelected.Add(cg);
          }
          else
          {
            cg.IsSelected = false;

            pcRemove = GroupsSelected.Find(delegate(PatientGroup item) { return item.Name == value.Name; });

          }
        }

        defGroups.Add(cg);
      }

      if (pcRemove != null)
      {
        GroupsSelected.Remove(pcRemove);
        int index = defGroups.FindIndex(delegate(PatientGroup item) { return item.Name == pcRemove.Name; });
        defGroups[index].IsSelected = false;
      }

      // Built over the current GroupsSelected list before it is replaced below, so the sort still
      // sees every selected group.
      var sortedList = from element in GroupsSelected
                       orderby element.Order ascending
                       select element;

      // Raises a notice with an empty list and, if IsRequired, briefly shows the border before the
      // sorted list arrives.
      GroupsSelected = new List<PatientGroup>();

      foreach (PatientGroup cgTP in sortedList)       
      {
        selGroups.Add(cgTP);
      }

      GroupsSelected = selGroups;
      Groups = defGroups;
      // Null branch of the setter, so a later pick of the same group toggles it back.
      Group = null;
    }
    /// <summary>
    /// Clears the edit and read-only flags, then calls the callback with this view model;
    /// exceptions are logged and rethrown.
    /// </summary>
    private void OpenGroupDialog()
    {

      try
      {
        IsEdit = false;
        IsReadOnly = false;

        if (GroupFieldsChangedEvent != null)
        {
          GroupFieldsChangedEvent(this);
        }
      }
      catch (Exception ex)
      {
        log.ErrorFormat("PatientGroupControlModelView.OpenGroupDialog: {0}", ex);
        throw;
      }
    }

    /// <summary>
    /// Hands cmd to the business API by reference and returns the object left in it, or null when
    /// no API was given.
    /// </summary>
    private object DatabaseCommandHandler(object cmd)
    {
      if (_businessApi != null)
      {
        object o = cmd;
        _businessApi.HandleNoahDataWrapper(ref o);
        return o;
      }
      return null;
    }

    #endregion

  }
}
