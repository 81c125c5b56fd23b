/*
 * Turns a list of enum names or numbers into one flags value by OR-ing each parsed entry. Entries
 * are separated by commas, semicolons or colons. Each rejected entry adds a message to the errors
 * array; nothing is thrown.
 */
using System;
using System.Collections.Generic;

namespace Talmevio.Seltetec.Common.Maintenance
{
    public class MaintenanceModeParser
    {
        /// <summary>
        /// Values are combined as Int32 unless the underlying type is UInt64. A value outside Int32
        /// range makes Convert.ToInt32 throw OverflowException, which the caller reports as an
        /// invalid number.
        /// </summary>
        private static Enum Or(Enum a, Enum b)
        {
            if (Enum.GetUnderlyingType(a.GetType()) != typeof(UInt64))
                return (Enum)Enum.ToObject(a.GetType(), Convert.ToInt32(a) | Convert.ToInt32(b));
            else
                return (Enum)Enum.ToObject(a.GetType(), Convert.ToUInt64(a) | Convert.ToUInt64(b));
        }
        public static Enum ParseModeString(Type enumType, string modeString, out string[] errors)
        {
            // The result starts from the enum's default, zero, so a null or empty string returns
            // zero with no errors.
            var result = Activator.CreateInstance(enumType) as Enum;
            var errorList = new List<string>();
            if (!string.IsNullOrEmpty(modeString))
            {
                // Example with A=1 and B=2: "A;b,5" splits into A, b and 5. The case-insensitive
                // parse ORs A and b into 3. The 5 adds the error "5 is an unknown MaintenanceMode
                // value.".
                foreach (var modeStr in modeString.Split(new char[] { ',', ';', ':' },
                                                    StringSplitOptions.RemoveEmptyEntries))
                {
                    try
                    {
                        int intNum = 0;
                        // A number must equal a single defined member. A combined number such as 3
                        // is rejected here, even though "A,B" gives the same value.
                        if (int.TryParse(modeStr,
                                            out intNum)
                            && !Enum.IsDefined(enumType, intNum))
                        {
                            errorList.Add(string.Format("{0} is an unknown MaintenanceMode value.", intNum));
                            continue;
                        }
                        Enum modeEnum = Enum.Parse(enumType, modeStr, true) as Enum;
                        result = Or(result, modeEnum);
                    }
                    catch (ArgumentException)
                    {
                        // ArgumentException covers names that are not in the enum and entries made
                        // only of spaces.
                        errorList.Add(string.Format("{0} is an unknown MaintenanceMode value.", modeStr));
                        continue;
                    }
                    catch (OverflowException)
                    {
                        errorList.Add(string.Format("{0} is an invalid MaintenanceMode number.", modeStr));
                        continue;
                    }
                }
            }
            errors = errorList.ToArray();
            return result;
        }
    }
}
