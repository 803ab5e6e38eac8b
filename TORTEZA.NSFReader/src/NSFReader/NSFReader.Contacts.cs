/*
 * Turns Notes group and person documents into DistListItem and ContactItem records. For a group,
 * addDistributionTableData joins the non-empty values of the multi-valued Categories and Members
 * items with ';'. It then splits the members again with getMemberList and runs each one through
 * getFormattedID and m_objSetSMTPFormat.checkLDAPAddress, keeping only those that match an email
 * pattern. addContactTableData fills a contact from single attributes read by readAttribute and
 * readDates. Both methods log any exception through m_objLogFile and return the item filled as far
 * as they got, rather than throwing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Domino;
using TORTEZA.SysMessagingItems;
using TORTEZA.Logger;
using System.Text.RegularExpressions;
using System.Runtime.CompilerServices;
using System.Security.Principal;

#region NotesReaderNSFReadermespace
namespace TORTEZA.NSFReader
{
    #region Class NSFReader

    /// <summary>   
    /// Name            :   NSFReader
    /// Description     :   Class to read information from NSF files using the Notes COM API.
    /// </summary>
    public partial class NSFReader
    {
        #region Build Distribution List Table Methods       

        /// <summary>
        /// Method to build distribution list table.
        /// </summary>
        /// <param name="p_objGroupDoc"> NotesDocument Data type.</param>
        /// <param name="p_strAttachPath"> String Data type.</param>
        /// <param name="p_objFolderId"> TORTEZA.SysMessagingItems.FolderID Data type</param>
        /// <returns>TORTEZA.SysMessagingItems.DistListItem</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private DistListItem addDistributionTableData(NotesDocument p_objGroupDoc, string p_strAttachPath, FolderID p_objFolderId)
        {
            // Used only as the prefix in debug and error log lines.
            string strMethodName = "addDistributionTableData";
            DistListItem objDListItm = new DistListItem();
            DistributionListID objDistIdLst = new DistributionListID();
            DistListEntry objDLELst = null;
            try
            {
                // The list is identified by the containing folder plus the document's NoteID.
                objDListItm.DistList_ID = new DistributionListID();
                objDListItm.DistList_ID.m_objFolderID = p_objFolderId;
                objDListItm.DistList_ID.strDistributionListID = p_objGroupDoc.NoteID;
                objDListItm.m_objIPMClassType = IPMClassType.DL;
                string strCategories = null;
                string strCatVal = null;
                string strCatTmp = null;
                int icntr;
                //Specific check to set Categories to null if both Categories and Like the first entry in Categories are Null   
                if (((object[])p_objGroupDoc.GetItemValue("Categories")).Length > 0)
                {
                    // Only the first value's type is checked; a non-string first value skips the
                    // joining loop entirely.
                    strCatVal = ((object[])p_objGroupDoc.GetItemValue("Categories"))[0] as string;
                    if (strCatVal != null)
                    {
                        // Null and empty values are skipped; for values "A", "", "B" the loop
                        // builds "A;B;", and the trailing separator is removed below to give
                        // "A;B".
                        for (icntr = 0; icntr < ((object[])p_objGroupDoc.GetItemValue("Categories")).Length; icntr++)
                        {
                            strCatTmp = ((object[])p_objGroupDoc.GetItemValue("Categories"))[icntr] as string;
                            if (strCatTmp != null && strCatTmp != "")
                            {
                                strCategories = strCategories + strCatTmp + ";";
                            }
                        }
                        // When every value was null or empty, Categories becomes "" rather than
                        // null.
                        if (strCategories != null && strCategories != "")
                        {
                            strCategories = strCategories.Remove(strCategories.Length - 1);
                        }
                        else
                        {
                            strCategories = "";
                        }
                    }
                    else
                    {
                        // Reached only when the first value is not a string, so this assigns null
                        // and Categories stays null.
                        strCategories = ((object[])p_objGroupDoc.GetItemValue("Categories"))[0] as string;
                    }
                }
                else
                {
                    strCategories = "";
                }
                objDListItm.Categories = strCategories;
                // These read index 0 directly; an item with no values throws here, and the catch
                // returns the list without members or Size.
                objDListItm.Body = ((object[])p_objGroupDoc.GetItemValue("Comment"))[0] as string;
                objDListItm.DLName = ((object[])p_objGroupDoc.GetItemValue("ListName"))[0] as string;
                objDListItm.DisplayNamePrefix = ((object[])p_objGroupDoc.GetItemValue("DisplayName"))[0] as string;
                objDListItm.Title = ((object[])p_objGroupDoc.GetItemValue("GroupTitle"))[0] as string;
                string strMembers = null;
                string strMemTmp = null;
                string strMembVal = null;
                // Same join rules as Categories: non-empty string values joined with ';', "" when
                // none remain, null when the first value is not a string.
                if (((object[])p_objGroupDoc.GetItemValue("Members")).Length > 0)
                {
                    strMembVal = ((object[])p_objGroupDoc.GetItemValue("Members"))[0] as string;
                    if (strMembVal != null)
                    {
                        for (int iMemCntr = 0; iMemCntr < ((object[])p_objGroupDoc.GetItemValue("Members")).Length; iMemCntr++)
                        {
                            strMemTmp = ((object[])p_objGroupDoc.GetItemValue("Members"))[iMemCntr] as string;
                            if (strMemTmp != null && strMemTmp != "")
                            {
                                strMembers = strMembers + strMemTmp + ";";
                            }
                        }
                        if (strMembers != null && strMembers != "")
                        {
                            strMembers = strMembers.Remove(strMembers.Length - 1);
                        }
                        else
                        {
                            strMembers = "";
                        }
                    }
                    else
                    {
                        strMembers = ((object[])p_objGroupDoc.GetItemValue("Members"))[0] as string;
                    }
                }
                else
                {
                    strMembers = "";
                }
                // Members are joined above and split here; a single member value that itself
                // contains ';' is therefore split into several entries.
                if (!string.IsNullOrEmpty(strMembers))
                {
                    string[] arrMembers = getMemberList(strMembers);
                    // Members is created only when there is at least one member string; otherwise
                    // it keeps whatever DistListItem sets by default.
                    if (objDListItm.Members == null)
                    {
                        objDListItm.Members = new System.Collections.ArrayList();
                    }
                    for (int iIntCntr = 0; iIntCntr < arrMembers.Length; iIntCntr++)
                    {
                        string strMem = arrMembers[iIntCntr];
                        // Formatting runs before the LDAP check, so the email test below sees the
                        // final converted form of the address.
                        strMem = getFormattedID(strMem);
                        strMem = m_objSetSMTPFormat.checkLDAPAddress(strMem);
                        if (!string.IsNullOrEmpty(strMem))
                        {
                            // Case-insensitive, anchored with \A and \Z, so the whole string must
                            // be one address; anything else is logged at debug level and left out
                            // of the list.
                            bool bIsMemberEmail = Regex.IsMatch(strMem, @"\A(?:[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\.)+[a-z0-9](?:[a-z0-9-]*[a-z0-9])?)\Z", RegexOptions.IgnoreCase);
                            if (bIsMemberEmail)
                            {
                                // The address is used as both display name and email, since group
                                // members carry no separate name here.
                                objDLELst = new DistListEntry();
                                objDLELst.Name = strMem;
                                objDLELst.EmailID = strMem;
                                objDListItm.Members.Add(objDLELst);
                            }
                            else
                            {
                                m_objLogFile.LogDebug(CLASS_NAME + "->" + strMethodName + ": " + strMem + " is not a valid email Address.");
                            }
                        }
                    }
                }
                // Set last, so any earlier exception leaves Size unset.
                objDListItm.Size = p_objGroupDoc.Size;
            }
            catch (Exception ex)
            {
                // The exception is not rethrown; the caller receives the partly filled item.
                m_objLogFile.LogError(CLASS_NAME, strMethodName + " [Main Method] :", ex);
            }
            return objDListItm;
        }

        /// <summary>
        /// Method to build contact table from a Person document.
        /// </summary>
        /// <param name="p_objContactDoc"> NotesDocument Data type.</param>
        /// <param name="p_strAttachPath"> String Data type.</param>
        /// <param name="p_objFolderId"> TORTEZA.SysMessagingItems.FolderID Data type</param>
        /// <param name="p_objMode"> TORTEZA.MailExaminerCommon.Mode Data type</param>
        /// <returns>TORTEZA.SysMessagingItems.ContactItem</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private ContactItem addContactTableData(NotesDocument p_objContactDoc, string p_strAttachPath, FolderID p_objFolderId, TORTEZA.MailExaminerCommon.Mode p_objMode)
        {
            string strMethodName = "addContactTableData";
            // Returned even when reading fails, holding only the fields set before the exception.
            ContactItem objContact = new ContactItem();
            try
            {
                objContact.Contact_ID = new ContactID();
                objContact.Contact_ID.m_objFolderID = p_objFolderId;
                objContact.Contact_ID.strContactID = p_objContactDoc.NoteID;
                // FolderPath is set only for documents reached through a view, in the form
                // "<database file>\<view name>".
                if (p_objContactDoc.ParentView != null)
                    objContact.FolderPath = p_objContactDoc.ParentDatabase.FileName + "\\" + p_objContactDoc.ParentView.Name;

                // "Ann" and "" give "Ann " trimmed to "Ann"; only when both names are empty does
                // the FullName item, formatted by getFormattedID, take over.
                objContact.FullName = (readAttribute(p_objContactDoc, "FirstName") + " " + readAttribute(p_objContactDoc, "LastName")).Trim();
                if (objContact.FullName == "")
                {
                    objContact.FullName = getFormattedID(readAttribute(p_objContactDoc, "FullName"));
                }
                // Same conversion chain as group members, but without the email-pattern check, so
                // a non-address value is stored as is.
                objContact.Email1Address = m_objSetSMTPFormat.checkLDAPAddress(getFormattedID(readAttribute(p_objContactDoc, "MailAddress")));
                objContact.CompanyName = readAttribute(p_objContactDoc, "CompanyName");
                objContact.JobTitle = readAttribute(p_objContactDoc, "JobTitle");
                objContact.Location = readAttribute(p_objContactDoc, "Location");
                objContact.BusinessTelephoneNumber = readAttribute(p_objContactDoc, "OfficePhoneNumber");
                objContact.BusinessFaxNumber = readAttribute(p_objContactDoc, "OfficeFAXPhoneNumber");
                objContact.MobileTelephoneNumber = readAttribute(p_objContactDoc, "CellPhoneNumber");
                objContact.HomeTelephoneNumber = readAttribute(p_objContactDoc, "PhoneNumber");
                ArrayList lstAddress = new ArrayList();
                // Parts keep this fixed order and empty ones are dropped; street "1 Main St",
                // empty city and country "X" give "1 Main St, X".
                foreach (string strKey in new string[] { "OfficeStreetAddress", "OfficeCity", "OfficeState", "OfficeZIP", "OfficeCountry" })
                {
                    string strPart = readAttribute(p_objContactDoc, strKey);
                    if (strPart != "")
                    {
                        lstAddress.Add(strPart);
                    }
                }
                objContact.BusinessAddress = string.Join(", ", (string[])lstAddress.ToArray(typeof(string)));
                // Non-string values become "", and Trim removes only outer separators: values "",
                // "A", "", "B" join to ";A;;B" and end as "A;;B".
                objContact.Categories = string.Join(";", Array.ConvertAll((object[])p_objContactDoc.GetItemValue("Categories"), objCat => objCat as string ?? "")).Trim(';');
                // Read through readDates rather than readAttribute, because Birthday is a date
                // item.
                objContact.Birthday = readDates(p_objContactDoc, "Birthday");
            }
            catch (Exception ex)
            {
                // As in addDistributionTableData, the error is logged and the contact is still
                // returned.
                m_objLogFile.LogError(CLASS_NAME, strMethodName + " [Main Method] :", ex);
            }
            return objContact;
        }

        /// <summary>
        /// Method to get member list.
        /// </summary>
        /// <param name="p_strMembers"> String Data type.</param>
        /// <returns>String[]</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string[] getMemberList(string p_strMembers)
        {
            // Stays null only if Split throws, which a null input would cause; the one caller
            // passes only non-empty text.
            string[] arrMemberList = null;
            try
            {
                // Splitting non-empty text always yields at least one element; consecutive
                // separators would yield empty entries, which the caller's IsNullOrEmpty check
                // drops.
                arrMemberList = p_strMembers.Split(';');
            }
            catch (Exception)
            {
            }
            // The result is used directly by addDistributionTableData without a null check.
            return arrMemberList;
        }

        #endregion
    }
    #endregion
}
#endregion
