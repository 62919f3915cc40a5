namespace Scripts.Background
{
    /// <summary>
    /// Background themes; their order fixes their integer values.
    /// </summary>
    public enum Themes {
        Theme1,
        Theme2,
        Theme3
    }
}
