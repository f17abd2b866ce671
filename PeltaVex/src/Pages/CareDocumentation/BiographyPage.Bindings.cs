/*
 * Builds typed bindings from a BiographyViewModel source for BiographyPage: header fields and
 * commands, the biography date, and per-relative name, death date and limit values. Each static
 * factory turns a lambda into a BindingBase, so member names are checked at compile time instead
 * of being parsed from a string path. Every call returns a new binding, so one instance is never
 * shared between two target properties. They resolve only when the binding context is a
 * BiographyViewModel.
 */
using Microsoft.Maui.Controls;
using PeltaVex.Core.ViewModels.CareDocumentation;
using PeltaVex.Pages.Base;

namespace PeltaVex.Pages.CareDocumentation;

public partial class BiographyPage : TallevioContentPage
{
    // Header
    private static BindingBase BackPressedCommandBinding() =>
        BindingBase.Create(static (BiographyViewModel vm) => vm.BackPressedCommand);

    /// <summary>
    /// The null-conditional access makes the binding produce null while CurrentClient is unset,
    /// instead of failing on the missing client.
    /// </summary>
    private static BindingBase ClientFullnameBinding() =>
        BindingBase.Create(static (BiographyViewModel vm) => vm.CurrentClient?.Fullname);

    private static BindingBase ClientIdStringBinding() =>
        BindingBase.Create(static (BiographyViewModel vm) => vm.CurrentClient?.IdString);

    /// <summary>
    /// The command and the CanEditBiography flag are separate bindings, so whatever applies them
    /// has to bind both.
    /// </summary>
    private static BindingBase EditBiographyCommandBinding() =>
        BindingBase.Create(static (BiographyViewModel vm) => vm.EditBiographyCommand);

    private static BindingBase CanEditBiographyBinding() =>
        BindingBase.Create(static (BiographyViewModel vm) => vm.CanEditBiography);

    // Biography date
    private static BindingBase MaxBirthDateBinding() =>
        BindingBase.Create(static (BiographyViewModel vm) => vm.MaxBirthDate);

    /// <summary>
    /// Fields read through Biography yield null until the view model holds a biography, so bound
    /// targets must accept null.
    /// </summary>
    private static BindingBase BiographyDateBinding() =>
        BindingBase.Create(static (BiographyViewModel vm) => vm.Biography?.Date);

    // Father
    private static BindingBase FatherBinding() =>
        BindingBase.Create(static (BiographyViewModel vm) => vm.Biography?.Father);

    /// <summary>
    /// MaxFatherDeathDate is read from the view model itself rather than from Biography, so this
    /// value stays bound even when Biography is null.
    /// </summary>
    private static BindingBase MaxFatherDeathDateBinding() =>
        BindingBase.Create(static (BiographyViewModel vm) => vm.MaxFatherDeathDate);

    private static BindingBase FatherDeathDateBinding() =>
        BindingBase.Create(static (BiographyViewModel vm) => vm.Biography?.FatherDeathDate);

    private static BindingBase FatherProfessionBinding() =>
        BindingBase.Create(static (BiographyViewModel vm) => vm.Biography?.FatherProfession);

    // Mother
    private static BindingBase MotherBinding() =>
        BindingBase.Create(static (BiographyViewModel vm) => vm.Biography?.Mother);

    private static BindingBase MaxMotherDeathDateBinding() =>
        BindingBase.Create(static (BiographyViewModel vm) => vm.MaxMotherDeathDate);

    /// <summary>
    /// Same Max value paired with a Biography date as for the father; the mother's fields follow
    /// that layout unchanged.
    /// </summary>
    private static BindingBase MotherDeathDateBinding() =>
        BindingBase.Create(static (BiographyViewModel vm) => vm.Biography?.MotherDeathDate);

    private static BindingBase MotherProfessionBinding() =>
        BindingBase.Create(static (BiographyViewModel vm) => vm.Biography?.MotherProfession);

    // Siblings
    private static BindingBase Sibling1Binding() =>
        BindingBase.Create(static (BiographyViewModel vm) => vm.Biography?.Sibling1);

    /// <summary>
    /// Each sibling has three factories: the name, a Max value from the view model, and the death
    /// date from Biography.
    /// </summary>
    private static BindingBase MaxSibling1DeathDateBinding() =>
        BindingBase.Create(static (BiographyViewModel vm) => vm.MaxSibling1DeathDate);

    private static BindingBase Sibling1DeathDateBinding() =>
        BindingBase.Create(static (BiographyViewModel vm) => vm.Biography?.Sibling1DeathDate);

    private static BindingBase Sibling2Binding() =>
        BindingBase.Create(static (BiographyViewModel vm) => vm.Biography?.Sibling2);

    private static BindingBase MaxSibling2DeathDateBinding() =>
        BindingBase.Create(static (BiographyViewModel vm) => vm.MaxSibling2DeathDate);

    private static BindingBase Sibling2DeathDateBinding() =>
        BindingBase.Create(static (BiographyViewModel vm) => vm.Biography?.Sibling2DeathDate);

    private static BindingBase Sibling3Binding() =>
        BindingBase.Create(static (BiographyViewModel vm) => vm.Biography?.Sibling3);

    private static BindingBase MaxSibling3DeathDateBinding() =>
        BindingBase.Create(static (BiographyViewModel vm) => vm.MaxSibling3DeathDate);

    /// <summary>
    /// The third sibling is the last slot these factories cover.
    /// </summary>
    private static BindingBase Sibling3DeathDateBinding() =>
        BindingBase.Create(static (BiographyViewModel vm) => vm.Biography?.Sibling3DeathDate);

    // Children
    private static BindingBase Child1Binding() =>
        BindingBase.Create(static (BiographyViewModel vm) => vm.Biography?.Child1);
}
