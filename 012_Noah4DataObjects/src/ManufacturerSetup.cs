

/*
 * Holds one manufacturer setup entry: a manufacturer id, a string key and an opaque byte blob. All
 * three are stored and returned as-is, with no parsing or checks.
 */
namespace NoahDataObjects
{
    public class ManufacturerSetup
    {
        int _manufacturerID;
        public int ManufacturerID
        {
            get { return _manufacturerID; }
            set { _manufacturerID = value; }
        }

        string _key;
        public string Key
        {
            get { return _key; }
            set { _key = value; }
        }

        byte[] _setupData;
        public byte[] SetupData
        {
            get { return _setupData; }
            set { _setupData = value; }
        }
    }
}
