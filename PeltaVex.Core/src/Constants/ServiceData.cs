namespace PeltaVex.Core.Constants;

/// <summary>
/// How a done service came about; stored as AddedService.ServiceType. The values are those of
/// TallevioConstants.ServiceType: planned (1, 2) and additional (3, 4) services.
/// </summary>
public static class ServiceData
{
    public enum ServiceType
    {
        Planning = 1,
        Telephone = 2,
        Additional = 3,
        TelephoneAdditional = 4
    }
}
