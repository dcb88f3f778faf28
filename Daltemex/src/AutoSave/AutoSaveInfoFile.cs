/*
 * Settable record of an auto-save's name, user, machine and time, plus an extension constant.
 */
using System;

namespace Daltemex.AutoSave
{
    public class AutoSaveInfoFile
    {
        public const string FileExtension = "info";

        public string Name { get; set; }

        public string UserName { get; set; }

        public string MachineName { get; set; }

        public DateTime AutoSaveDateTime { get; set; }
    }
}
