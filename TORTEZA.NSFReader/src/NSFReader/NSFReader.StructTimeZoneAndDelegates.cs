/*
 * Parses a time-zone display name into a sign, an hour offset, a minute offset and a compact
 * offset string, and declares callback signatures for progress, found items, attachments and
 * finished folders. Parsing reports problems through m_objLogFile instead of throwing, so a bad
 * name can leave the fields partly set.
 */
using System;
using Domino;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using TORTEZA.SysMessagingItems;
using TORTEZA.MailExaminerCommon;
using SysToolsInternalLib;
using CheckLDAP;
using log4net;



namespace TORTEZA.NSFReader
{
    public partial class NSFReader
    {

        #region GET STRUCTURE


        /// <summary>
        /// Value type: getoffset changes the instance it is called on, so calling it on a copy,
        /// such as one read from a property, updates only that copy.
        /// </summary>
        public struct StructTimeZone
        {
            /// <summary>
            /// Hour and minute are stored unsigned as parsed; the direction is kept separately in
            /// f_stroffsetsign.
            /// </summary>
            public int f_inthroffset;
            public int f_intminoffset;

            public string f_strdisplayname;
            public string f_strstandardname;
            public string f_stroffsetsign;
            /// <summary>
            /// Compact offset such as "+0530", or "0000" when the display name has no sign.
            /// </summary>
            public string f_strofsetname;

            /// <summary>
            /// Traces "(GMT+05:30) City": the first sign is '+', splitting at ")" keeps
            /// "(GMT+05:30", splitting that at the signs leaves "05:30", and the colon split gives
            /// 5 and 30, so the result is "+", 5, 30 and "+0530". An offset without a colon throws
            /// on the minute index and is only logged, and an empty name changes nothing.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void getoffset()
            {
                try
                {
                    if (string.IsNullOrEmpty(this.f_strdisplayname) == false)
                    {
                        if (this.f_strdisplayname.Contains("+") || this.f_strdisplayname.Contains("-"))
                        {
                            String[] delim = { "(", "GMT", ")" };
                            String[] dispname = f_strdisplayname.Split(delim, StringSplitOptions.RemoveEmptyEntries);

                            // Provisional value, overwritten once the hour and minute are split
                            // out.
                            this.f_strofsetname = dispname[0].ToString();

                            char[] signs = { '+', '-' };
                            // First '+' or '-' anywhere in the whole name.
                            int index = f_strdisplayname.IndexOfAny(signs);

                            this.f_stroffsetsign = f_strdisplayname[index].ToString();
                            String[] splitter = { ")" };
                            String[] arrOffsetPart = f_strdisplayname.Split(splitter, StringSplitOptions.RemoveEmptyEntries);
                            String[] arrSignParts = arrOffsetPart[0].Split(signs);
                            String strOffset = arrSignParts[arrSignParts.Length - 1];
                            char[] colon = { ':' };
                            String[] arrHourMinute = strOffset.Split(colon);


                            this.f_strofsetname = this.f_stroffsetsign + arrHourMinute[0] + arrHourMinute[1];
                            // Do offset caltulations
                            if (!string.IsNullOrEmpty(arrHourMinute[0]) && !string.IsNullOrEmpty(arrHourMinute[1]))
                            {
                                this.f_inthroffset = Convert.ToInt32(arrHourMinute[0]);
                                this.f_intminoffset = Convert.ToInt32(arrHourMinute[1]);
                            }
                        }
                        else
                        {
                            //// default GMT 0000
                            this.f_inthroffset = 0;
                            this.f_intminoffset = 0;
                            this.f_strofsetname = "0000";
                        }
                    }
                    else
                    {
                        m_objLogFile.LogDebug("display name is null in getoffset");
                    }
                }
                catch (Exception ex)
                {
                    m_objLogFile.LogError("struct StructTimeZone ->", "getoffset() :", ex);
                }
            }
        }
        #endregion

        #region DELEGATES

        /// <summary>
        /// Item callbacks receive the item as object, so handlers cast it; attachments and folder
        /// completion get typed arguments.
        /// </summary>
        public delegate void GetPercent(int p_obj);

        public delegate void NSFCalendarFound(object p_obj);
        public delegate void NSFContactFound(object p_obj);
        public delegate void NSFDistListFound(object p_obj);
        public delegate void NSFEmailFound(object p_obj);
        public delegate void NSFJournalFound(object p_obj);
        public delegate void NSFTaskFound(object p_obj);
        public delegate void AttachmentFound(TORTEZA.SysMessagingItems.Attachment p_obj);
        public delegate void FolderCompletion(ClsFolderCompletion p_obj);

        #endregion
    }

}
