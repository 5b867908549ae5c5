using System.Text;
using System;

namespace BrideTec.Text
{
    /// <summary>
    /// A class containing methods that can change the casing of a string if given an index
    /// </summary>
    public class CaseConverter
    {
        /// <summary>
        /// The casings that FlipCase can give a whole string
        /// </summary>
        public enum CaseType
        {
            CASE_CAPS_TITLE
        }

        /// <summary>
        /// Takes in a string and gives the whole string the casing asked for
        /// </summary>
        /// <param name="str">the string to be altered</param>
        /// <param name="caseType">the casing to give it; CASE_CAPS_TITLE makes the first
        /// character of each word upper case and the others lower case</param>
        /// <returns>A string containing the new alteration</returns>
        public static string FlipCase(string str, CaseType caseType)
        {
            for (int i = 0; i < str.Length; i++)
            {
                if (i == 0 || str[i - 1] == ' ') str = ToUpper(str, i);
                else str = ToLower(str, i);
            }

            return str;
        }

        /// <summary>
        /// Takes in a string and an index and makes the character at that index in the string a 
        /// flip of it's current case
        /// </summary>
        /// <param name="str">the string to be altered</param>
        /// <param name="index">the 0 based index to alter</param>
        /// <returns>A string containing the new alteration</returns>
        public static string FlipCase(string str, int index)
        {
            // A null string throws NullReferenceException here, and an empty string rejects every
            // index, including 0.
            if (index > str.Length - 1 || index < 0) throw new IndexOutOfRangeException(index.ToString());

            // The comparisons use culture-sensitive ToUpper and ToLower, so results can depend on
            // the current culture.
            string c = str.Substring(index, 1);
            // A character with no case, such as a digit, equals its own upper form and is
            // lowercased here, which leaves it unchanged.
            if (c == c.ToUpper()) return ToLower(str, index);
            // Reached only when the character differs from its upper form, so it has a lower case
            // to move away from.
            if (c == c.ToLower()) return ToUpper(str, index);

            return str;
        }


        /// <summary>
        /// Takes in a string and an index and makes the character at that index in the string uppper case
        /// </summary>
        /// <param name="str">the string to be altered</param>
        /// <param name="index">the 0 based index to alter</param>
        /// <returns>A string containing the new alteration</returns>
        public static string ToUpper(string str, int index)
        {
            if (index > str.Length - 1 || index < 0) throw new IndexOutOfRangeException(index.ToString());

            StringBuilder build = new StringBuilder(str);
            // The count of 1 starting at index limits Replace to this one position, so equal
            // characters elsewhere in the string stay as they are.
            build.Replace(build.ToString().Substring(index, 1), (build.ToString().Substring(index, 1)).ToUpper(), index, 1);
            return build.ToString();
        }


        /// <summary>
        /// Takes in a string and an index and makes the character at that index in the string lower case
        /// </summary>
        /// <param name="str">the string to be altered</param>
        /// <param name="index">the 0 based index to alter</param>
        /// <returns>A string containing the new alteration</returns>
        public static string ToLower(string str, int index)
        {

            if (index > str.Length - 1 || index < 0) throw new IndexOutOfRangeException(index.ToString());

            StringBuilder build = new StringBuilder(str);
            build.Replace(build.ToString().Substring(index, 1), (build.ToString().Substring(index, 1)).ToLower(), index, 1);

            return build.ToString();
        }


    }
}
