/*
 * Names three selected cell areas (header, allocation, preview) in the active workbook with one
 * shared timestamp, and returns a control id that joins the three names. The same control id is
 * later cut back into the three names so that the regions can be deleted, either in the active
 * workbook or in every open workbook. Before a selection is accepted it is checked for size, and
 * an allocation selection is also checked for overlap with existing allocation regions; problems
 * come back as result strings instead of addresses. Finalize strips every such name from the
 * active workbook and saves it. Methods that change names set the add-in's SaveRequired flag, and
 * almost every method logs an exception before rethrowing it.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using Lormevik.BreezePanel.Shared;
using Microsoft.Office.Interop.Excel;
using _Excel = Microsoft.Office.Interop.Excel;

namespace Lormevik.BreezePanel.Excel2013.Objects
{
    /// <summary>
    /// All members are static and keep no state of their own; they read and change the Excel
    /// application reached through Globals.ThisAddIn, and the only shared value they write is the
    /// add-in's SaveRequired flag.
    /// </summary>
    public class Allocations
    {
        /// <summary>
        /// Creates the allocation ranges.
        /// </summary>
        /// <param name="headerAddress">The header address.</param>
        /// <param name="allocationAddress">The allocation address.</param>
        /// <param name="previewAddress">The preview address.</param>
        /// <returns>System.String.</returns>
        public static string CreateAllocationRanges(string headerAddress, string allocationAddress,
                                                    string previewAddress)
        {
            try
            {
                // One timestamp is taken here and reused for all three names, so the header,
                // allocation and preview names of one call always end in the same 17-digit suffix
                // and can be matched to each other later.
                DateTime localNow = DateTime.Now;
                // The "yyyyMMddHHmmssfff" format always yields exactly 17 digits; the fixed
                // lengths used in GetHeaderRangeName (13 + 17 = 30), GetAllocationRangeName (17 +
                // 17 = 34) and GetPreviewRangeName (14 + 17 = 31) depend on this width.
                string dateTimeStamp = localNow.ToString("yyyyMMddHHmmssfff");
                string headerName = "BreezeHeader_" + dateTimeStamp;
                string allocationName = "BreezeAllocation_" + dateTimeStamp;
                string previewName = "BreezePreview_" + dateTimeStamp;
                // Each lookup tries the address on every worksheet in turn and activates the sheet
                // where it resolves, so after these three calls the sheet of the preview range is
                // the active one.
                Range headerRange = GetRangeByAddress(headerAddress);
                Range allocationRange = GetRangeByAddress(allocationAddress);
                Range previewRange = GetRangeByAddress(previewAddress);
                // Names are only assigned when all three addresses resolve; if any one fails, the
                // workbook is left unchanged and an empty string is returned.
                if (!ReferenceEquals(headerRange, null) &&
                    !ReferenceEquals(allocationRange, null) &&
                    !ReferenceEquals(previewRange, null))
                {
                    // Setting Range.Name adds a workbook name that refers to the range, and this
                    // is what GetNamedRange and the delete methods later search for.
                    headerRange.Name = headerName;
                    allocationRange.Name = allocationName;
                    previewRange.Name = previewName;
                    Globals.ThisAddIn.SaveRequired = true;
                    // With a 17-digit stamp T, the result is
                    // "BreezeHeader_T_BreezeAllocation_T_BreezePreview_T", which is 30 + 1 + 34 +
                    // 1 + 31 = 97 characters long. Callers pass this string back as the control
                    // id, and each name can be found in it by its prefix.
                    return string.Format("{0}_{1}_{2}", headerName, allocationName, previewName);
                }
                // An empty string means that at least one address could not be resolved on any
                // worksheet of the active workbook.
                return string.Empty;
            }
            catch (Exception ex)
            {
                // The exception is logged and then rethrown with its stack trace kept, so callers
                // still see the failure.
                BreezeLogHelper.Error(ex);
                throw;
            }
        }

        /// <summary>
        /// Deletes the unsaved allocation ranges.
        /// </summary>
        /// <param name="controlId">The control id.</param>
        public static void DeleteUnsavedAllocationRanges(string controlId)
        {
            try
            {
                // Each getter throws if the control id lacks its prefix or is too short after it,
                // so a malformed id stops the method here before any name is touched.
                var headerRangeName = GetHeaderRangeName(controlId);
                var allocationRangeName = GetAllocationRangeName(controlId);
                var previewRangeName = GetPreviewRangeName(controlId);
                // Only the allocation name decides whether anything is deleted, and it is looked
                // up across all open workbooks. If it is missing or points to a deleted area, the
                // header and preview names are left in place even when they exist.
                Range allocation = GetApplicationWideNamedRange(allocationRangeName);
                if (!ReferenceEquals(allocation, null))
                {
                    //Deletes the Range if it exists but is not stored in Excel Meta Data.
                    foreach (Microsoft.Office.Interop.Excel.Workbook wb in Globals.ThisAddIn.Application.Workbooks)
                    {
                        // Every open workbook is scanned, so matching names are removed wherever
                        // they are found, not only in the active workbook. Unlike Delete, this
                        // method leaves SaveRequired unchanged.
                        Names names = wb.Names;
                        if (names.Count > 0)
                        {
                            object nameMissing = Type.Missing;
                            int count = names.Count;
                            // The Names collection is 1-based and renumbers after each deletion,
                            // so it is walked from the highest index down. For example, with 5
                            // names, deleting name 3 shifts names 4 and 5 down to 3 and 4, and
                            // these have already been checked.
                            for (int i = count; i > 0; i--)
                            {
                                // A COMException while reading or deleting one name is swallowed,
                                // so a single unreadable name does not stop the scan of the
                                // others.
                                try
                                {
                                    Name name = names.Item(i, Type.Missing, Type.Missing);
                                    string nameValue = name.Name;
                                    if (nameValue == allocationRangeName)
                                    {
                                        // The name is fetched again by the same index and then
                                        // deleted; the three branches differ only in which of the
                                        // derived names they match.
                                        names.Item(i, nameMissing, nameMissing).Delete();
                                    }
                                    else if (nameValue == headerRangeName)
                                    {
                                        names.Item(i, nameMissing, nameMissing).Delete();
                                    }
                                    else if (nameValue == previewRangeName)
                                    {
                                        names.Item(i, nameMissing, nameMissing).Delete();
                                    }
                                }
                                catch (COMException)
                                {
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                BreezeLogHelper.Error(ex);
                throw;
            }
        }

        /// <summary>
        /// Deletes the specified control id.
        /// </summary>
        /// <param name="controlId">The control id.</param>
        public static void Delete(string controlId)
        {
            try
            {
                // The names are derived from the control id in the same way as in
                // DeleteUnsavedAllocationRanges, but this method works only on the active
                // workbook.
                var headerRangeName = GetHeaderRangeName(controlId);
                var allocationRangeName = GetAllocationRangeName(controlId);
                var previewRangeName = GetPreviewRangeName(controlId);
                // This lookup is limited to the active workbook; a missing allocation name, or one
                // whose value holds "#REF!", leaves all three names untouched.
                Range allocation = GetNamedRange(allocationRangeName);
                if (!ReferenceEquals(allocation, null))
                {
                    Workbook activeBook = Globals.ThisAddIn.Application.ActiveWorkbook;
                    Names names = activeBook.Names;
                    if (names.Count > 0)
                    {
                        object nameMissing = Type.Missing;
                        int count = names.Count;
                        int i = count;
                        // The loop counts down from Names.Count so that removing a name does not
                        // shift the indexes that are still to be visited.
                        while (i > 0)
                        {
                            try
                            {
                                Name name = names.Item(i, Type.Missing, Type.Missing);
                                string nameValue = name.Name;
                                if (nameValue == allocationRangeName)
                                {
                                    names.Item(i, nameMissing, nameMissing).Delete();
                                    // The flag is set only when a name is actually removed, so a
                                    // control id with no matching names leaves SaveRequired as it
                                    // was.
                                    Globals.ThisAddIn.SaveRequired = true;
                                }
                                else if (nameValue == headerRangeName)
                                {
                                    names.Item(i, nameMissing, nameMissing).Delete();
                                    Globals.ThisAddIn.SaveRequired = true;
                                }
                                else if (nameValue == previewRangeName)
                                {
                                    names.Item(i, nameMissing, nameMissing).Delete();
                                    Globals.ThisAddIn.SaveRequired = true;
                                }
                            }
                            catch (COMException)
                            {
                            }
                            // The decrement sits outside the try block, so the loop always moves
                            // on, even after a swallowed COMException.
                            i--;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                BreezeLogHelper.Error(ex);
                throw;
            }
        }

        /// <summary>
        /// Removes all Breeze range names from the active workbook and saves it.
        /// </summary>
        /// <returns>System.Boolean.</returns>
        public static bool Finalize()
        {
            try
            {
                // Only the active workbook is cleaned and saved; names in other open workbooks are
                // left as they are.
                var workbook = Globals.ThisAddIn.Application.ActiveWorkbook;
                //Delete all Breeze range names from the Name Table
                Names names = workbook.Names;
                if (names.Count > 0)
                {
                    object nameMissing = Type.Missing;
                    int count = names.Count;
                    int i = count;
                    // The loop counts down for the same reason as in Delete: a deletion renumbers
                    // every name above it.
                    while (i > 0)
                    {
                        try
                        {
                            Name name = names.Item(i, Type.Missing, Type.Missing);
                            string nameValue = name.Name;
                            // This is a substring test, not a prefix test, so any name that
                            // contains one of these words anywhere is removed, whatever timestamp
                            // follows it.
                            if (nameValue.Contains("BreezeHeader") ||
                                nameValue.Contains("BreezeAllocation") ||
                                nameValue.Contains("BreezePreview"))
                            {
                                names.Item(i, nameMissing, nameMissing).Delete();
                            }
                        }
                        catch (COMException)
                        {
                        }
                        // The index is decremented outside the try block, so a name that raises a
                        // COMException is skipped rather than retried forever.
                        i--;
                    }
                }
                //Save it
                Globals.ThisAddIn.Application.ActiveWorkbook.Save();
                // True is returned only after the save succeeds; a failed save throws, and the
                // exception is logged and rethrown below.
                return true;
            }
            catch (Exception ex)
            {
                BreezeLogHelper.Error(ex);
                throw;
            }
        }

        /// <summary>
        /// Gets the range address.
        /// </summary>
        /// <param name="rangeName">Name of the range.</param>
        /// <exception cref="Exception"></exception>
        public static string GetRangeAddress(string rangeName)
        {
            try
            {
                // The name is found in the active workbook and resolved to a sheet-qualified A1
                // address. The result is an empty string when no name matches, and an exception
                // when the name matches but its range cannot be rebuilt.
                var missing = Type.Missing;
                var wkb = Globals.ThisAddIn.Application.ActiveWorkbook;
                int count = wkb.Names.Count;
                if (count != 0)
                {
                    foreach (Name name in wkb.Names)
                    {
                        if (name.Name == rangeName)
                        {
                            string nameValue = name.Value;
                            // A name whose value holds "#REF!" no longer points to any cells,
                            // and reading RefersToRange on it would fail, so such a name is
                            // treated as not found.
                            if (!nameValue.Contains("#REF!"))
                            {
                                // The true, true arguments make both the row and the column
                                // absolute, so rangeValue has the form $A$1:$B$2 and can be
                                // resolved again on the worksheet found below.
                                string rangeValue = name.RefersToRange.Cells.Address[true, true, XlReferenceStyle.xlA1, missing,
                                                                             missing];
                                string wksName = name.RefersToRange.Cells.Worksheet.Name;
                                // The worksheet is found by comparing names, so the range is
                                // rebuilt on the sheet object that actually holds the named cells.
                                foreach (_Excel.Worksheet wks in wkb.Worksheets)
                                {
                                    if (wks.Name == wksName)
                                    {
                                        string wksAddress = BreezeUtil.FormatWorksheetName(wksName);
                                        try
                                        {
                                            Range range = wks.Range[rangeValue];
                                            if (!ReferenceEquals(range, null))
                                            {
                                                // The sheet part comes from
                                                // BreezeUtil.FormatWorksheetName and the cell part
                                                // from the default Address arguments, which are
                                                // absolute. The two are joined with "!".
                                                return string.Format("{0}{1}{2}", wksAddress, "!",
                                                                     range.Address[Missing.Value,
                                                                                   Missing.Value,
                                                                                   XlReferenceStyle.xlA1,
                                                                                   Missing.Value,
                                                                                   Missing.Value]);
                                            }
                                        }
                                        catch (COMException)
                                        {
                                        }
                                        // This is reached when the address does not resolve on the
                                        // matching sheet. The outer catch logs the exception and
                                        // rethrows it.
                                        throw new Exception(string.Format("Could not find range for allocation range address: {0}", rangeValue));
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                BreezeLogHelper.Error(ex);
                throw;
            }
            // This is reached when the workbook has no names, when no name matches, or when the
            // only match has a "#REF!" value.
            return string.Empty;
        }

        /// <summary>
        /// Gets the range address of the selected range.
        /// </summary>
        /// <param name="isHeaderRange">if set to <c>true</c> [is header range].</param>
        /// <param name="limitRange">The limit range.</param>
        /// <returns>System.String.</returns>
        public static string GetSelectedRangeAddress(int limitRange = 0, bool isHeaderRange = false)
        {
            try
            {
                // The selection is read from the active window, while the sheet name used below
                // comes from the active sheet of the active workbook.
                Range selectedRange = Globals.ThisAddIn.Application.ActiveWindow.RangeSelection;
                Worksheet sheet = (Worksheet)Globals.ThisAddIn.Application.ActiveWorkbook.ActiveSheet;
                if (!ReferenceEquals(selectedRange, null))
                {
                    //Verify selection is valid
                    var isValidRange = BreezeUtil.ValidateRangeAddress(
                        selectedRange.Address[Missing.Value, Missing.Value, XlReferenceStyle.xlA1, Missing.Value,
                                              Missing.Value]);
                    // For a header range, the header check replaces the general check instead of
                    // adding to it, so only the result of ValidateHeaderRangeAddress decides.
                    if (isHeaderRange) isValidRange = BreezeUtil.ValidateHeaderRangeAddress(
                        selectedRange.Address[Missing.Value, Missing.Value, XlReferenceStyle.xlA1, Missing.Value,
                                              Missing.Value]);
                    // A non-empty result from the validation is taken as an error code and
                    // returned as is, in place of an address; callers have to tell codes and
                    // addresses apart.
                    if (isValidRange != string.Empty) return isValidRange;
                    // The limit applies only when limitRange is positive, so the default of 0
                    // means no limit. For example, with a limit of 100, a 10 by 11 selection has
                    // 110 cells and returns "LimitExceeds".
                    if (selectedRange.Cells.Count > limitRange && limitRange > 0) return "LimitExceeds";
                    //Get Full Address
                    string sheetName = BreezeUtil.FormatWorksheetName(sheet.Name);
                    // On success, the result is the formatted sheet name, "!", and the absolute A1
                    // address of the selection.
                    return string.Format("{0}{1}{2}", sheetName, "!",
                                         selectedRange.Address[Missing.Value, Missing.Value, XlReferenceStyle.xlA1,
                                                               Missing.Value,
                                                               Missing.Value]);
                }
                // An empty string is returned only when the window has no selection.
                return string.Empty;
            }
            catch (Exception ex)
            {
                BreezeLogHelper.Error(ex);
                throw;
            }
        }

        /// <summary>
        /// Gets and validates the selected allocation range address.
        /// </summary>
        /// <param name="limitRange">The limit range.</param>
        /// <returns>System.String.</returns>
        public static string GetAndValidateSelectedAllocationRangeAddress(int limitRange = 0)
        {
            try
            {
                // The steps match GetSelectedRangeAddress without the header option, followed by a
                // check that the selection does not overlap an existing allocation region on the
                // same sheet.
                Workbook activeWorkbook = Globals.ThisAddIn.Application.ActiveWorkbook;
                Worksheet sheet = (Worksheet)Globals.ThisAddIn.Application.ActiveWorkbook.ActiveSheet;
                Range selectedRange = Globals.ThisAddIn.Application.ActiveWindow.RangeSelection;
                Names names = activeWorkbook.Names;
                string sheetName = sheet.Name;
                //Verify selection is valid
                var isValidRange = BreezeUtil.ValidateRangeAddress(
                    selectedRange.Address[Missing.Value, Missing.Value, XlReferenceStyle.xlA1, Missing.Value,
                                          Missing.Value]);
                if (isValidRange != string.Empty) return isValidRange;
                // As in GetSelectedRangeAddress, a limitRange of 0 or less disables the cell-count
                // check.
                if (selectedRange.Cells.Count > limitRange && limitRange > 0) return "LimitExceeds";
                //Get Full Address
                sheetName = BreezeUtil.FormatWorksheetName(sheetName);
                string address = string.Format("{0}{1}{2}", sheetName, "!",
                                               selectedRange.Address[Missing.Value, Missing.Value, XlReferenceStyle.xlA1,
                                                                     Missing.Value,
                                                                     Missing.Value]);
                //Validate it doesn't exist already
                if (names.Count > 0)
                {
                    foreach (Name name in names)
                    {
                        // Only allocation names are checked for overlap; header and preview
                        // regions may share cells with a new allocation selection.
                        if (!ReferenceEquals(name.Name, null) && name.Name.Contains("BreezeAllocation_"))
                        {
                            // GetNamedRange skips names whose value holds "#REF!", so broken
                            // allocation names are passed over here instead of failing on
                            // RefersToRange below.
                            Range nameRange = GetNamedRange(name.Name);
                            // Intersect is only meaningful for ranges on the same sheet, so names
                            // on other sheets are filtered out by comparing worksheet names first.
                            if (!ReferenceEquals(nameRange, null) && selectedRange.Worksheet.Name == nameRange.Worksheet.Name)
                            {
                                // Application.Intersect returns null when the two ranges share no
                                // cells; the long run of Missing.Value arguments fills its
                                // optional parameters.
                                var intersect = Globals.ThisAddIn.Application.Intersect(name.RefersToRange, selectedRange,
                                                                                         Missing.Value, Missing.Value,
                                                                                         Missing.Value,
                                                                                         Missing.Value, Missing.Value,
                                                                                         Missing.Value,
                                                                                         Missing.Value, Missing.Value,
                                                                                         Missing.Value,
                                                                                         Missing.Value, Missing.Value,
                                                                                         Missing.Value, Missing.Value,
                                                                                         Missing.Value, Missing.Value,
                                                                                         Missing.Value, Missing.Value,
                                                                                         Missing.Value, Missing.Value,
                                                                                         Missing.Value, Missing.Value,
                                                                                         Missing.Value, Missing.Value,
                                                                                         Missing.Value, Missing.Value,
                                                                                         Missing.Value);
                                if (!ReferenceEquals(intersect, null))
                                {
                                    // The overlapping cells are selected so that the user can see
                                    // the conflict, and the first overlapping allocation found
                                    // decides the result.
                                    intersect.Select();
                                    return "AlreadyExists";
                                }
                            }
                        }
                    }
                }
                // The address is returned only when the selection passed validation, stayed within
                // the limit and overlaps no allocation region.
                return address;
            }
            catch (Exception ex)
            {
                BreezeLogHelper.Error(ex);
                throw;
            }
        }

        /// <summary>
        /// Gets the range by address.
        /// </summary>
        /// <param name="rangeAddress">The range address.</param>
        /// <returns>Range.</returns>
        public static Range GetRangeByAddress(string rangeAddress)
        {
            try
            {
                // The address is tried on each worksheet of the active workbook in collection
                // order, and the first sheet that accepts it wins. A sheet-unqualified address
                // such as "A1" therefore resolves on the first worksheet.
                var activeBook = Globals.ThisAddIn.Application.ActiveWorkbook;
                foreach (_Excel.Worksheet sheet in activeBook.Worksheets)
                {
                    if (!ReferenceEquals(sheet, null))
                    {
                        try
                        {
                            // An address that a sheet rejects raises a COMException, which is
                            // swallowed below so that the next sheet can be tried.
                            Range range = sheet.Range[rangeAddress];
                            if (!ReferenceEquals(range, null))
                            {
                                // The sheet is activated as a side effect; SelectRangeByAddress
                                // relies on this, because Range.Select works only on the active
                                // sheet.
                                sheet.Activate();
                                return range;
                            }
                        }
                        catch (COMException)
                        {
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            // Null means no worksheet accepted the address; this method does not log, and leaves
            // logging to its callers.
            return (null);
        }

        /// <summary>
        /// Selects the range by address.
        /// </summary>
        /// <param name="rangeAddress">The range address.</param>
        /// <exception cref="System.Exception"></exception>
        public static void SelectRangeByAddress(string rangeAddress)
        {
            try
            {
                Range range = GetRangeByAddress(rangeAddress);
                if (!ReferenceEquals(range, null))
                {
                    range.Select();
                }
                else
                {
                    // An address that no worksheet accepts is reported as an exception instead of
                    // being ignored silently.
                    throw new Exception(string.Format("Could not navigate to range with address: {0}", rangeAddress));
                }
            }
            catch (Exception ex)
            {
                BreezeLogHelper.Error(ex);
                throw;
            }
        }

        /// <summary>
        /// Navigates the allocation range.
        /// </summary>
        /// <param name="tag">The tag.</param>
        /// <exception cref="System.Exception"></exception>
        public static void NavigateAllocationRange(string tag)
        {
            try
            {
                // The tag is treated as a full name in the active workbook, such as one allocation
                // name, not as a whole control id.
                Range range = GetNamedRange(tag);
                if (!ReferenceEquals(range, null))
                {
                    // The worksheet is selected first, because Range.Select fails when the range
                    // is on a sheet that is not active.
                    range.Worksheet.Select(Missing.Value);
                    range.Select();
                }
                else
                {
                    throw new Exception(
                        string.Format("NavigateAllocationRange: AllocationRange with ControlID: {0} could not be found.",
                                      tag));
                }
            }
            catch (Exception ex)
            {
                BreezeLogHelper.Error(ex);
                throw;
            }
        }

        /// <summary>
        /// Gets the named range.
        /// </summary>
        /// <param name="rangeName">Name of the range.</param>
        /// <returns>Range.</returns>
        public static Range GetNamedRange(string rangeName)
        {
            try
            {
                // The name is searched in the active workbook only, and the result is rebuilt from
                // its absolute address on its own worksheet. Null is returned when the name is
                // missing, broken, or its address does not resolve.
                var missing = Type.Missing;
                var wkb = Globals.ThisAddIn.Application.ActiveWorkbook;
                int count = wkb.Names.Count;
                if (count != 0)
                {
                    foreach (Name name in wkb.Names)
                    {
                        if (name.Name == rangeName)
                        {
                            string nameValue = name.Value;
                            // A "#REF!" in the value marks a name whose cells have been deleted;
                            // reading RefersToRange on it would fail, so it is skipped.
                            if (!nameValue.Contains("#REF!"))
                            {
                                string rangeValue = name.RefersToRange.Cells.Address[true, true, XlReferenceStyle.xlA1, missing,
                                                                             missing];
                                string wksName = name.RefersToRange.Cells.Worksheet.Name;
                                foreach (_Excel.Worksheet wks in wkb.Worksheets)
                                {
                                    if (wks.Name == wksName)
                                    {
                                        try
                                        {
                                            Range range = wks.Range[rangeValue];
                                            if (!ReferenceEquals(range, null))
                                            {
                                                return (range);
                                            }
                                        }
                                        catch (COMException)
                                        {
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return (null);
        }

        /// <summary>
        /// Gets the application wide named range.
        /// </summary>
        /// <param name="rangeName">Name of the range.</param>
        /// <returns>Range.</returns>
        public static Range GetApplicationWideNamedRange(string rangeName)
        {
            try
            {
                // This works like GetNamedRange, but walks every open workbook in collection order
                // and returns the first match, so a name present in two workbooks resolves to the
                // one that comes first.
                var missing = Type.Missing;
                foreach (Workbook wkb in Globals.ThisAddIn.Application.Workbooks)
                {
                    if (wkb.Names.Count != 0)
                    {
                        foreach (Name name in wkb.Names)
                        {
                            if (name.Name == rangeName)
                            {
                                string nameValue = name.Value;
                                if (!nameValue.Contains("#REF!"))
                                {
                                    string rangeValue = name.RefersToRange.Cells.Address[true, true, XlReferenceStyle.xlA1,
                                                                                 missing,
                                                                                 missing];
                                    string wksName = name.RefersToRange.Cells.Worksheet.Name;
                                    foreach (Worksheet wks in wkb.Worksheets)
                                    {
                                        if (wks.Name == wksName)
                                        {
                                            try
                                            {
                                                Range range = wks.Range[rangeValue];
                                                if (!ReferenceEquals(range, null))
                                                {
                                                    return (range);
                                                }
                                            }
                                            catch (COMException)
                                            {
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return (null);
        }

        /// <summary>
        /// Gets the name of the allocation range from the control id.
        /// </summary>
        /// <param name="controlId">The control id.</param>
        /// <returns>System.String.</returns>
        public static string GetAllocationRangeName(string controlId)
        {
            try
            {
                // The search is ordinal, so the prefix must match case exactly. In a control id
                // built by CreateAllocationRanges it starts at index 31, just after the header
                // name and its separator.
                int start = controlId.IndexOf("BreezeAllocation_", StringComparison.InvariantCulture);
                if (start != -1)
                {
                    // 34 is the 17-character prefix plus the 17-digit timestamp. If fewer
                    // characters follow the prefix, Substring throws ArgumentOutOfRangeException,
                    // which is logged and rethrown like the missing-prefix case.
                    string returnString = controlId.Substring(start, 34);
                    if (!string.IsNullOrEmpty(returnString))
                    {
                        return returnString;
                    }
                }
                // This is reached when the prefix is absent; a null controlId instead fails on
                // IndexOf, and that exception is also logged and rethrown.
                throw new Exception(
                    string.Format("Breeze Excel Allocations - ControlID: {0}, does not contain a Allocation Range.", controlId));
            }
            catch (Exception ex)
            {
                BreezeLogHelper.Error(ex);
                throw;
            }
        }

        /// <summary>
        /// Gets the name of the header range from the control id.
        /// </summary>
        /// <param name="controlId">The control id.</param>
        /// <returns>System.String.</returns>
        public static string GetHeaderRangeName(string controlId)
        {
            try
            {
                // The header name comes first in a control id from CreateAllocationRanges, so this
                // prefix is normally found at index 0.
                int start = controlId.IndexOf("BreezeHeader_", StringComparison.InvariantCulture);
                if (start != -1)
                {
                    // 30 is the 13-character "BreezeHeader_" prefix plus the 17-digit timestamp; a
                    // shorter tail makes Substring throw.
                    string returnString = controlId.Substring(start, 30);
                    if (!string.IsNullOrEmpty(returnString))
                    {
                        return returnString;
                    }
                }
                throw new Exception(
                    string.Format("Breeze Excel Allocations - ControlID: {0}, does not contain a Header Range.", controlId));
            }
            catch (Exception ex)
            {
                BreezeLogHelper.Error(ex);
                throw;
            }
        }

        /// <summary>
        /// Gets the name of the preview range from the control id.
        /// </summary>
        /// <param name="controlId">The control id.</param>
        /// <returns>System.String.</returns>
        public static string GetPreviewRangeName(string controlId)
        {
            try
            {
                // The preview name is the last part of a control id, starting at index 66 (30 + 1
                // + 34 + 1).
                int start = controlId.IndexOf("BreezePreview_", StringComparison.InvariantCulture);
                if (start != -1)
                {
                    // 31 is the 14-character prefix plus the 17-digit timestamp, which reaches
                    // exactly to the end of a 97-character control id.
                    string returnString = controlId.Substring(start, 31);
                    if (!string.IsNullOrEmpty(returnString))
                    {
                        return returnString;
                    }
                }
                throw new Exception(
                    string.Format("Breeze Excel Allocations - ControlID: {0}, does not contain a Preview Range.", controlId));
            }
            catch (Exception ex)
            {
                BreezeLogHelper.Error(ex);
                throw;
            }
        }
    }
}
