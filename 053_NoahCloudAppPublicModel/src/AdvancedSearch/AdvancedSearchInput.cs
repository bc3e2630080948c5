namespace Noah.Cloud.App.Public.Model.AdvancedSearch
{
    /// <summary>
    /// Patient search by field values; a field left null is not searched.
    /// </summary>
    public class AdvancedSearchInput
    {
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string PatientNo { get; set; }
    }
}
