namespace DAFTAR_AI.Models
{
    /// <summary>
    /// Which register a RegisterViewForm shows: incoming letters or outgoing replies
    /// </summary>
    public enum RegisterType
    {
        Dairy,
        Dispatch
    }
}
