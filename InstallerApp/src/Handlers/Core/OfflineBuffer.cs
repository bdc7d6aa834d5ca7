/*
 * Stores buffered entities as SQLite rows. A base entry carries the server id, the owner, local
 * change flags and a JSON payload, and a Projects table subclass adds client and scope columns.
 * The payload is saved as text and parsed into a JToken only when it is first read. Setting the
 * text clears the parsed token, and reading the text prefers the token, so the column always
 * reflects the latest form assigned.
 */
using System;
using System.Net.Http;
using InstallerApp.Helpers.DbHelpers;
using BrateVik.Core.Data;
using BrateVik.Core.Helpers;
using BrateVik.Mobile.Core;
using BrateVik.Mobile.Core.Helpers;
using BrateVik.Mobile.Core.Handlers;
using BrateVik.Mobile.Core.Providers;
using BrateVik.Mobile.DIP.Factories;
using BrateVik.Core.Extensions;
using SQLite;
using Newtonsoft.Json.Linq;

namespace InstallerApp.Handlers.Core
{
    public class OfflineBufferEntry
    {

        [PrimaryKey, AutoIncrement]
        public int EntryId { get; set; }

        [Indexed]
        public string Id { get; set; }

        [Indexed]
        public string OwnerId { get; set; }

        [Indexed]
        public string Locale_Id { get; set; }

        [Indexed]
        public bool Local_Created { get; set; }

        [Indexed]
        public bool Local_Updated { get; set; }

        [Indexed]
        public bool Local_Deleted { get; set; }

        public DateTime Local_ChangeMoment { get; set; }

        /// <summary>
        /// An empty Id marks an entry that has no server identity yet.
        /// </summary>
        public bool IsLocalOnly()
        {
            return Id.IsEmpty();
        }


        /// <summary>
        /// Reads serialize the parsed Data; a stored string that failed to parse is read back as
        /// the original text.
        /// </summary>
        public string DataJson {
            get => Data?.ToString() ?? _dataJson;
            set {
                // Clearing the cached token makes the next Data read parse the new text.
                Data = null;
                _dataJson = value;
            }
        }

        [Ignore]
        public JToken Data {
            get {

                // Parsing happens only while no token is cached, so a failed parse leaves _data
                // null and every later read tries the parse again.
                if (_data == null && _dataJson.IsNotEmpty())
                {
                    _dataParseError = null;
                    try{
                        _data = JToken.Parse(_dataJson);

                    } catch(Exception e){
                        // The exception is kept instead of thrown: it is exposed through
                        // DataParseError, and Data returns null.
                        _dataParseError = e;
                    }

                }

                return _data;
            }
            set {
                // The stored text is left as it is, but from now on DataJson reads serialize this
                // token instead.
                _data = value;
                _dataParseError = null;
            }
        }

        [Ignore]
        public string DataParseError => _dataParseError?.ToString();

        JToken _data;
        string _dataJson;
        Exception _dataParseError = null;
    }



    [Table("Projects")]
    public class ProjectEntry : OfflineBufferEntry
    {

        [Indexed]
        public string ClientId { get; set; }

        [Indexed]
        public string Scope { get; set; }

    }
}
