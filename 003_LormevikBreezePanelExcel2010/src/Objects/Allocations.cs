/*
 * Manages Excel workbook names that tag three ranges of one allocation: a header, an allocation
 * and a preview range. CreateAllocationRanges names the ranges with a shared millisecond stamp and
 * returns the three names joined by underscores. That string is the control id the other methods
 * take, and GetHeaderRangeName, GetAllocationRangeName and GetPreviewRangeName cut the names back
 * out of it. The lookup helpers resolve a name to a live Range by re-reading its absolute address
 * on its owning sheet, skipping names whose value holds #REF!. Delete,
 * DeleteUnsavedAllocationRanges and Finalize remove names by walking the Names collection from its
 * last index down, and most members read the active workbook, so results depend on which workbook
 * and sheet are active.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using Microsoft.Office.Tools.Excel;
using Microsoft.Office.Interop.Excel;
using Lormevik.BreezePanel.Shared;

namespace Lormevik.BreezePanel.Excel2010.Objects
{
    public class Allocations
    {
        /// <summary>
        /// Creates a set ranges named BreezeHeader, BreezeAllocation, and BreezePreview and assigns their respective address
        /// </summary>
        /// <param name="headerAddress"></param>
        /// <param name="allocationAddress"></param>
        /// <param name="previewAddress"></param>
        public static string CreateAllocationRanges(String headerAddress, String allocationAddress, string previewAddress)
        {
            // Each address is resolved by GetRangeByAddress, which activates the sheet it finds
            // the range on, so after this call the sheet holding the preview range is active.
            // Returns the control id, or an empty string with no names assigned when any of the
            // three addresses fails to resolve.
            try
            {
                //get unique tags based on time stamp
                DateTime date = DateTime.Now;
                // The stamp is always 17 digits (4 for the year, 2 each for month, day, hour,
                // minute and second, then 3 for milliseconds), so every tag has a fixed length
                // that the name getters below depend on.
                string stamp = date.ToString("yyyyMMddHHmmssfff");
                var headerTag = "BreezeHeader_" + stamp;
                var allocationTag = "BreezeAllocation_" + stamp;
                var previewTag = "BreezePreview_" + stamp;

                //get ranges
                Range headerRange = GetRangeByAddress(headerAddress);
                Range allocationRange = GetRangeByAddress(allocationAddress);
                Range previewRange = GetRangeByAddress(previewAddress);

                //cannot alter ranges, may return null so we will do null check, otherwise name it
                if (!ReferenceEquals(headerRange, null) &&
                    !ReferenceEquals(allocationRange, null) &&
                    !ReferenceEquals(previewRange, null))
                {
                    //assign allocation and header names and address
                    headerRange.Name = headerTag;
                    allocationRange.Name = allocationTag;
                    previewRange.Name = previewTag;

                    // SaveRequired is set only when all three names were assigned.
                    Globals.ThisAddIn.SaveRequired = true;

                    // The result has the form BreezeHeader_S_BreezeAllocation_S_BreezePreview_S
                    // with the same stamp S three times, and the name getters search it for each
                    // prefix.
                    return (String.Format("{0}_{1}_{2}", headerTag, allocationTag, previewTag));
                }
                else
                {
                    return string.Empty;
                }
            }
            catch (Exception ex)
            {
                // Failures are logged and then rethrown to the caller, as in most members of this
                // class.
                BreezeLogHelper.Error(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Deletes an unsaved allocation, header, and preview range.
        /// </summary>
        public static void DeleteUnsavedAllocationRanges(string controlId)
        {
            // Unlike Delete, this checks for the allocation name across every open workbook,
            // removes matching names from all of them and leaves SaveRequired unchanged. Nothing
            // is deleted, header and preview names included, unless the allocation name still
            // resolves to a live range in some workbook.
            try
            {
                // Each getter throws if its prefix is missing from the control id, which ends the
                // call before any name is removed.
                string headerName = GetHeaderRangeName(controlId);
                string allocationName = GetAllocationRangeName(controlId);
                string previewName = GetPreviewRangeName(controlId);
                
                Range namedRange = GetApplicationWideNamedRange(allocationName);
                
                if (!ReferenceEquals(namedRange, null))
                {
                    foreach (Microsoft.Office.Interop.Excel.Workbook workbook in Globals.ThisAddIn.Application.Workbooks)
                    {
                        Microsoft.Office.Interop.Excel.Names names = workbook.Names;
                        if (names.Count > 0)
                        {
                            object parameterMissing = Type.Missing;
                            int namesCount = names.Count;
                            // Names is 1-based and deleting an item shifts the later ones down, so
                            // walking from Count to 1 keeps the indexes not yet visited valid:
                            // with three names, deleting index 3 and then index 2 leaves index 1
                            // in place.
                            for (int i = namesCount; i > 0; i--)
                            {
                                // A COM error on one name is ignored so the remaining names are
                                // still checked.
                                try
                                {
                                    var name = names.Item(i, Type.Missing, Type.Missing);
                                    var nameString = name.Name;
                                    
                                    //check if the range name is the same as the xControlID, 
                                    //if yes, delete the range name
                                    if (nameString == allocationName)
                                    {
                                        names.Item(i, parameterMissing, parameterMissing).Delete();
                                    }
                                    else if (nameString == headerName)
                                    {
                                        names.Item(i, parameterMissing, parameterMissing).Delete();
                                    }
                                    else if (nameString == previewName)
                                    {
                                        names.Item(i, parameterMissing, parameterMissing).Delete();
                                    }
                                    //otherwise, do nothing and continue looping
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
                throw ex;
            }
        }

        /// <summary>
        /// Deletes an allocation, header, and preview range.
        /// </summary>
        public static void Delete(string controlId)
        {
            // Works on the active workbook only and needs the allocation name to resolve through
            // GetNamedRange there. SaveRequired is set once for each name actually removed.
            try
            {
                string headerName = GetHeaderRangeName(controlId);
                string allocationName = GetAllocationRangeName(controlId);
                string previewName = GetPreviewRangeName(controlId);

                Range namedRange = GetNamedRange(allocationName);

                if (!ReferenceEquals(namedRange, null))
                {
                    Microsoft.Office.Interop.Excel.Workbook workbook = Globals.ThisAddIn.Application.ActiveWorkbook;
                    Microsoft.Office.Interop.Excel.Names names = workbook.Names;

                    if (names.Count > 0)
                    {
                        object parameterMissing = Type.Missing;
                        int namesCount = names.Count;
                        for (int i = namesCount; i > 0; i--)
                        {
                            try
                            {
                                var name = names.Item(i, Type.Missing, Type.Missing);
                                var nameString = name.Name;

                                //check if the range name is the same as the xControlID, 
                                if (nameString == allocationName)
                                {
                                    //if yes, delete the range name
                                    names.Item(i, parameterMissing, parameterMissing).Delete();
                                    Globals.ThisAddIn.SaveRequired = true;
                                }
                                else if (nameString == headerName)
                                {
                                    //if yes, delete the range name
                                    names.Item(i, parameterMissing, parameterMissing).Delete();
                                    Globals.ThisAddIn.SaveRequired = true;
                                }
                                else if (nameString == previewName)
                                {
                                    //if yes, delete the range name
                                    names.Item(i, parameterMissing, parameterMissing).Delete();
                                    Globals.ThisAddIn.SaveRequired = true;
                                }
                                //otherwise, do nothing and continue looping
                            }
                            catch (COMException)
                            {
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                BreezeLogHelper.Error(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Removes all allocation, header, and preview range names and saves the active workbook.
        /// </summary>
        public static bool Finalize()
        {
            // Removes names in the active workbook whose text contains one of the three prefixes
            // anywhere, not only at the start, skipping any that raise a COM error, and then saves
            // the workbook. It returns true on success and otherwise throws, so it never returns
            // false.
            try
            {
                Microsoft.Office.Interop.Excel.Workbook workbook = Globals.ThisAddIn.Application.ActiveWorkbook;
                Microsoft.Office.Interop.Excel.Names names = workbook.Names;

                if (names.Count > 0)
                {
                    object parameterMissing = Type.Missing;
                    int namesCount = names.Count;
                    // Walks backward for the same index-shifting reason as in
                    // DeleteUnsavedAllocationRanges.
                    for (int i = namesCount; i > 0; i--)
                    {
                        try
                        {
                            var name = names.Item(i, Type.Missing, Type.Missing);
                            var nameString = name.Name;

                            //check if the range name is one of the add-in's range names
                            if (nameString.Contains("BreezeHeader"))
                            {
                                //if yes, delete the range name
                                names.Item(i, parameterMissing, parameterMissing).Delete();
                            }
                            else if (nameString.Contains("BreezeAllocation"))
                            {
                                //if yes, delete the range name
                                names.Item(i, parameterMissing, parameterMissing).Delete();
                            }
                            else if (nameString.Contains("BreezePreview"))
                            {
                                //if yes, delete the range name
                                names.Item(i, parameterMissing, parameterMissing).Delete();
                            }
                            //otherwise, do nothing and continue looping
                        }
                        catch (COMException)
                        {
                        }
                    }
                }

                ((_Workbook)Globals.ThisAddIn.Application.ActiveWorkbook).Save();

                return true;
            }
            catch (Exception ex)
            {
                BreezeLogHelper.Error(ex);
                throw ex;
            }

        }

        /// <summary>
        /// Return the invariat cell reference/address for the named xNamedRange, both (False) indicates relative address.
        /// </summary>
        /// <param name="rangeName"></param>
        /// <returns></returns>
        public static String GetRangeAddress(string rangeName)
        {
            // Returns an empty string when no name in the active workbook matches or every match
            // holds #REF!. For the first live match it returns the formatted sheet name, an
            // exclamation mark and the address in Excel's default absolute A1 form, for example a
            // range B2 to D5 gives !$B$2:$D$5 after the sheet name.
            try
            {
                object missing = Type.Missing;
                Microsoft.Office.Interop.Excel.Workbook workbook = Globals.ThisAddIn.Application.ActiveWorkbook;
                int namesCount = workbook.Names.Count;
                if (namesCount != 0)
                {
                    foreach (Microsoft.Office.Interop.Excel.Name name in workbook.Names)
                    {
                        if (name.Name == rangeName)
                        {
                            // A name whose target was deleted holds #REF! in its value. Calling
                            // RefersToRange on it would throw, so it is skipped.
                            if (!name.Value.Contains("#REF!"))
                            {
                                // Passing true, true asks for absolute rows and columns, such as
                                // $B$2:$D$5, which is then looked up again on the owning sheet.
                                String address = name.RefersToRange.Cells.get_Address(true, true, XlReferenceStyle.xlA1, missing, missing);
                                // get the owner worksheet for the range
                                String wsname = name.RefersToRange.Cells.Worksheet.Name;
                                foreach (Microsoft.Office.Interop.Excel.Worksheet sh in workbook.Worksheets)
                                {
                                    if (sh.Name == wsname)
                                    {
                                        string formattedSheetName = BreezeUtil.FormatWorksheetName(wsname);
                                        try
                                        {
                                            //fore some reason excel returns duplicate names for ranges.
                                            //So if we get the range by the excel address, we would get the selected range but with the wrong name.
                                            Range range = sh.get_Range(address);
                                            if (!ReferenceEquals(range, null))
                                                return (String.Format("{0}{1}{2}", formattedSheetName, "!", range.get_Address(Missing.Value,
                                                    Missing.Value, XlReferenceStyle.xlA1, Missing.Value, Missing.Value)));
                                        }
                                        catch (COMException)
                                        {

                                        }

                                        // Reached when rebuilding the range fails or yields null.
                                        // The exception is caught below, logged and rethrown, so a
                                        // broken match ends the search instead of moving on to
                                        // other names.
                                        throw new System.Exception(String.Format("Could not find range for allocation range address: {0}", address));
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
                throw ex;
            }

            return string.Empty;
        }

        /// <summary>
        /// Gets the active range
        /// </summary>
        /// <param name="limitRange">a limitation on the range of selected cells, zero means no limits</param>
        /// <param name="isHeaderRange"></param>
        /// <returns></returns>
        public static String GetSelectedRangeAddress(int limitRange = 0, bool isHeaderRange = false)
        {
            // The result is one of three kinds: any non-empty text the validator returns, the
            // marker LimitExceeds, or the sheet-qualified selection address. An empty string means
            // no selection was available.
            try
            {
                // RangeSelection gives the selected cells even when a drawing object is selected
                // in the window.
                Range rangeSelected = Globals.ThisAddIn.Application.ActiveWindow.RangeSelection;
                Microsoft.Office.Interop.Excel.Worksheet activeWorkSheet =
                    (Microsoft.Office.Interop.Excel.Worksheet)Globals.ThisAddIn.Application.ActiveWorkbook.ActiveSheet;

                if (!ReferenceEquals(rangeSelected, null))
                {
                    String rangeAddress = BreezeUtil.ValidateRangeAddress(rangeSelected.get_Address(Missing.Value,
                        Missing.Value, XlReferenceStyle.xlA1, Missing.Value, Missing.Value));

                    // For a header range the header validator's result replaces the general one,
                    // so only the header rules decide what is returned.
                    if (isHeaderRange)
                        rangeAddress = BreezeUtil.ValidateHeaderRangeAddress(rangeSelected.get_Address(Missing.Value,
                            Missing.Value, XlReferenceStyle.xlA1, Missing.Value, Missing.Value));

                    if (rangeAddress != String.Empty)
                        return rangeAddress;

                    // A limitRange of zero or less disables the check. With limitRange 10 and a 3
                    // by 4 selection, 12 cells exceed it and LimitExceeds is returned; validation
                    // always runs before this test.
                    if (rangeSelected.Cells.Count > limitRange && limitRange > 0)
                        return "LimitExceeds";

                    string formattedSheetName = BreezeUtil.FormatWorksheetName(activeWorkSheet.Name);
                    return (String.Format("{0}{1}{2}", formattedSheetName, "!", rangeSelected.get_Address(Missing.Value,
                        Missing.Value, XlReferenceStyle.xlA1, Missing.Value, Missing.Value)));
                }
                else
                {
                    return string.Empty;
                }
            }
            catch (Exception ex)
            {
                BreezeLogHelper.Error(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Validates the current selection like GetSelectedRangeAddress, then returns AlreadyExists
        /// when it overlaps any live allocation range on the same sheet of the active workbook,
        /// after selecting the overlapping cells. Otherwise it returns the sheet-qualified
        /// selection address. The overlap test runs only after validation and the limit check pass.
        /// </summary>
        public static String GetAndValidateSelectedAllocationRangeAddress(int limitRange = 0)
        {
            try
            {
                Microsoft.Office.Interop.Excel.Workbook workbook = Globals.ThisAddIn.Application.ActiveWorkbook;
                Microsoft.Office.Interop.Excel.Worksheet activeWorkSheet =
                    (Microsoft.Office.Interop.Excel.Worksheet)Globals.ThisAddIn.Application.ActiveWorkbook.ActiveSheet;
                Range rangeSelected = Globals.ThisAddIn.Application.ActiveWindow.RangeSelection;
                Microsoft.Office.Interop.Excel.Names names = workbook.Names;

                string workSheetName = activeWorkSheet.Name;

                //validate the range
                string rangeAddress = BreezeUtil.ValidateRangeAddress(rangeSelected.get_Address(Missing.Value,
                        Missing.Value, XlReferenceStyle.xlA1, Missing.Value, Missing.Value));

                if (rangeAddress != String.Empty)
                    return rangeAddress;

                if (rangeSelected.Cells.Count > limitRange && limitRange > 0)
                    return "LimitExceeds";

                workSheetName = BreezeUtil.FormatWorksheetName(workSheetName);
                string rangeBaseName = (String.Format("{0}{1}{2}", workSheetName, "!", rangeSelected.get_Address(Missing.Value,
                            Missing.Value, XlReferenceStyle.xlA1, Missing.Value, Missing.Value)));

                //enter existing ranges, detect key with the word BreezeAllocation_
                if (names.Count > 0)
                {
                    foreach (Microsoft.Office.Interop.Excel.Name name in names)
                    {
                        if (ReferenceEquals(name.Name, null)) continue;

                        // Only allocation names are checked, so a selection overlapping only a
                        // header or preview range is not reported.
                        if (name.Name.Contains("BreezeAllocation_"))
                        {
                            // GetNamedRange returns null for names holding #REF! or failing to
                            // resolve, so such names are skipped here.
                            Range namedRange = GetNamedRange(name.Name);

                            if (!ReferenceEquals(namedRange, null))
                            {
                                //and only if both cells are from the same worksheet
                                if (rangeSelected.Worksheet.Name == namedRange.Worksheet.Name)
                                {
                                    //this looks for an intersection to check if the selected region has been allocated or not
                                    //get the resulting range
                                    Range intersectedRange = Globals.ThisAddIn.Application.Intersect(name.RefersToRange, rangeSelected, Missing.Value, Missing.Value,
                                        Missing.Value, Missing.Value, Missing.Value, Missing.Value,
                                        Missing.Value, Missing.Value, Missing.Value, Missing.Value,
                                        Missing.Value, Missing.Value, Missing.Value, Missing.Value,
                                        Missing.Value, Missing.Value, Missing.Value, Missing.Value,
                                        Missing.Value, Missing.Value, Missing.Value, Missing.Value,
                                        Missing.Value, Missing.Value, Missing.Value, Missing.Value,
                                        Missing.Value, Missing.Value);

                                    // Intersect takes two required ranges and 28 optional ones,
                                    // filled here with Missing, and returns null when the ranges
                                    // share no cell. Selecting the overlap shows the user which
                                    // cells are already allocated.
                                    if (!ReferenceEquals(intersectedRange, null))
                                    {
                                        intersectedRange.Select();
                                        return "AlreadyExists";
                                    }
                                }
                            }
                        }
                    }
                }

                return rangeBaseName;
            }
            catch (Exception ex)
            {
                BreezeLogHelper.Error(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Tries the address on each worksheet of the active workbook in order and returns the
        /// first range that resolves, activating its sheet as a side effect. A COM error on a sheet
        /// moves on to the next, and null means no sheet accepted the address; other errors are
        /// rethrown without logging.
        /// </summary>
        public static Range GetRangeByAddress(string rangeAddress)
        {
            try
            {
                Microsoft.Office.Interop.Excel.Workbook workbook = Globals.ThisAddIn.Application.ActiveWorkbook;

                foreach (Microsoft.Office.Interop.Excel.Worksheet sheet in workbook.Worksheets)
                {
                    if (!ReferenceEquals(sheet, null))
                    {
                        try
                        {
                            Range usedRange = sheet.get_Range(rangeAddress, Missing.Value);

                            if (!ReferenceEquals(usedRange, null))
                            {
                                // activate the sheet
                                sheet.Activate();

                                return usedRange;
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

            return null;
        }

        /// <summary>
        /// Selects an invariant range based on the range's address.
        /// </summary>
        /// <param name="rangeAddress"></param>
        public static void SelectRangeByAddress(string rangeAddress)
        {
            // Select on a range works only on the active sheet, and GetRangeByAddress has already
            // activated the range's sheet before Select runs. A null result becomes an exception
            // that is logged and rethrown.
            try
            {
                Range range = GetRangeByAddress(rangeAddress);

                if (!ReferenceEquals(range, null))
                    range.Select();
                else
                    throw new System.Exception(String.Format("Could not navigate to range with address: {0}", rangeAddress));
            }
            catch (Exception ex)
            {
                BreezeLogHelper.Error(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Looks the tag up as a name in the active workbook. The worksheet is selected before the
        /// range because selecting a range on an inactive sheet fails.
        /// </summary>
        public static void NavigateAllocationRange(string tag)
        {
            try
            {
                Range namedRange = GetNamedRange(tag);

                if (!ReferenceEquals(namedRange, null))
                {
                    //select the sheet and range the user wants to navigate to
                    namedRange.Worksheet.Select(Missing.Value);
                    namedRange.Select();
                }
                else
                {
                    throw new System.Exception(String.Format("NavigateAllocationRange: AllocationRange with ControlID: {0} could not be found.", tag));
                }
            }
            catch (Exception ex)
            {
                BreezeLogHelper.Error(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Resolves a name in the active workbook to a Range rebuilt from its absolute address on
        /// the sheet that owns it. Returns null when the name is absent, holds #REF!, or cannot be
        /// rebuilt on its sheet, and Delete, NavigateAllocationRange and
        /// GetAndValidateSelectedAllocationRangeAddress each branch on that null. Other errors are
        /// rethrown without logging.
        /// </summary>
        public static Range GetNamedRange(String rangeName)
        {
            object missing = Type.Missing;
            try
            {
                var workbook = Globals.ThisAddIn.Application.ActiveWorkbook;
                int namesCount = workbook.Names.Count;
                if (namesCount != 0)
                {
                    foreach (Microsoft.Office.Interop.Excel.Name name in workbook.Names)
                    {
                        if (name.Name == rangeName)
                        {
                            if (!name.Value.Contains("#REF!"))
                            {
                                String address = name.RefersToRange.Cells.get_Address(true, true, XlReferenceStyle.xlA1, missing, missing);

                                // get the owner worksheet for the range
                                var wsName = name.RefersToRange.Cells.Worksheet.Name;
                                foreach (Microsoft.Office.Interop.Excel.Worksheet worksheet in workbook.Worksheets)
                                {
                                    if (worksheet.Name == wsName)
                                    {
                                        try
                                        {
                                            //fore some reason excel returns duplicate names for ranges.
                                            //So if we get the range by the excel address, we would get the selected range but with the wrong name.
                                            Range range = worksheet.get_Range(address);
                                            if (!ReferenceEquals(range, null))
                                                return range;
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

            return null;
        }

        /// <summary>
        /// Same lookup as GetNamedRange but across every open workbook in collection order,
        /// returning the first live match, so an equal name in an earlier workbook wins.
        /// </summary>
        public static Range GetApplicationWideNamedRange(String rangeName)
        {
            object missing = Type.Missing;
            try
            {
                foreach (Microsoft.Office.Interop.Excel.Workbook workbook in Globals.ThisAddIn.Application.Workbooks)
                {
                    if (workbook.Names.Count != 0)
                    {
                        foreach (Microsoft.Office.Interop.Excel.Name name in workbook.Names)
                        {
                            if (name.Name == rangeName)
                            {
                                if (!name.Value.Contains("#REF!"))
                                {
                                    String address =
                                        name.RefersToRange.Cells.get_Address(true, true, XlReferenceStyle.xlA1, missing,
                                                                             missing);

                                    // get the owner worksheet for the range
                                    String wsName = name.RefersToRange.Cells.Worksheet.Name;
                                    foreach (Microsoft.Office.Interop.Excel.Worksheet worksheet in workbook.Worksheets)
                                    {
                                        if (worksheet.Name == wsName)
                                        {
                                            try
                                            {
                                                //fore some reason excel returns duplicate names for ranges.
                                                //So if we get the range by the excel address, we would get the selected range but with the wrong name.
                                                Range range = worksheet.get_Range(address);
                                                if (!ReferenceEquals(range, null))
                                                    return range;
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

            return null;
        }

        /// <summary>
        /// Cuts the allocation name out of a control id: the prefix BreezeAllocation_ is 17
        /// characters and the stamp another 17, giving the 34 characters taken from the prefix
        /// position.
        /// </summary>
        public static string GetAllocationRangeName(String controlId)
        {
            try
            {
                int i = controlId.IndexOf("BreezeAllocation_", StringComparison.InvariantCulture);

                if (i != -1)
                {
                    // If fewer than 34 characters follow the prefix, Substring throws
                    // ArgumentOutOfRangeException, which is logged and rethrown like the
                    // missing-prefix case.
                    var name = controlId.Substring(i, 34);

                    if (!String.IsNullOrEmpty(name))
                        return name;
                }

                throw new System.Exception(String.Format("Breeze Excel Allocations - ControlID: {0}, does not contain a Allocation Range.", controlId));
            }
            catch (Exception ex)
            {
                BreezeLogHelper.Error(ex);
                throw ex;
            }
        }

        /// <summary>
        /// BreezeHeader_ is 13 characters plus the 17-digit stamp, hence 30. In a control id built
        /// by CreateAllocationRanges this stops just before the underscore joining it to the
        /// allocation name.
        /// </summary>
        public static string GetHeaderRangeName(String controlId)
        {
            try
            {
                int i = controlId.IndexOf("BreezeHeader_", StringComparison.InvariantCulture);

                if (i != -1)
                {
                    var name = controlId.Substring(i, 30);

                    if (!String.IsNullOrEmpty(name))
                        return name;
                }

                throw new System.Exception(String.Format("Breeze Excel Allocations - ControlID: {0}, does not contain a Header Range.", controlId));
            }
            catch (Exception ex)
            {
                BreezeLogHelper.Error(ex);
                throw ex;
            }
        }

        /// <summary>
        /// BreezePreview_ is 14 characters plus the 17-digit stamp, hence 31, which reaches the end
        /// of a control id built by CreateAllocationRanges.
        /// </summary>
        public static string GetPreviewRangeName(String controlId)
        {
            try
            {
                int i = controlId.IndexOf("BreezePreview_", StringComparison.InvariantCulture);

                if (i != -1)
                {
                    var name = controlId.Substring(i, 31);

                    if (!String.IsNullOrEmpty(name))
                        return name;
                }

                throw new System.Exception(String.Format("Breeze Excel Allocations - ControlID: {0}, does not contain a Preview Range.", controlId));
            }
            catch (Exception ex)
            {
                BreezeLogHelper.Error(ex);
                throw ex;
            }
        }
    }
}
