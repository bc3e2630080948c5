
namespace NoahDataObjects
{
    /*CREATE TABLE Category(
        id              INT                NOT NULL,
        Name            NVARCHAR(100)     NOT NULL,
        Color           NVARCHAR(20)          NOT NULL,
        [Order]           INT                NOT NULL
      )*/
    public class Category
    {
        /// <summary>
        /// Property named id in lower case to match the column name in the schema above.
        /// </summary>
        int _id;
        public int id
        {
            get { return _id; }
            set { _id = value; }
        }

        string _name;
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        /// <summary>
        /// Color is kept as text, up to 20 characters in the schema, and is not parsed here.
        /// </summary>
        string _color;
        public string Color
        {
            get { return _color; }
            set { _color = value; }
        }

        /// <summary>
        /// Order is a reserved word in SQL, hence the bracketed column name; the property itself
        /// needs no escaping.
        /// </summary>
        int _order;
        public int Order
        {
            get { return _order; }
            set { _order = value; }
        }
    }
}
