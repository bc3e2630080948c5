/*
 * Carries the details of one received patient data item from the code that raises the event to its
 * handlers. It is a set of settable properties with no validation, so each value is whatever the
 * raiser assigned, and any it left unset keeps its default.
 */
using System;
using NOAHBSIntegServerDBCore;

namespace NoahWebIntegration
{
    public class PatientDataReceivedArg : EventArgs
    {
        private string _NoahLocation;
        private string _BusinessSystemUser;
        private string _BesPid;
        private string _OldBesPid;
        private string _Data;
        /// <summary>
        /// Defaults to 0 when the raiser never sets InboxId.
        /// </summary>
        private int _InboxId;
        private WebInputEnum _WebInputEnum;
        private ConfigurationType _configurationType;

        public string Data
        {
            get
            {
                return _Data;
            }
            set
            {
                _Data = value;
            }
        }

        public string NoahLocation
        {
            get
            {
                return _NoahLocation;
            }
            set
            {
                _NoahLocation = value;
            }
        }

        public string BusinessSystemUser
        {
            get
            {
                return _BusinessSystemUser;
            }
            set
            {
                _BusinessSystemUser = value;
            }
        }
        public int InboxId
        {
            get
            {
                return _InboxId;
            }
            set
            {
                _InboxId = value;
            }
        }

        public string BesPid
        {
            get
            {
                return _BesPid;
            }
            set
            {
                _BesPid = value;
            }
        }

        public string OldBesPid
        {
            get
            {
                return _OldBesPid;
            }
            set
            {
                _OldBesPid = value;
            }
        }




        /// <summary>
        /// The property has the same name as its enum type, which C# allows; where a type is
        /// expected in this class, the name still resolves to the type.
        /// </summary>
        public WebInputEnum WebInputEnum
        {
            get { return _WebInputEnum; }
            set { _WebInputEnum = value; }
        }

        /// <summary>
        /// Exposed as TypeOfConfiguration rather than under the field's name; the setter stores the
        /// value unchanged.
        /// </summary>
        public ConfigurationType TypeOfConfiguration
        {
            get
            {
                return _configurationType;
            }
            set
            {
                _configurationType = value;
            }
        }
    }
}
