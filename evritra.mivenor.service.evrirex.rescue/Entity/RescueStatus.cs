namespace evritra.mivenor.service.evrirex.rescue.Entity
{
    /// <summary>
    /// Where a rescue stands, as its button shows it.
    /// </summary>
    public enum RescueStatus
    {
        LabelNoStart,
        ReadyToApply,
        Rescuing,
        Success,
        Failed,
        CountryCodeSettingFailed
    }
}
