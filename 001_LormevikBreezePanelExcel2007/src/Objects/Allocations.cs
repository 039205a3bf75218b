/*
 * Marks worksheet areas by giving three ranges workbook names that share one 17-digit timestamp,
 * and later resolves, navigates to, deletes or clears those names. CreateAllocationRanges resolves
 * each address through GetRangeByAddress, names the ranges and returns the three names joined as
 * one control id. GetHeaderRangeName, GetAllocationRangeName and GetPreviewRangeName cut the
 * single names back out of that id, so Delete and DeleteUnsavedAllocationRanges can find them.
 * GetSelectedRangeAddress and GetAndValidateSelectedAllocationRangeAddress turn the current
 * selection into a sheet-qualified address or a status string, the latter also rejecting overlap
 * with existing allocation names. Most public methods log exceptions through BreezeLogHelper and
 * rethrow them, while the lookup helpers rethrow without logging.
 */
namespace Lormevik.BreezePanel.Excel2007.Objects
{
    #region Using Directives

    using System;
    using System.Runtime.InteropServices;
    using Microsoft.Office.Interop.Excel;
    using Lormevik.BreezePanel.Shared;

    #endregion

    /// <summary>
    ///   CreateAllocationRanges
    /// </summary>
    public class Allocations
    {
        #region Public Methods

        /// <summary>
        /// Returns "BreezeHeader_T_BreezeAllocation_T_BreezePreview_T", where T is the shared
        /// timestamp, or an empty string when any of the three addresses does not resolve.
        /// </summary>
        public static string CreateAllocationRanges(string headerAddress, string allocationAddress, string previewAddress)
        {
            try
            {
                var now = DateTime.Now;
                // This format always yields 17 digits (4+2+2+2+2+2+3, year through milliseconds).
                // The name getters below depend on that fixed length when cutting names out of the
                // combined id.
                var timeString = now.ToString("yyyyMMddHHmmssfff");

                var headerRangeName = "BreezeHeader_" + timeString;
                var allocationRangeName = "BreezeAllocation_" + timeString;
                var previewRangeName = "BreezePreview_" + timeString;

                // Each lookup activates the worksheet on which it resolved its address, so after
                // these three calls the preview range's sheet is the active one.
                var headerRange = GetRangeByAddress(headerAddress);
                var allocationRange = GetRangeByAddress(allocationAddress);
                var previewRange = GetRangeByAddress(previewAddress);

                // Names are assigned only when all three ranges resolved, so a bad address leaves
                // no partial set of names behind.
                if (!ReferenceEquals(headerRange, null) && !ReferenceEquals(allocationRange, null) && !ReferenceEquals(previewRange, null))
                {
                    // Setting Range.Name adds a name to the workbook's Names collection that
                    // refers to this range, and the lookup methods below search for it by exact
                    // text.
                    headerRange.Name = headerRangeName;
                    allocationRange.Name = allocationRangeName;
                    previewRange.Name = previewRangeName;

                    Globals.ThisAddIn.SaveRequired = true;

                    // Return a combination delimited string                
                    // This string is used in the UI component of the breeze excel panel
                    // to determine which radiobutton to select when loading the allocations from downloaded excel

                    return string.Format("{0}_{1}_{2}", headerRangeName,
                                         allocationRangeName,
                                         previewRangeName);
                }

                return string.Empty;
            }
            catch (Exception e)
            {
                BreezeLogHelper.Error(e);
                throw e;
            }
        }

