/*
 * Saves every clipboard format into a dictionary and later puts them back. Backup stores each
 * format's data under its format name, and Restore clears the clipboard and rebuilds a data object
 * from that snapshot. Backup must run before Restore; otherwise Restore only empties the
 * clipboard. Both methods catch exceptions and write them to the database log instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Security.Permissions;
using System.Security.Principal;
using System.Windows.Forms;
using RensaLin;
using DbProp = DTO.Property;
using Cylerio.CommonLibrary.Extensions;
using System.Xml.Serialization;
using System.Security.Cryptography;
using System.IO.Compression;
using System.Web;
using SyriVik;
using System.Net.Http;
using System.Data.SqlTypes;

namespace BL
{
    [ComVisible(false)]
    public static partial class Common
    {
        public partial class ClipboardBackup
        {
            public ClipboardBackup()
            {
                var clipboardPermission = new UIPermission(PermissionState.None)
                {
                    Clipboard = UIPermissionClipboard.AllClipboard
                };
            }

            public void Backup()
            {
                try
                {
                    IDataObject dataObject = Clipboard.GetDataObject();
                    // When GetDataObject returns null, _contents keeps its earlier value, so
                    // Restore puts back an older snapshot or, if there was none, only clears the
                    // clipboard.
                    if (dataObject != null)
                    {
                        // A new dictionary replaces any earlier snapshot, sized to the format
                        // count. If a format name repeated, Add would throw and the catch would
                        // log it, leaving the dictionary partly filled.
                        _contents = new Dictionary<string, object>(dataObject.GetFormats().Length);
                        foreach (string format in dataObject.GetFormats())
                        {
                            _contents.Add(format, dataObject.GetData(format));
                        }
                    }
                }
                catch (Exception e)
                {
                    // The exception is logged and swallowed, so callers get no sign that the
                    // snapshot failed.
                    new LogWriter(Enums.LogMode.Database).WriteMessage(0,
                        $"BL.{nameof(Common)}.{nameof(ClipboardBackup)}.{nameof(Backup)}() caused an exception: {e.Message}",
                        ExceptionToString(e), Enums.SeverityFlag.FatalOnTransformationLevel);
                }
            }

            public void Restore()
            {
                // Clear runs outside the try, so its errors reach the caller, and it empties the
                // clipboard even when no snapshot exists.
                Clipboard.Clear();
                try
                {
                    if (_contents != null)
                    {
                        var dataObject = new DataObject();
                        foreach (string format in _contents.Keys)
                        {
                            dataObject.SetData(format, _contents[format]);
                        }

                        // Passing true keeps the restored data on the clipboard after this
                        // application exits.
                        Clipboard.SetDataObject(dataObject, true);
                    }
                }
                catch (Exception e)
                {
                    new LogWriter(Enums.LogMode.Database).WriteMessage(0,
                        $"BL.{nameof(Common)}.{nameof(ClipboardBackup)}.{nameof(Restore)}() caused an exception: {e.Message}",
                        ExceptionToString(e), Enums.SeverityFlag.FatalOnTransformationLevel);
                }
            }
        }

        public class ComboItem
        {
            public ComboItem()
            {
            }
        }
    }
}
