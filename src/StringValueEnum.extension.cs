/*
 * Declares a shared static string-to-int dictionary, which stays null until something assigns it.
 */
using System.Collections.Generic;

internal class EnumExtension
{
    #region Fields

    internal static Dictionary<string, int> EnumToInt;
    #endregion
}
