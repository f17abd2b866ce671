using PeltaVex.Infrastructure.Enums;
using System;

namespace PeltaVex.Infrastructure.Helpers
{
    /// <summary>
    /// Rules come from single characters of the material unit code. A missing position or a
    /// non-digit counts as 0.
    /// </summary>
    public class MaterialUnitHelper
    {
        public static ProgressRequirementType IsProgressMandatoryForService(string materialUnit)
        {
            // Position 3 maps '1' to Required and '2' to SignRequired. Any other value, including
            // a missing character, gives NotRequired.
            var flag = GetMaterialUnitIntFlag(materialUnit, 3);
            switch (flag)
            {
                case 1:
                    return ProgressRequirementType.Required;
                case 2:
                    return ProgressRequirementType.SignRequired;
                default:
                    return ProgressRequirementType.NotRequired;
            }
        }


        public static int GetHoursToRegisteringUnplannedService(string materialUnit)
        {
            // Returns integer value from position 0 of the materialUnit string. Returns 0 if the position doesn't exist or not parsable to int
            return GetMaterialUnitIntFlag(materialUnit, 0);
        }


        public static bool CanRegisterUnplannedServiceInPast(string materialUnit)
        {
            // Returns true by default! Returns false only in case when the position 0 character is 'z' or the position 0 character can be parsed into non-zero integer.
            var flag = GetMaterialUnitFlag(materialUnit, 0);
            // flag is never null here, because a short or empty code gives an empty string.
            if (flag.ToLower() == "z")
            {
                return false;
            }

            // Position 0 is the same character as the hour count, so any count above 0 forbids
            // past registration. For example, '3' gives false, while '0' or 'a' gives true.
            if (!string.IsNullOrEmpty(flag) && int.TryParse(flag, out int hours) && hours > 0)
            {
                return false;
            }

            return true;
        }


        public static int GetDaysToRegisteringPlannedService(string materialUnit)
        {
            // Returns integer value from position 1 of the materialUnit string. Returns 0 if the position doesn't exist or not parsable to int
            return GetMaterialUnitIntFlag(materialUnit, 1);
        }


        public static bool ShouldUserSelectAtLeastOneService(string materialUnit)
        {
            // Returns true from position 2 of the materialUnit string IS '1'. By default returns false.
            return GetMaterialUnitIntFlag(materialUnit,2) == 1;
        }

        public static bool BlockUserChangeDate(string materialUnit)
        {
            // This reads position 1, the same character as GetDaysToRegisteringPlannedService. A
            // '1' there both blocks date changes and means one day.
            return GetMaterialUnitIntFlag(materialUnit, 1) == 1;
        }



        public static int GetMaterialUnitIntFlag(string materialUnit, int position)
        {
            var result = 0;
            if (!string.IsNullOrEmpty(materialUnit) && materialUnit.Length > position)
            {
                // Only one character is parsed, so every flag lies between 0 and 9.
                if (int.TryParse(materialUnit[position].ToString(), out int value))
                {
                    result = value;
                }
            }

            return result;
        }

        public static string GetMaterialUnitFlag(string materialUnit, int position)
        {
            var result = string.Empty;
            if (!string.IsNullOrEmpty(materialUnit) && materialUnit.Length > position)
            {
                result = materialUnit[position].ToString();
            }

            return result;
        }
    }
}
