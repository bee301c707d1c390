namespace UI.Interfaces
{
    /// <summary>
    /// Common about UI.
    /// </summary>
    public interface IAboutTheme
    {
        /// <summary>
        /// Header of about screen. This should be a proper noun.
        /// </summary>
        string AboutTitle { get; }
    }
}
