/*
 * Declares the contract for a locally held record: a numeric entry key, a payload kept both as a
 * JToken and as JSON text, string ids for the record, locale and owner, and flags with a timestamp
 * for local create, update or delete.
 */
using Newtonsoft.Json.Linq;
using System;

namespace InstallerApp.Handlers.Core
{
    public interface IOfflineBufferEntry
    {
        int EntryId
        {
            get;
            set;
        }

        JToken Data
        {
            get;
            set;
        }

        /// <summary>
        /// The interface does not require DataJson and Data to stay in step; implementations decide
        /// that.
        /// </summary>
        string DataJson
        {
            get;
            set;
        }

        /// <summary>
        /// Has only a getter, so callers can read it but cannot set it through this interface.
        /// </summary>
        string DataParseError
        {
            get;
        }

        string Id
        {
            get;
            set;
        }

        string Locale_Id
        {
            get;
            set;
        }

        bool Local_Created
        {
            get;
            set;
        }

        bool Local_Deleted
        {
            get;
            set;
        }

        bool Local_Updated
        {
            get;
            set;
        }

        DateTime Local_ChangeMoment
        {
            get;
            set;
        }

        string OwnerId
        {
            get;
            set;
        }
    }
}
