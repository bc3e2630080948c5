/*
 * Backs a multi-select category picker. The view sets Category to the item the user picked, and
 * the setter passes it to UpdateCategories. That method toggles the item's IsSelected in
 * CategoriesTot, rebuilds Categories from CategoriesTot and replaces CategoriesSelected with the
 * selected items sorted by Order. It then resets Category to null, so the next pick, even of the
 * same item, runs the toggle again. Picking the entry whose name equals the manage-categories
 * resource text instead hands this view model to the callback given to the constructor, and
 * assigning CategoriesSelected recomputes the required-border state.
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
using System.ComponentModel;
using BusinessSystemExternalControlsLibrary.Implementation;


namespace CommonControlsLibrary.ViewModel
{
  public class CategoryControlModelView : ViewModelBase
  {
    #region Variables

    private static readonly ILog log = LogManager.GetLogger(typeof(CategoryControlModelView));

    /// <summary>
    /// Items offered in the list; rebuilt on every toggle from CategoriesTot and holding the same
    /// objects.
    /// </summary>
    private List<PatientCategory> _Categories;
    private List<PatientCategory> _CategoriesSelected;

    /// <summary>
    /// Full set scanned by UpdateCategories; it and CategoriesSelected must be non-null before a
    /// non-null Category with a new name is set, or the toggle throws.
    /// </summary>
    private List<PatientCategory> _CategoriesTot;

    private Privevex.Noah.BusinessAPI.BusinessAPI _businessApi;

    private Nullable<int> _PatientId;
    private PatientCategory _Category = new PatientCategory { Name = string.Empty };
    /// <summary>
    /// Name of the manage-categories entry; assigned only by the parameterized constructor, so with
    /// the parameterless one it stays null.
    /// </summary>
    private string _CatagoryManagertxt;
    private string _defaultText = DefaultConfigurationData.GetResourceByName("MiscRes:txtManageCategories");
    /// <summary>
    /// Run when the manage entry is picked; may be null, in which case only the edit flags change.
    /// </summary>
    private PatientFieldsSetupConfiguration.CategoryFieldsChanged CategoryFieldsChangedEvent = null;

    private bool _allowCategoryManagement;
    private bool _isRead = true;
    private bool _isEdit = true;
    private bool _isRequired = false;
    private bool _showRequiredBorder;
    private System.Windows.Visibility _isRequiredAndNoOneSelected;

    #endregion

    #region Constructor

    public CategoryControlModelView()
    {

    }

    /// <summary>
    /// Leaves all three category lists null; they must be assigned through the properties before
    /// any pick is handled.
    /// </summary>
    public CategoryControlModelView(Privevex.Noah.BusinessAPI.BusinessAPI businessApi,
                                            Nullable<int> patientId,
                                            bool isEdit,
                                            bool allowCategoryManagement,
                                            PatientFieldsSetupConfiguration.CategoryFieldsChanged onCategoryFieldsChangedEvent)
    {
      _allowCategoryManagement = allowCategoryManagement;
      _businessApi = businessApi;
      _PatientId = patientId;

      _isEdit = isEdit;
      _CatagoryManagertxt = DefaultConfigurationData.GetResourceByName("MiscRes:txtManageCategories");
      CategoryFieldsChangedEvent = onCategoryFieldsChangedEvent;

    }


    #endregion

    #region Public Properties

    public List<PatientCategory> CategoriesSelected
    {
      get { return _CategoriesSelected; }

      set
      {
        _CategoriesSelected = value;
        // The value must not be null, since Count is read. Example: IsRequired true and an empty
        // list gives ShowRequiredBorder true and IsRequiredAndNoOneSelected Visible. IsRequired's
        // own setter does not recompute this.
        ShowRequiredBorder = value.Count == 0 && IsRequired;
        OnPropertyChanged("CategoriesSelected");
      }

    }
    

    public List<PatientCategory> Categories
    {
      get { return _Categories; }
      set
      {

        _Categories = value;
        OnPropertyChanged("Categories");

      }

    }
    

    public PatientCategory Category
    {
      get { return _Category; }

      set
      {
        // A pick equal by name to the current Category only raises the change notice. Because
        // UpdateCategories ends by resetting Category to null, _Category is normally null here and
        // each pick is handled.
        if (value != null)
        {
          if (_Category == null || (value.Name != _Category.Name))
          {

            _Category = value;
            UpdateCategories(value);
          }
        }
        else //workaround for reset
        {
          // Null only clears the stored item; no toggle happens and the lists are untouched.
          _Category = value;
        }

        OnPropertyChanged("Category");

      }
    }

    public string DefaultText
    {
      get { return _defaultText; }
      set { _defaultText = value; OnPropertyChanged("DefaultText"); }
    }

    public bool AllowCategoryManagement
    {
      get { return _allowCategoryManagement; }
      set
      {
        if (value == _allowCategoryManagement) return;
        _allowCategoryManagement = value;
        OnPropertyChanged("AllowCategoryManagement");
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
        // Visible while the border is shown, otherwise Hidden, which in WPF still keeps the
        // element's layout space.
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

    public List<PatientCategory> CategoriesTot
    {

      // No change notice is raised, so replacing this list does not update bindings.
      get { return _CategoriesTot; }
      set { _CategoriesTot = value; }
    }

    #endregion

    #region private Methodsss
    private void UpdateCategories(PatientCategory value)
    {
        if (value == null) return;
        
        // The manage entry is not a category: it goes to the callback and the pick is cleared
        // without touching any list.
        if ((value.Name == _CatagoryManagertxt))
        {
          OpenCategoryDialog();
          Category = null;
          return;

        }

        List<PatientCategory> selCategories = new List<PatientCategory>();
        List<PatientCategory> defCategories = new List<PatientCategory>();
        PatientCategory pcRemove = null;
        // Toggle pass. The item matching by name flips IsSelected and is either added to
        // CategoriesSelected or looked up there for removal. Every item, matched or not, is copied
        // into defCategories in CategoriesTot order. Example: with A selected, picking B adds B,
        // while picking A marks A for removal.
        foreach (PatientCategory cp in CategoriesTot)
        {
          if (value.Name == cp.Name)
          {
            if (!cp.IsSelected)
            {
              cp.IsSelected = true;
              CategoriesSelected.Add(cp);
            }
            else
            {
              cp.IsSelected = false;

              // Matched by name, so the object removed is the one held in CategoriesSelected.
              pcRemove = CategoriesSelected.Find(delegate(PatientCategory item) { return item.Name == value.Name; });

            }
          }

          defCategories.Add(cp);
        }

        if (pcRemove != null)
        {
          CategoriesSelected.Remove(pcRemove);
          int index = defCategories.FindIndex(delegate(PatientCategory item) { return item.Name == pcRemove.Name; });
          defCategories[index].IsSelected = false;
        }

        // The query captures the current CategoriesSelected list when built, so assigning a new
        // empty list below does not empty what is sorted.
        var sortedList = from element in CategoriesSelected
                         orderby element.Order ascending
                         select element;

        // Raises a change notice with an empty list and, if IsRequired, briefly shows the border
        // before the sorted list is assigned.
        CategoriesSelected = new List<PatientCategory>();

        foreach (PatientCategory cpTP in sortedList)
        {
          selCategories.Add(cpTP);
        }

        CategoriesSelected = selCategories;
        Categories = defCategories;
        // Goes through the setter's null branch, so the next pick of any item, this one included,
        // toggles again.
        Category = null;
      
    }
    /// <summary>
    /// Takes the control out of edit and read-only mode, then calls the callback with this view
    /// model. An exception is logged and rethrown to whoever set Category.
    /// </summary>
    private void OpenCategoryDialog()
    {

      try
      {
        IsEdit = false;
        IsReadOnly = false; 

        if (CategoryFieldsChangedEvent != null)
        {
          CategoryFieldsChangedEvent(this);

        }

      }
      catch (Exception ex)
      {
          log.ErrorFormat("CategoryControlModelView.OpenCategoryDialog: {0}", ex);
          throw;
      }
    }

    /// <summary>
    /// Passes cmd to the business API by reference and returns whatever object the API leaves in
    /// it; returns null when no API was given.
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
