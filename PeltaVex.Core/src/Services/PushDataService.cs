/*
 * Holds injected data-providing and data-processing services, plus a message counter and staff
 * credentials that callers set and read, and does no work of its own.
 */
using System.Net.Http;
using MvvmCross;
using MvvmCross.Localization;
using PeltaVex.Core.Models;
using Newtonsoft.Json;
using Refit;

namespace PeltaVex.Core.Services
{
    public class PushDataService : IPushDataService
    {
        private readonly IProvideDataService _provideDataService;
        private readonly IProcessDataService _processDataService;

        public int MessageCounter { get; set; }
        public int StaffId { get; set; }
        public string StaffPassword { get; set; }

        /// <summary>
        /// Leaves both service fields null and MessageCounter at zero.
        /// </summary>
        public PushDataService()
        {

        }

        public PushDataService(IProvideDataService provideDataService, IProcessDataService processDataService)
        {
            _provideDataService = provideDataService;
            _processDataService = processDataService;
            MessageCounter = 0;
        }
    }
}
