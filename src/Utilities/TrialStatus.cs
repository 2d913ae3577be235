namespace DAFTAR_AI.Utilities
{
    /// <summary>
    /// Outcome of TrialManager.ValidateTrial
    /// </summary>
    public enum TrialStatus
    {
        Active,
        Expired,
        InvalidTampered
    }
}
