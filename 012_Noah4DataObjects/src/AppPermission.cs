/*
 * Describes one application permission setting as a plain property bag: its identity, value type,
 * behaviour flags and length bounds. No property checks its value. MakeAppPermission is the
 * one-call way to build a fully populated instance.
 */
using System;

namespace NoahDataObjects
{
    public class AppPermission
    {
        int _permissionID;
        public int PermissionID
        {
            get { return _permissionID; }
            set { _permissionID = value; }
        }

        string _name;
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        DataType _type;
        public DataType Type
        {
            get { return _type; }
            set { _type = value; }
        }

        bool _required;
        public bool Required
        {
            get { return _required; }
            set { _required = value; }
        }

        bool _default;
        public bool Default
        {
            get { return _default; }
            set { _default = value; }
        }

        bool _readOnly;
        public bool ReadOnly
        {
            get { return _readOnly; }
            set { _readOnly = value; }
        }

        /// <summary>
        /// No code here relates MinLength to MaxLength, or either of them to Type.
        /// </summary>
        int _minLength;
        public int MinLength
        {
            get { return _minLength; }
            set { _minLength = value; }
        }

        int _maxLength;
        public int MaxLength
        {
            get { return _maxLength; }
            set { _maxLength = value; }
        }   

               

        /// <summary>
        /// Copies each argument into the matching property and returns the new instance. No
        /// argument is checked, so a null name or a minLength above maxLength is stored unchanged.
        /// The def argument is stored in Default.
        /// </summary>
        public static AppPermission MakeAppPermission(int permissionID, String name, DataType type, Boolean required, Boolean def, Boolean readOnly, int minLength, int maxLength)
        {
            AppPermission ret = new AppPermission();
            ret.PermissionID = permissionID;
            ret.Name = name;
            ret.Type = type;
            ret.Required = required;
            ret.Default = def;
            ret.ReadOnly = readOnly;
            ret.MinLength = minLength;
            ret.MaxLength = maxLength;
            return ret;
        }
    }
}
