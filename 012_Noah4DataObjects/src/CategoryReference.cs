
namespace NoahDataObjects
{
    /*CREATE TABLE CategoryReference(
        PatientId       INT                NOT NULL,
        CategoryId      INT                NOT NULL,
        Category        NVARCHAR(100)     NOT NULL
      )*/
    public class CategoryReference
    {
        /// <summary>
        /// Each row links one patient to one category; duplicate pairs are not prevented by this
        /// class.
        /// </summary>
        int _patientID;
        public int PatientId
        {
            get { return _patientID; }
            set { _patientID = value; }
        }

        int _categoryID;
        public int CategoryId
        {
            get { return _categoryID; }
            set { _categoryID = value; }
        }

        /// <summary>
        /// Category repeats the category name next to CategoryId, so the two can disagree; nothing
        /// here ties them together.
        /// </summary>
        string _category;
        public string Category
        {
            get { return _category; }
            set { _category = value; }
        }
    }
}
