/*
 * Supplies two hard-coded lists of model types from PeltaVex.Core.Models, the shorter being the
 * leading part of the longer. Neither method caches anything. Each call returns a newly built
 * list, so a caller may sort, add to or remove from its copy without affecting later calls.
 * Entries keep a fixed order, so code that walks a list meets the types in that order.
 */
using System;
using System.Collections.Generic;
using PeltaVex.Core.Models;

namespace PeltaVex.Core.Database
{
    public static class DataBaseHelper
    {
        /// <summary>
        /// Returns 29 types. The first 19 are the ones GetModelTypes returns, in the same order,
        /// and ten more such as Settings, Progress and Biography follow. A type added to
        /// GetModelTypes does not appear here unless it is listed here too.
        /// </summary>
        public static System.Collections.Generic.List<Type> GetAllModelTypes()
        {
            return new List<Type>
            {
                typeof(Staff),
                typeof(Client),
                typeof(Service),
                typeof(ServiceStaffMapping),
                typeof(RaiServiceCode),
                typeof(RaiCodeFunction),
                typeof(RaiSpitexServiceCode),
                typeof(ProgressBricks),
                typeof(CarePlanning),
                typeof(Medication),
                typeof(Catchphrase),
                typeof(SpinnerModel),
                typeof(Message),
                typeof(Image),
                typeof(Document),
                typeof(AddedService),
                typeof(AddedRaiServiceCode),
                typeof(PushMessage),
                typeof(ProgressPicture), 
                typeof(PeltaVex.Core.Models.Settings),
                typeof(PeltaVex.Core.Models.Progress),
                typeof(PeltaVex.Core.Models.Vitalvalues),
                typeof(PeltaVex.Core.Models.WoundDocu),
                typeof(PeltaVex.Core.Models.FallProtocol),
                typeof(PeltaVex.Core.Models.PainProtocol),
                typeof(PeltaVex.Core.Models.Urinetest),
                typeof(PeltaVex.Core.Models.ImportExport),
                typeof(PeltaVex.Core.Models.PushSettings),
                typeof(PeltaVex.Core.Models.Biography),
            };
        }

        /// <summary>
        /// Returns the first 19 entries of GetAllModelTypes, from Staff through ProgressPicture.
        /// </summary>
        public static System.Collections.Generic.List<Type> GetModelTypes()
        {
            return new List<Type>
            {
                typeof(Staff),
                typeof(Client),
                typeof(Service),
                typeof(ServiceStaffMapping),
                typeof(RaiServiceCode),
                typeof(RaiCodeFunction),
                typeof(RaiSpitexServiceCode),
                typeof(ProgressBricks),
                typeof(CarePlanning),
                typeof(Medication),
                typeof(Catchphrase),
                typeof(SpinnerModel),
                typeof(Message),
                typeof(Image),
                typeof(Document),
                typeof(AddedService),
                typeof(AddedRaiServiceCode),
                typeof(PushMessage),
                typeof(ProgressPicture),
            };
        }
    }
}
