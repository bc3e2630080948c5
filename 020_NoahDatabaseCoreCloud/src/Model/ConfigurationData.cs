/*
 * Plain mutable holder for one configuration record: a data type name, two integer keys and a byte
 * payload.
 */
using System;

namespace NoahDatabaseCoreCloud.Model
{
    /// <summary>
    /// Platform independent model representation of configuration data
    /// </summary>
    class ConfigurationData
    {
        private string _dataType;
        /// <summary>
        /// Key1 and Key2 default to 0 until set.
        /// </summary>
        private int _key1;
        private int _key2;
        /// <summary>
        /// Null until assigned.
        /// </summary>
        private byte[] _data;

        #region Public Properties

        public String DataType
        {
            get { return _dataType; }
            set { _dataType = value; }
        }

        public int Key1
        {
            get { return _key1; }
            set { _key1 = value; }
        }

        public int Key2
        {
            get { return _key2; }
            set { _key2 = value; }
        }

        /// <summary>
        /// Get and set pass the array reference through, so changes made by a caller to the array
        /// are seen by this object.
        /// </summary>
        public byte[] Data
        {
            get { return _data; }
            set { _data = value; }
        }

        #endregion Public Properties
    }
}
