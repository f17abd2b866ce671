/*
 * Holds a care documentation type, an enabled flag that starts as true, and a badge count, each
 * exposed as an observable property for bindings.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Newtonsoft.Json;
using PeltaVex.Infrastructure.Enums;

namespace PeltaVex.Infrastructure.Models;

public partial class ClientCareDocumentation : ObservableObject
{
    [ObservableProperty] private CareDocumentationType _documentationType;
    [ObservableProperty] private bool _isEnabled = true;
    [ObservableProperty] private int _badgeValue;
}