        /// <summary>
        ///   DeleteAllocationRanges
        /// </summary>
        /// <param name = "controlId"></param>
        public static void DeleteUnsavedAllocationRanges(string controlId)
        {
            // Works on every open workbook, and unlike Delete it leaves the add-in's SaveRequired
            // flag unchanged.
            try
            {
                // Each getter throws, logged and rethrown, when controlId lacks its prefix, so all
                // three names must be present before anything is deleted.
                var headerRangeName = GetHeaderRangeName(controlId);
                var allocationRangeName = GetAllocationRangeName(controlId);
                var previewRangeName = GetPreviewRangeName(controlId);

                // Only the allocation name is tested. If no open workbook has it, nothing is
                // deleted, even when header or preview names still exist.
                Microsoft.Office.Interop.Excel.Range nrTest = GetApplicationWideNamedRange(allocationRangeName);
                if (!object.ReferenceEquals(nrTest, null))
                {
                    // Every open workbook is scanned, so matching names are removed wherever they
                    // live, not only in the active workbook.
                    foreach(Workbook item in Globals.ThisAddIn.Application.Workbooks)
                    {   
                        Names xlNames = item.Names;
                        if (xlNames.Count > 0)
                        {
                            var missing = System.Type.Missing;
                            int nameTotals = xlNames.Count;
                            // The Names collection is 1-based and deleting an entry shifts later
                            // indices down. Counting from Count down to 1 keeps each remaining
                            // index valid, whereas counting up would skip the name after each
                            // deletion.
                            for (int b = nameTotals; b > 0; b--)
                            {
                                // A COM error on one name is swallowed so the scan moves on to the
                                // next index instead of aborting the whole deletion.
                                try
                                {
                                    Name name = xlNames.Item(b, Type.Missing, Type.Missing);
                                    string bookName = name.Name;
                                    if (bookName == allocationRangeName)
                                    {
                                        // re-set the ranges target and delete them                                
                                        xlNames.Item(b, missing, missing).Delete();
                                    }
                                    else if (bookName == headerRangeName)
                                    {
                                        // re-set the ranges target and delete them                                
                                        xlNames.Item(b, missing, missing).Delete();
                                    }
                                    else if (bookName == previewRangeName)
                                    {
                                        // re-set the ranges target and delete them                                
                                        xlNames.Item(b, missing, missing).Delete();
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
            catch (Exception e)
            {
                BreezeLogHelper.Error(e);
                throw e;
            }
        }

        /// <summary>
        /// Deletes the three names of one control id, but only from the active workbook.
        /// </summary>
        public static void Delete(string controlId)
        {
            try
            {   
                var headerRangeName = GetHeaderRangeName(controlId);
                var allocationRangeName = GetAllocationRangeName(controlId);
                var previewRangeName = GetPreviewRangeName(controlId);

                // Existence is checked through GetNamedRange, which searches only the active
                // workbook and skips broken names. An allocation name whose target was deleted
                // therefore stops all three deletions.
                Microsoft.Office.Interop.Excel.Range nrTest = GetNamedRange(allocationRangeName);
                if (!object.ReferenceEquals(nrTest, null))
                {
                    Names xlNames = Globals.ThisAddIn.Application.ActiveWorkbook.Names;
                    if (xlNames.Count > 0)
                    {
                        var missing = System.Type.Missing;
                        int nameTotals = xlNames.Count;
                        // Counts down for the same index-shift reason as in
                        // DeleteUnsavedAllocationRanges.
                        for (int b = nameTotals; b > 0; b--)
                        {
                            try
                            {
                                Name name = xlNames.Item(b, Type.Missing, Type.Missing);
                                string bookName = name.Name;
                                if (bookName == allocationRangeName)
                                {
                                    // re-set the ranges target and delete them                                
                                    xlNames.Item(b, missing, missing).Delete();
                                    // SaveRequired is set only when a name is actually removed, so
                                    // a control id with no matching names leaves the flag
                                    // untouched.
                                    Globals.ThisAddIn.SaveRequired = true;
                                }
                                else if (bookName == headerRangeName)
                                {
                                    // re-set the ranges target and delete them                                
                                    xlNames.Item(b, missing, missing).Delete();
                                    Globals.ThisAddIn.SaveRequired = true;
                                }
                                else if (bookName == previewRangeName)
                                {
                                    // re-set the ranges target and delete them                                
                                    xlNames.Item(b, missing, missing).Delete();
                                    Globals.ThisAddIn.SaveRequired = true;
                                }
                            }
                            catch (COMException)
                            {
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                BreezeLogHelper.Error(e);
                throw e;
            }
        }

        /// <summary>
        /// Removes every allocation-related name from the active workbook and then saves it. It
        /// returns true on success and otherwise logs and rethrows.
        /// </summary>
        public static bool Finalize()
        {
            try
            {
                var workbook = Globals.ThisAddIn.Application.ActiveWorkbook;

                // find named ranges in Allocation Details
                Names xlNames = workbook.Names;
                if (xlNames.Count > 0)
                {
                    var missing = System.Type.Missing;

                    int nameTotals = xlNames.Count;
                    for (int b = nameTotals; b > 0; b--)
                    {
                        try
                        {
                            Name name = xlNames.Item(b, Type.Missing, Type.Missing);
                            string bookName = name.Name;

                            // Contains matches the prefix anywhere in the name, so names from
                            // every allocation set are removed whatever their timestamp, as is any
                            // other name that contains one of these words.
                            if (bookName.Contains("BreezeHeader") ||
                                bookName.Contains("BreezeAllocation") ||
                                bookName.Contains("BreezePreview"))
                            {
                                // re-set the ranges target and delete them
                                xlNames.Item(b, missing, missing).Delete();
                            }
                        }
                        catch (COMException)
                        {
                        }
                    }
                }

                // The save happens even when no names were removed.
                Globals.ThisAddIn.Application.ActiveWorkbook.Save();

                return true;
            }
            catch (Exception e)
            {
                BreezeLogHelper.Error(e);
                throw e;
            }
        }

        /// <summary>
        /// Returns "&lt;formatted sheet name&gt;!&lt;absolute A1 address&gt;" for the exactly
        /// matching name in the active workbook, or an empty string when none matches.
        /// </summary>
        public static string GetRangeAddress(string rangeName)
        {
            try
            {
                var missing = System.Type.Missing;
                var workbook = Globals.ThisAddIn.Application.ActiveWorkbook;

                var xlNameCount = workbook.Names.Count;
                if (xlNameCount != 0)
                {
                    foreach (Name name in workbook.Names)
                    {
                        if (name.Name == rangeName)
                        {
                            var xlValue = name.Value;
                            // Names whose value holds the broken-reference text "#REF!"
                            // are skipped, so their RefersToRange is never read and the method
                            // falls through to an empty result.
                            if (!xlValue.Contains("#REF!"))
                            {
                                // get the address of the range
                                var xlAddress = name.RefersToRange.Cells.get_Address(true, true, XlReferenceStyle.xlA1, missing, missing);
                                var xlSheetName = name.RefersToRange.Cells.Worksheet.Name;

                                // iterate through all the worksheets in the selected work book
                                foreach (Worksheet worksheet in workbook.Worksheets)
                                {
                                    // find the sheet where the name range address points to
                                    if (worksheet.Name == xlSheetName)
                                    {                                        
                                        var formattedSheetName = BreezeUtil.FormatWorksheetName(xlSheetName);


                                        try
                                        {
                                            var range = worksheet.get_Range(xlAddress, missing);
                                            if (!ReferenceEquals(range, null))
                                            {
                                                return string.Format("{0}{1}{2}", formattedSheetName, "!", xlAddress);
                                            }
                                        }
                                        catch (COMException) { }

                                        // Reached only when get_Range failed on the matching
                                        // sheet. Because it is thrown inside the outer try, it is
                                        // logged and rethrown like any other error.
                                        throw new Exception(string.Format("Could not find range for allocation range address: {0}", xlAddress));
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                BreezeLogHelper.Error(e);
                throw e;
            }

            return string.Empty;
        }

        /// <summary>
        /// Order of checks: a non-empty validator result is returned first, then the cell limit,
        /// and only then the sheet-qualified address of the selection.
        /// </summary>
        public static string GetSelectedRangeAddress(int limitRange, bool isHeaderRange)
        {
            try
            {
                var selection = Globals.ThisAddIn.Application.ActiveWindow.RangeSelection;
                var activeWorksheet = (Worksheet)Globals.ThisAddIn.Application.ActiveWorkbook.ActiveSheet;

                var missing = System.Type.Missing;
                if (!ReferenceEquals(selection, null))
                {
                    // An empty string from the validator means the selection passed, and any other
                    // result is handed back to the caller in place of an address.
                    var rangeAddress = BreezeUtil.ValidateRangeAddress(selection.get_Address(true, true, XlReferenceStyle.xlA1, missing, missing));
                    if (isHeaderRange)
                    {
                        // For a header range the header validator's result replaces the general
                        // one, so only the header check decides whether the selection is accepted.
                        rangeAddress = BreezeUtil.ValidateHeaderRangeAddress(selection.get_Address(true, true, XlReferenceStyle.xlA1, missing, missing));
                    }
                    
                    if (rangeAddress != string.Empty)
                    {
                        return rangeAddress;
                    }

                    // A limitRange of zero or less turns the cap off. With limitRange 100, a
                    // 120-cell selection returns "LimitExceeds", while 100 cells pass.
                    if (selection.Cells.Count > limitRange && limitRange > 0)
                    {
                       return "LimitExceeds";                        
                    }

                    // The sheet part comes from the active worksheet, which matches the selection
                    // because RangeSelection belongs to the active window.
                    var formatWorksheetName = BreezeUtil.FormatWorksheetName(activeWorksheet.Name);
                    //// return range with valid workbook access
                    return string.Format("{0}{1}{2}", formatWorksheetName, "!", selection.get_Address(true, true, XlReferenceStyle.xlA1, missing, missing));
                }


                // Reached only when the window has no range selection.
                return string.Empty;
            }
            catch (Exception e)
            {
                BreezeLogHelper.Error(e);
                throw e;
            }
        }

        /// <summary>
        ///   GetSelectedRangeAddress
        /// </summary>
        /// <returns>
        ///   RetRange
        /// </returns>
        public static string GetAndValidateSelectedAllocationRangeAddress(int limitRange)
        {
            // Same validation and limit as GetSelectedRangeAddress without the header check, plus
            // a rejection of selections that overlap any existing allocation name in the active
            // workbook.
            try
            {
                var activeWorkbook = Globals.ThisAddIn.Application.ActiveWorkbook;
                var activeWorksheet = (Worksheet)Globals.ThisAddIn.Application.ActiveWorkbook.ActiveSheet;
                var selection = Globals.ThisAddIn.Application.ActiveWindow.RangeSelection;

                var missing = System.Type.Missing;

                Names xlNames = activeWorkbook.Names;
                var worksheetName = activeWorksheet.Name;

                // Unlike GetSelectedRangeAddress, selection is not null-checked here, so a missing
                // selection surfaces as an exception that is logged and rethrown.
                var rangeAddress = BreezeUtil.ValidateRangeAddress(selection.get_Address(true, true, XlReferenceStyle.xlA1, missing, missing));
                if (rangeAddress != string.Empty)
                {
                    return rangeAddress;
                }

                if (selection.Cells.Count > limitRange && limitRange > 0)
                {
                    return "LimitExceeds";
                }

                worksheetName = BreezeUtil.FormatWorksheetName(worksheetName);

                //// return range with valid workbook access
                var retRange = string.Format("{0}{1}{2}", worksheetName, "!", selection.get_Address(true, true, XlReferenceStyle.xlA1, missing, missing));

                if (xlNames.Count > 0)
                {
                    foreach (Name breezeName in xlNames)
                    {
                        if (!ReferenceEquals(null, breezeName.Name))
                        {
                            // Only allocation names are compared. Header and preview names are not
                            // checked for overlap.
                            if (breezeName.Name.Contains("BreezeAllocation_"))
                            {
                                // get the Range by address, this way we can see if the selected range
                                // is the same as the range in the name
                                Microsoft.Office.Interop.Excel.Range range = GetNamedRange(breezeName.Name);
                                if (!ReferenceEquals(range, null))
                                {
                                    // check worksheet names also, in case the rangeaddress is the same
                                    // but the worksheet is different
                                    if (selection.Worksheet.Name == range.Worksheet.Name)
                                    {
                                        // see if the selected range is contained anywhere in the breeze names
                                        // if it is report an error.
                                        Microsoft.Office.Interop.Excel.Range xlIsect = Globals.ThisAddIn.Application.Intersect(breezeName.RefersToRange, selection,
                                            missing, missing, missing, missing, missing, missing, missing,
                                            missing, missing, missing, missing, missing, missing, missing,
                                            missing, missing, missing, missing, missing, missing, missing,
                                            missing, missing, missing, missing, missing, missing, missing);
                                        // Intersect returns null when the ranges share no cells.
                                        // On overlap, the shared cells are selected so the user
                                        // sees the conflict: a selection A1:C3 against an
                                        // allocation B2:D4 selects B2:C3 and returns
                                        // "AlreadyExists".
                                        if (!ReferenceEquals(xlIsect, null))
                                        {
                                            xlIsect.Select();
                                            return "AlreadyExists";
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                return retRange;
            }
            catch (Exception e)
            {
                BreezeLogHelper.Error(e);
                throw e;
            }
        }

        /// <summary>
        ///   SelectNamedRange
        /// </summary>
        /// <param name = "rangeAddress"></param>
        public static Microsoft.Office.Interop.Excel.Range GetRangeByAddress(string rangeAddress)
        {
            var xlWorkbook = Globals.ThisAddIn.Application.ActiveWorkbook;
            var missing = System.Type.Missing;

            try
            {
                foreach (Worksheet ws in xlWorkbook.Worksheets)
                {
                    if (!ReferenceEquals(ws, null))
                    {
                        // A COM error means this sheet rejected the address, and the next sheet is
                        // tried.
                        try
                        {
                            var xlRange = ws.get_Range(rangeAddress, missing);
                            if (!ReferenceEquals(xlRange, null))
                            {
                                // Activation lets a caller select the returned range right away.
                                // Callers such as CreateAllocationRanges change the active sheet
                                // as a result.
                                ws.Activate();

                                return xlRange;
                            }
                        }
                        catch (COMException) { }
                    }
                }
            }
            catch (Exception e)
            {
                throw e;
            }

            // Null only when no worksheet accepted the address.
            return null;
        }

        /// <summary>
        ///   SelectNamedRange
        /// </summary>
        /// <param name = "rangeAddress"></param>
        public static void SelectRangeByAddress(string rangeAddress)
        {
            try
            {
                // GetRangeByAddress has already activated the range's sheet, so Select runs on the
                // active sheet.
                var xlRange = GetRangeByAddress(rangeAddress);

                if (!ReferenceEquals(xlRange, null))
                {
                    xlRange.Select();
                }
                else
                {
                    // Thrown inside the try, so a failed lookup is logged and rethrown like any
                    // other error.
                    throw new Exception(string.Format("Could not navigate to range with address: {0}", rangeAddress));
                }
            }
            catch (Exception e)
            {
                BreezeLogHelper.Error(e);
                throw e;
            }
        }

        public static void NavigateAllocationRange(string tag)
        {
            try
            {
                var missing = System.Type.Missing;
                // find the range
                var xlRange = GetNamedRange(tag);
                if (!ReferenceEquals(xlRange, null))
                {
                    // Selecting the worksheet first makes it active, since Excel can select a
                    // range only on the active sheet.
                    xlRange.Worksheet.Select(missing);
                    xlRange.Select();
                }
                else
                {
                    throw new Exception(string.Format("NavigateAllocationRange: AllocationRange with ControlID: {0} could not be found.", tag));
                }
            }
            catch (Exception e)
            {
                BreezeLogHelper.Error(e);
                throw e;
            }            
        }

        /// <summary>
        /// Returns the range for the first name in the active workbook that equals rangeName
        /// exactly. It returns null when the name is missing, broken, or its address cannot be
        /// resolved on its sheet.
        /// </summary>
        public static Microsoft.Office.Interop.Excel.Range GetNamedRange(string rangeName)
        {
            try
            {
                var missing = System.Type.Missing;
                var workbook = Globals.ThisAddIn.Application.ActiveWorkbook;

                var xlNameCount = workbook.Names.Count;
                if (xlNameCount != 0)
                {
                    foreach (Name name in workbook.Names)
                    {
                        if (name.Name == rangeName)
                        {
                            var xlValue = name.Value;
                            if (!xlValue.Contains("#REF!"))
                            {
                                // get the address of the range
                                var xlAddress = name.RefersToRange.Cells.get_Address(true, true, XlReferenceStyle.xlA1, missing, missing);
                                var xlSheetName = name.RefersToRange.Cells.Worksheet.Name;

                                // iterate through all the worksheets in the selected work book
                                foreach (Worksheet worksheet in workbook.Worksheets)
                                {
                                    // find the sheet where the name range address points to
                                    if (worksheet.Name == xlSheetName)
                                    {                                        
                                        // A COM error from get_Range is ignored and the search
                                        // carries on with the remaining sheets and names.
                                        try
                                        {
                                            var range = worksheet.get_Range(xlAddress, missing);
                                            if (!ReferenceEquals(range, null))
                                            {
                                                return range;
                                            }
                                        }
                                        catch (COMException) { }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                throw e;
            }

            return null;
        }

        /// <summary>
        /// Same lookup as GetNamedRange, but across every open workbook in collection order, so the
        /// first workbook holding the name wins.
        /// </summary>
        public static Microsoft.Office.Interop.Excel.Range GetApplicationWideNamedRange(string rangeName)
        {
            try
            {
                var missing = System.Type.Missing;
                
                foreach (Workbook workBook in Globals.ThisAddIn.Application.Workbooks)
                {
                    if (workBook.Names.Count > 0)
                    {
                        foreach (Name name in workBook.Names)
                        {
                            if (name.Name == rangeName)
                            {
                                var xlValue = name.Value;
                                if (!xlValue.Contains("#REF!"))
                                {
                                    // get the address of the range
                                    var xlAddress = name.RefersToRange.Cells.get_Address(true, true, XlReferenceStyle.xlA1, missing, missing);
                                    var xlSheetName = name.RefersToRange.Cells.Worksheet.Name;

                                    // iterate through all the worksheets in the selected work book
                                    foreach (Worksheet worksheet in workBook.Worksheets)
                                    {
                                        // find the sheet where the name range address points to
                                        if (worksheet.Name == xlSheetName)
                                        {
                                            try
                                            {
                                                var range = worksheet.get_Range(xlAddress, missing);
                                                if (!ReferenceEquals(range, null))
                                                {
                                                    return range;
                                                }
                                            }
                                            catch (COMException) { }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                throw e;
            }

            return null;
        }

        // Allocation Ranges
        public static string GetAllocationRangeName(string controlId)
        {
            try
            {
                // The prefix may sit anywhere in controlId, so the name is cut out of the combined
                // id from CreateAllocationRanges.
                var startIndex = controlId.IndexOf("BreezeAllocation_", StringComparison.InvariantCulture);

                // 17 will be the lengh of the timestamp
                if (startIndex != -1)
                {
                    // 34 is the 17-character "BreezeAllocation_" plus 17 timestamp digits. If
                    // fewer than 34 characters follow the prefix, Substring throws
                    // ArgumentOutOfRangeException, which is logged and rethrown like the
                    // missing-prefix exception.
                    var ret = controlId.Substring(startIndex, 34);
                    if (!string.IsNullOrEmpty(ret))
                    {
                        return ret;
                    }
                }

                // Reached when the prefix does not occur in controlId.
                throw new Exception(string.Format("Breeze Excel Allocations - ControlID: {0}, does not contain a Allocation Range.", controlId));
            }
            catch (Exception e)
            {
                BreezeLogHelper.Error(e);
                throw e;
            }
        }

        public static string GetHeaderRangeName(string controlId)
        {
            try
            {
                var startIndex = controlId.IndexOf("BreezeHeader_", StringComparison.InvariantCulture);

                // 17 will be the lengh of the timestamp
                if (startIndex != -1)
                {
                    // 30 is the 13-character "BreezeHeader_" plus 17 timestamp digits.
                    var ret = controlId.Substring(startIndex, 30);
                    if (!string.IsNullOrEmpty(ret))
                    {
                        return ret;
                    }
                }

                throw new Exception(string.Format("Breeze Excel Allocations - ControlID: {0}, does not contain a Header Range.", controlId));
            }
            catch (Exception e)
            {
                BreezeLogHelper.Error(e);
                throw e;
            }
        }

        public static string GetPreviewRangeName(string controlId)
        {
            try
            {
                var startIndex = controlId.IndexOf("BreezePreview_", StringComparison.InvariantCulture);

                // 17 will be the lengh of the timestamp
                if (startIndex != -1)
                {
                    // 31 is the 14-character "BreezePreview_" plus 17 timestamp digits.
                    var ret = controlId.Substring(startIndex, 31);
                    if (!string.IsNullOrEmpty(ret))
                    {
                        return ret;
                    }
                }

                throw new Exception(string.Format("Breeze Excel Allocations - ControlID: {0}, does not contain a Preview Range.", controlId));
            }
            catch (Exception e)
            {
                BreezeLogHelper.Error(e);
                throw e;
            }
        }

        #endregion
    }
}
