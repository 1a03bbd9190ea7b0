namespace calriRa.Shortcuts
{
    /// <summary>
    /// EE: a command of the add-in; PPT: a built-in Office control (idMso).
    /// </summary>
    public enum ShortcutType
    {
        EE,
        PPT,
        Unknown
    }
}
