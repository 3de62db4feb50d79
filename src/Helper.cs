/*
 * Static helper that writes trace messages under one fixed category, shows message boxes for
 * errors, warnings and info, and decides whether a user GUID passes an archiving exclusion
 * setting. The exclusion check builds a list of user GUIDs from the setting's entries the first
 * time it is needed and keeps it in static state. Group and email entries are resolved into GUIDs
 * through AdaInformation. Later calls reuse that list, whatever ArchivingExclude they pass.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Diagnostics;
using System.Security.Principal;
using MArc.ConfigurationService.Base;
using MArc.Ada.Services;

namespace RestoreOwners
{
    public static class Helper
    {
        /// <summary>
        /// Category attached to every Trace.WriteLine call below, so all output from this class can
        /// be filtered together.
        /// </summary>
        private const String LogCat = "RestoreOwners";
        /// <summary>
        /// Name of the output file containing the deleted users
        /// </summary>
        public const string DeletedListFile = "DeletedListFile.txt";


        public static IPrincipal CurrentUserPrincipal { get; set; }

        public static Database[] Databases { get; set; }
        /// <summary>
        /// Cached GUID list, null until the first AuthenticateAsPerExclusion call whose mode is not
        /// None; nothing in this class clears it.
        /// </summary>
        private static List<string> RestrictedUserList { get; set; }

        public static void Log(string str)
        {
            Trace.WriteLine(str, LogCat);
        }

        /// <summary>
        /// str is a composite format for String.Format, so literal braces in it must be doubled or
        /// the call throws FormatException.
        /// </summary>
        public static void Log(string str, params object[] obj)
        {
            Trace.WriteLine(String.Format(str, obj), LogCat);
        }

        /// <summary>
        /// Do not use this method to show critical error to user
        /// For that use ShowError(exception) instead
        /// </summary>
        /// <param name="str"></param>
        public static void Error(string str)
        {
            Trace.WriteLine("Error: " + str, LogCat);
        }

        /// <summary>
        /// Do not use this method to show critical error to user
        /// For that use ShowError(exception) instead
        /// </summary>
        /// <param name="str"></param>
        /// <param name="obj"></param>
        public static void Error(string str, params object[] obj)
        {
            Trace.WriteLine("Error: " + String.Format(str, obj), LogCat);
        }

        /// <summary>
        /// Only ex.Message is shown and logged; the stack trace is not written anywhere here.
        /// </summary>
        public static void ShowError(Exception ex)
        {
            MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            Error(ex.Message);
        }

        /// <summary>
        /// Unlike ShowError and ShowInfo, a warning is only displayed and not written to the trace.
        /// </summary>
        public static void ShowWarning(String warn)
        {
            MessageBox.Show(warn, "Warning", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
        }

        public static void ShowInfo(String msg)
        {
            MessageBox.Show(msg, "Info", MessageBoxButtons.OK, MessageBoxIcon.Information);
            Log(msg);
        }

        /// <summary>
        /// Returns true when mode is None. In Include modes a GUID found in the list is rejected;
        /// in Exclude modes only a GUID found in the list is accepted.
        /// </summary>
        public static bool AuthenticateAsPerExclusion(ArchivingExclude archExclude, String guid)
        {
            if (archExclude.Mode == ExcludeMode.None)
            {
                return true;
            }

            bool isAuthenticated = false;

            // If building the list throws, the property stays null, so the next call tries to
            // build it again.
            if (RestrictedUserList == null)
            {
                RestrictedUserList = FetchExcludeEntriesFromCS(archExclude);
            }

            // A mode not handled by these cases leaves isAuthenticated false.
            switch (archExclude.Mode)
            {
                case ExcludeMode.Include:
                case ExcludeMode.IncludeExcludeOwner:
                    isAuthenticated = true;
                    // Example: with list {"AB12", "CD34"} and guid "ab12", the case-insensitive
                    // match makes Include return false, while Exclude would return true.
                    for (int nIndex = 0; nIndex < RestrictedUserList.Count; nIndex++)
                    {
                        if (RestrictedUserList[nIndex].Equals(guid, StringComparison.InvariantCultureIgnoreCase))
                        {
                            isAuthenticated = false;
                            break;
                        }
                    }
                    break;

                case ExcludeMode.Exclude:
                case ExcludeMode.ExcludeExcludeOwner:
                    isAuthenticated = false;
                    for (int nIndex = 0; nIndex < RestrictedUserList.Count; nIndex++)
                    {
                        if (RestrictedUserList[nIndex].Equals(guid, StringComparison.InvariantCultureIgnoreCase))
                        {
                            isAuthenticated = true;
                            break;
                        }
                    }
                    break;
            }

            return isAuthenticated;
        }

        /// <summary>
        /// Returns an empty list when mode is None or there are no entries; otherwise the GUIDs
        /// from every entry are added in entry order, and duplicates are kept.
        /// </summary>
        private static List<String> FetchExcludeEntriesFromCS(ArchivingExclude archExclude)
        {
            List<String> exclusionList = new List<string>();
            if (archExclude.Mode != ExcludeMode.None && archExclude.Entries != null && archExclude.Entries.Count > 0)
            {
                // All directory lookups run inside this call context, which is disposed when the
                // using block ends.
                using (var cc = MArc.Ada.Security.AdaCallContext.Enter(false))
                {
                    var adaInfo = AdaInformation.CreateInstance();
                    for (int nIndex = 0; nIndex < archExclude.Entries.Count; nIndex++)
                    {
                        ExcludeEntry entry = archExclude.Entries[nIndex];
                        switch (entry.Type)
                        {
                            case ExcludeEntryType.UserGuid:
                                {
                                    // A UserGuid entry's Data is taken as a GUID string with no
                                    // lookup.
                                    exclusionList.Add(entry.Data);
                                }
                                break;

                            case ExcludeEntryType.Group:
                                {
                                    String[] groupMemberUserGuids = null;
                                    try
                                    {
                                          groupMemberUserGuids = adaInfo.GetGroupMembersGuids(entry.Data);
                                    }
                                    catch (Exception ex)
                                    {
                                        RestoreOwners.Helper.Error("Failed GetGroupMembersGuids(). Group: {0}. Details: {1} ", entry.Data, ex.ToString());
                                        // Rethrowing aborts the whole fetch, so one bad group
                                        // keeps the list from being cached.
                                        throw;
                                    }
                                    
                                    
                                    // A null member list is skipped silently; an email entry with
                                    // no result is logged instead.
                                    if (groupMemberUserGuids != null)
                                    {
                                        exclusionList.AddRange(groupMemberUserGuids);
                                    }
                                }
                                break;

                            case ExcludeEntryType.Email:
                                {
                                    String[] userGuids = null;
                                    try
                                    {
                                        userGuids = adaInfo.GetUsersGuidByEmail(entry.Data);
                                    }
                                    catch (Exception ex)
                                    {
                                        RestoreOwners.Helper.Error("Failed getting user guids by email. User: {0}. Details: {1}", entry.Data, ex.ToString());
                                        throw;
                                    }
                                    
                                    // An email with no matching users is logged but does not stop
                                    // the other entries from being processed.
                                    if (userGuids != null && userGuids.Length > 0)
                                        for (int nUser = 0; nUser < userGuids.Length; nUser++)
                                        {
                                            exclusionList.Add(userGuids[nUser]);
                                        }
                                    else
                                        Error("Couldn't resolve user for email: {0}", entry.Data);

                                }
                                break;
                        }
                    }
                }
            }

            return exclusionList;
        }

    }
}
