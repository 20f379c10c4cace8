/*
 * Defines the messages that view models send to their views. Each message carries an action code,
 * grouped by a screen prefix, an untyped payload and an optional exception. A separate enum
 * chooses between ending a medication with an end date and deleting it.
 */
using System;

namespace Trakker.BaseClasses
{
    public enum MessageAction
    {
        Global_Busy,
        Global_Normal,
        Global_Close,
        Global_FutureDoB,

        Medlist_Update,
        Medlist_UserSettings,
        Medlist_Export,
        Medlist_NoExportData,
        Medlist_About,

        MedDetails_Launch,
        MedDetails_AdoptReferenceMed,
        MedDetails_ShortName,
        MedDetails_Dates,
        MadDetails_ConfirmDelete,

        RefMedsUpdate_SelectFile,
        RefMedUpdate_FileNotExist,
        RefMedsUpdate_Proceed,
        RefMedsUpdate_Complete,

        UserDetails_ConfirmClear,
        UserDetails_Updated,
        UserDetails_Cleared,
        Export_SelectFile
    }

    public enum UserMedClosureType
    {
        SetEndDate,
        Delete
    }

    public class MessageEventArgs : EventArgs
    {
        public MessageAction Action { get; set; }
        /// <summary>
        /// Arguments is untyped, so each handler must cast it to whatever the sender put there for
        /// that action.
        /// </summary>
        public object Arguments { get; set; }
        public Exception Ex { get; set; }
    }
}
