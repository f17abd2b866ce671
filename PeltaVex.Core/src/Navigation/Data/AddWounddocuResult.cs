/*
 * Holds a single boolean, AddedSuccessfully, and nothing else.
 */
using System.Runtime.CompilerServices;
using MvvmCross.ViewModels;
using PeltaVex.Core.Enums;

namespace PeltaVex.Core.Navigation.Data {
    public class AddWounddocuResult {
        public bool AddedSuccessfully { get; set; }
    }
}
