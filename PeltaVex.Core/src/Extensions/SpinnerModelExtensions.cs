/*
 * Reads a numeric localisation code from Designation. It takes the part before the first dash if
 * that parses, otherwise the whole text, otherwise -1. For example, "12-Arm" gives 12 and "7"
 * gives 7.
 */
using PeltaVex.Core.Models.DataBase;

namespace PeltaVex.Core.Extensions
{
    public static class SpinnerModelExtensions
    {
        public static int GetLocalisationNumber(this SpinnerModel localisationItem)
        {
            var number = -1;

            string designation = localisationItem.Designation;
            var indexOfDash = designation.IndexOf('-');
            if ((indexOfDash > 0 && int.TryParse(designation.Substring(0, indexOfDash), out int _number)) || int.TryParse(designation, out _number))
            {
                number = _number;
            }

            return number;
        }
    }
}
