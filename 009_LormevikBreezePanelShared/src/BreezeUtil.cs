using System.Linq;

namespace Lormevik.BreezePanel.Shared
{
    /// <summary>
    /// Rules for the sheet ranges the Excel add-ins turn into allocations.
    /// </summary>
    public static class BreezeUtil
    {
        /// <summary>
        /// The sheet name as it stands before "!" in an address: quoted when it holds anything but letters,
        /// digits and underscores, with its own quotes doubled.
        /// </summary>
        public static string FormatWorksheetName(string worksheetName)
        {
            foreach (char c in worksheetName)
            {
                if (!char.IsLetterOrDigit(c) && c != '_')
                    return "'" + worksheetName.Replace("'", "''") + "'";
            }
            return worksheetName;
        }

        /// <summary>
        /// Empty when the selection can hold an allocation, else the error the panel shows: an allocation is one
        /// block of cells, not several areas.
        /// </summary>
        public static string ValidateRangeAddress(string rangeAddress)
        {
            if (string.IsNullOrEmpty(rangeAddress))
                return "NoSelection";
            if (rangeAddress.Contains(","))
                return "MultipleAreas";
            return string.Empty;
        }

        /// <summary>
        /// As ValidateRangeAddress, and a header is one row.
        /// </summary>
        public static string ValidateHeaderRangeAddress(string rangeAddress)
        {
            string result = ValidateRangeAddress(rangeAddress);
            if (result != string.Empty)
                return result;
            string[] corners = rangeAddress.Split(':');
            if (corners.Length == 2 && RowOf(corners[0]) != RowOf(corners[1]))
                return "HeaderMultipleRows";
            return string.Empty;
        }

        private static string RowOf(string cell)
        {
            return new string(cell.Where(char.IsDigit).ToArray());
        }
    }
}
