namespace Localization_Editor
{
    /// <summary>
    /// The kinds of change a row can undergo.
    /// </summary>
    public enum ChangeState
    {
        Added,
        Removed,
        Changed
    }
}
