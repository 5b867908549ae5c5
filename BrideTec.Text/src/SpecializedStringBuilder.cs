using System.Text;

namespace BrideTec.Text
{
    /// <summary>
    /// A set of functions to manipulate strings in situation-specific ways
    /// </summary>
    public class SpecializedStringBuilder
    {
        /// <summary>
        /// Builds a file size string from a given size in bytes
        /// </summary>
        /// <param name="size">the size in bytes to create the string from</param>
        /// <returns>the string created</returns>
        public static string BuildFileSizeString(long size)
        {
            return BuildFileSizeString(size, true);
        }

        /// <summary>
        /// Builds a file size string from a given size in bytes
        /// </summary>
        /// <param name="size">the size in bytes to create the string from</param>
        /// <param name="withBytes">whether to include the original byte value on the end</param>
        /// <returns>the string created</returns>
        public static string BuildFileSizeString(long size, bool withBytes)
        {
            StringBuilder sb = null;
            // Negative sizes also fall into this branch and print as plain bytes, for example -5
            // gives "-5 Bytes".
            if (size < 1024)
            {
                // If the file size is less than 1024 bytes, then there is no reason to convert to KB
                return string.Format("{0:n0} Bytes", size);
            }

            if (withBytes)
            {
                // The byte suffix is built first and each unit string is inserted at position 0,
                // so the exact count always ends up after the size.
                sb = new StringBuilder(string.Format(" ({0:n0} Bytes)", size));
            }
            else
            {
                sb = new StringBuilder();
            }

            // If the file size is less than a MB, convert to KB
            if (size >= 1024 && size < 1048576)
                sb.Insert(0, string.Format("{0:n1} KB", size / 1024.0));

            // If the file size is at least a MB but less than a GB, convert to MB
            else if (size >= 1048576 && size < 1073741824)
                sb.Insert(0, string.Format("{0:n1} MB", size / 1048576.0));

            // If the file size is a GB or larger, convert to GB
            else if (size >= 1073741824)
                sb.Insert(0, string.Format("{0:n1} GB", size / 1073741824.0));

            return sb.ToString();
        }
    }
}
